/// <summary>
/// Per-frame hooks: update gets the frame counter and input, draw gets a float part.
/// </summary>
public interface LoopListener
{
    void OnUpdate(long frame, float[] input);
    void OnDraw(long frame, float part);
}
