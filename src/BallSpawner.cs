/*
 * Releases a stored count of level-0 balls one at a time on the shared update loop, registering
 * with UpdateCoordinatorNode while in the tree and refreshing the optional counter display
 * whenever the count changes.
 */
using Godot;
using System.Numerics;

public partial class BallSpawner : Node, LoopListener
{
    [Export] public long interval = 50;

    [Export] public BallPoolNode ballPoolNode = null;

    [Export] public SpriteNumberControlNode counterDisplay = null;

    [Export] public int portalOffset = 0;

    public long ballCount = 0;

    public long timer = 0;

    public override void _Ready()
    {
        UpdateCoordinatorNode.instance.AddListener(this);
    }


    public override void _ExitTree()
    {
        UpdateCoordinatorNode.instance.RemoveListener(this);
    }



    public void OnUpdate(long frame, float[] input)
    {
        if (this.ballCount > 0)
        {
            this.timer++;
            // With interval 50 the timer must reach 51, so a spawn is attempted every 51 ticks;
            // the count drops only when the pool actually creates the ball.
            if (this.timer > this.interval)
            {
                this.timer = 0;
                if (this.ballPoolNode.CreateBall(0, frame, this.portalOffset))
                {
                    this.AdjustBallCount(-1);
                }
            }
        }
    }

    public void AdjustBallCount(int change)
    {
        this.ballCount += change;
        if (this.counterDisplay != null)
        {
            this.counterDisplay.UpdateValue(CurrencyManager.GetBigIntForDisplay(this.ballCount));
        }
    }

    public void OnDraw(long frame, float part) { }
}
