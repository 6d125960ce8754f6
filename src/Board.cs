/*
 * Slides the board with eased motion, after a delay, between its scene position (captured in
 * _Ready) and hiddenPosition.
 */
using Godot;

public partial class Board : Node2D
{
    private const float WAIT_DURATION = 0.5f;
    private const float MOVE_DURATION = 1.2f;

    public Vector2 startPosition;
    [Export]
    public Vector2 hiddenPosition;
    [Export]
    public bool isShown;

    public bool shouldBeShown;
    private float timer;

    public override void _Ready()
    {
        startPosition = Position;
        shouldBeShown = isShown;
        if(!shouldBeShown)
            Position = hiddenPosition;
    }

    public override void _Process(double delta)
    {
        // The board animates only while the target state differs from the settled one; reaching t
        // = 1 settles isShown and stops the motion.
        if(shouldBeShown != isShown)
        {
            timer += (float)delta;
            float t = Mathf.Max(0, timer / MOVE_DURATION);
            if (t >= 1)
            {
                isShown = shouldBeShown;
                t = 1;
            }
            Vector2 startPos = shouldBeShown ? hiddenPosition : startPosition;
            Vector2 endPos = shouldBeShown ? startPosition : hiddenPosition;

            Position = Utils.smoothstep(startPos, endPos, t);
        }
    }

    public void Move(bool newShowState, float additionalWait = 0)
    {
        shouldBeShown = newShowState;
        // A negative timer acts as the delay, since t is clamped at 0 until the timer passes zero:
        // showing waits 1.1 s and hiding waits 0.5 s, each plus additionalWait, before the 1.2 s
        // move runs.
        timer = shouldBeShown ? -1.1f - additionalWait : -WAIT_DURATION - additionalWait;
    }
}
