/*
 * Plays a timed win popup from a single timer that _Process advances each frame. The skull flips
 * its X scale back and forth, rises, then slides sideways with a brief tilt, while the title and
 * subtitle stretch and slide in one after the other. After five seconds the whole node fades, and
 * at six seconds it frees itself. _Ready takes the end positions from the scene layout and offsets
 * the start positions from them.
 */
using Godot;

public partial class ShadowRealmWinPopupManager : Node2D
{
    [Export] public Sprite2D skull;
    [Export] public Node2D textContainer;
    [Export] public Node2D textContainerSubtitle;
    [Export] public SpriteNumberControlNode multiLabel;

    private const float SKULL_ROTATION = -0.17453294f;

    private const float KEYFRAME_A = 1.25f;
    private const float KEYFRAME_B = 1.85f;
    private const float FADE_START = 5f;
    private const float END_TIME = 6f;


    private float startX, targetX;
    private float startY, targetY;

    private float startTextX, endTextX;
    private float startTextX_b, endTextX_b;

    private bool playedAudio = false;

    private float timer = 0.1f;

    /// <summary>
    /// Consecutive pairs give the from and to X scale of each of the five flip segments.
    /// </summary>
    private float[] scaleTargets = new float[] { 0, 1, -1, 1, -1, 1 };

    public override void _Ready()
    {
        startY = skull.Position.Y + 160f;
        targetY = skull.Position.Y;

        startX = skull.Position.X + 215f;
        targetX = skull.Position.X;

        startTextX = textContainer.Position.X + 200f;
        endTextX = textContainer.Position.X;

        startTextX_b = textContainerSubtitle.Position.X + 70f;
        endTextX_b = textContainerSubtitle.Position.X;

        // A zero X scale keeps the skull and both text blocks invisible until their animation
        // reaches them.
        skull.Scale = new Vector2(0f, 1f);
        textContainer.Scale = new Vector2(0f, 1f);
        textContainerSubtitle.Scale = new Vector2(0f, 1f);
    }

    public override void _Process(double delta)
    {
        timer += (float)delta;

        if (timer < 0)
            return;

        float startTime = 0;
        float targetSkullScaleX = 1f;

        for (int i = 0; i < 5; i++)
        {
            // Segment durations are 0.16, 0.18, 0.20, 0.22 and 0.24, which add up to 1.0 s. For
            // example, at timer 0.25 the second segment (0.16–0.34) is at (0.25−0.16)/0.18 = 0.5,
            // halfway from 1 to −1. After 1.0 s no segment matches, so the scale stays 1.
            float duration = 0.16f + 0.02f * i;
            startTime += duration;

            if (timer < startTime)
            {
                targetSkullScaleX = Utils.easeInOutCirc(scaleTargets[i], scaleTargets[i + 1], (timer - (startTime - duration)) / duration);
                break;
            }
        }


        skull.Scale = new Vector2(targetSkullScaleX, skull.Scale.Y);


        // The skull rises from 160 px below its target over 1.4 s. X is held at the offset start
        // until KEYFRAME_A.
        skull.Position = new Vector2(
            startX,
            Utils.easeOutBack(startY, targetY, timer / 1.4f)
        );

        if (timer > KEYFRAME_A)
        {
            if (!playedAudio)
            {
                // The flag makes the shimmer play only once, not every frame.
                playedAudio = true;
                AudioManager.PlayAudio(Sfx.DARTS_SR_BOSS_SHIMMER, 1.0f);
            }

            skull.Position = new Vector2(
                Utils.easeInOutBack(startX, targetX, (timer - KEYFRAME_A) / 0.8f),
                skull.Position.Y
            );

            // The skull reaches full tilt 0.2 s after KEYFRAME_A. From KEYFRAME_B the later block
            // overwrites this and eases the rotation back to 0.
            skull.Rotation = SKULL_ROTATION * Utils.clamp((timer - KEYFRAME_A) / 0.2f, 0f, 1f);


            const float textTime = 1.45f;
            if (timer > 1.45)
            {
                // Progress runs from 0 to 1 over 0.25 s. It drives scale and slide together, and
                // the doubled modulate value reaches 1 at half progress.
                var textScaleX = Utils.clamp((timer - textTime) / 0.25f, 0f, 1f);

                textContainer.Scale = new Vector2(textScaleX, 1f);
                Utils.Modulate(textContainer, textScaleX * 2f);

                textContainer.Position = new Vector2(
                    startTextX + (endTextX - startTextX) * textScaleX,
                    textContainer.Position.Y
                );
            }

            if (timer > 1.65)
            {
                // The subtitle runs the same 0.25 s ramp, started 0.2 s after the title.
                var textScaleXb = Utils.clamp((timer - (textTime + 0.2f)) / 0.25f, 0f, 1f);

                textContainerSubtitle.Scale = new Vector2(textScaleXb, 1f);
                Utils.Modulate(textContainerSubtitle, textScaleXb * 2f);

                textContainerSubtitle.Position = new Vector2(
                    startTextX_b + (endTextX_b - startTextX_b) * textScaleXb,
                    textContainerSubtitle.Position.Y
                );
            }
        }

        if (timer > KEYFRAME_B)
        {
            skull.Rotation = Utils.easeOutBack(
                SKULL_ROTATION,
                0f,
                (timer - KEYFRAME_B) / 0.2f
            );
        }

        if (timer > FADE_START)
        {
            // Opacity falls from 1 to 0 between 5 s and 6 s, just before the node is freed.
            Utils.Modulate(this, 1f - (timer - 5f) / 1f);
        }

        if (timer > END_TIME)
        {
            QueueFree();
        }
    }

    internal void SetMulti(double value)
    {
        multiLabel.UpdateValue(NumberFormat.ThreeDigits(value));
    }
}
