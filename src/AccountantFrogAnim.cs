/*
 * Drives a random idle loop, where each finished animation picks the next one by chance. idleA and
 * idleB can repeat or switch to each other or to idleC. idleC either repeats or plays idleC_exit,
 * and the exit always hands back to idleA or idleB.
 */
using Godot;
using System;

public partial class AccountantFrogAnim : AnimatedSprite2D
{
    public const String IDLE_A = "idleA";
    public const String IDLE_B = "idleB";
    public const String IDLE_C = "idleC";
    public const String IDLE_C_EXIT = "idleC_exit";

    public override void _Ready()
    {
        this.AnimationFinished += AnimFinished;
        Play(IDLE_A);
    }

    private void AnimFinished()
    {
        String anim = (String)Animation;
        switch (anim)
        {
            case IDLE_A:
                // The else-if draws a second random number, so from idleA the odds are 20% repeat,
                // 40% idleB and 40% idleC.
                if (GD.Randf() < 0.2)
                {
                    // Rewinds to the first frame so the same animation replays from its start.
                    Frame = 0;
                    Play(IDLE_A);
                }
                else if (GD.Randf() < 0.5f)
                {
                    Play(IDLE_B);
                }
                else
                {
                    Play(IDLE_C);
                }
                break;
            case IDLE_B:
                // Likewise, from idleB the odds are 32% repeat, 34% idleA and 34% idleC.
                if (GD.Randf() < 0.32)
                {
                    Frame = 0;
                    Play(IDLE_B);
                }
                else if (GD.Randf() < 0.5f)
                {
                    Play(IDLE_A);
                }
                else
                {
                    Play(IDLE_C);
                }
                break;
            case IDLE_C:
                if (GD.Randf() < 0.2)
                {
                    Frame = 0;
                    Play(IDLE_C);
                }
                else
                {
                    Play(IDLE_C_EXIT);
                }
                break;
            case IDLE_C_EXIT:
                if (GD.Randf() < 0.5)
                {
                    Play(IDLE_A);
                }
                else
                {
                    Play(IDLE_B);
                }
                break;
        }
    }

}
