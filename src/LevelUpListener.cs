/// <summary>
/// Callback contract passing the full array of upgrade levels on level-up.
/// </summary>
public interface LevelUpListener
{
    void OnLevelUp(long[] upgradeLevels);
}
