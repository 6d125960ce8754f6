/// <summary>
/// Parameterless callback contract, invoked whenever the world changes.
/// </summary>
public interface WorldChangeListener
{
    void OnWorldChange();
}
