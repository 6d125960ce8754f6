/// <summary>
/// Holds a static hook that receives player data and currently does nothing.
/// </summary>
public class DebugChanges
{
	public static void ChangeForDebug(PlayerData playerData)
	{
    }
}
