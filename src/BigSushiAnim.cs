/*
 * Plays a one-shot pop-in text effect. Play resets the state, then _Process advances a timer that
 * scales and rotates the text pivot in, restarts every particle emitter once partway through,
 * fades the text alpha out, and finally frees the node. _Ready applies the same reset as Play, so
 * the text starts at zero scale.
 */
using Godot;

public partial class BigSushiAnim : Node2D
{
    [Export] private Sprite2D text;

    [Export] private GpuParticles2D[] particleEmitters;

    [Export] private Node2D textPivot;

    private float timer;

    private bool active;

    private bool particlesReady = true;

    private const float DURATION = 0.75f;
    private const float END_START = 1.6f;
    private const float END_DURATION = 1.2f;
    private const float HIDE_START = 6.0f;

    private Vector2 intialShadowScale;

    public override void _Ready()
    {
        text.SelfModulate = Utils.DEFAULT_COLOR;
        textPivot.Scale = new Vector2(0,0);
    }

    public void Play()
    {
        text.SelfModulate = Utils.DEFAULT_COLOR;
        textPivot.Scale = new Vector2(0,0);
        active = true;
        timer = 0.0f;
        Visible = true;
        particlesReady = true;
    }

    public override void _Process(double delta)
    {
        if (!active)
        {
            return;
        }

        timer += (float)delta;

        if (timer > HIDE_START)
        {
            active = false;
            Visible = false;
            this.QueueFree();
        }

        // Fade runs from 0 to 1 between END_START and END_START+END_DURATION; for example, a timer
        // of 2.2 gives 0.5, so alpha is 1-0.125=0.875.
        float fade = Utils.clamp((timer - END_START) / (END_DURATION), 0.0f, 1.0f);

        if (fade > 0.0f)
        {
            text.SelfModulate = new Color(1, 1, 1, 1 - fade*fade*fade );
        }
        else
        {

            // Ratio reaches 1 at 0.75 s. The particles restart once it passes 0.75 (a timer of
            // 0.5625 s), and particlesReady blocks a repeat until the next Play.
            float ratio = timer / DURATION;

            // trigger the particles
            if (ratio > 0.75 && particlesReady)
            {
                foreach (GpuParticles2D p in particleEmitters)
                {
                    p.Restart();
                }
                particlesReady = false;
            }

            // trigger the bubble animation
            if (ratio > 1.0)
            {
                ratio = 1.0f;
            }
            textPivot.Rotation = Utils.easeOutBack(45 * Mathf.Pi / 180.0f, 0.0f, ratio * 1.25f - 0.25f);
            float textScale = Mathf.Max(0.0f, Utils.easeOutBack(-1.0f, 1.0f, ratio));
            if (textScale > 1.0f)
            {
                // Squaring a value above 1 exaggerates the overshoot, so 1.1 becomes 1.21.
                textScale = textScale * textScale;
            }
            textPivot.Scale = new Vector2(textScale, textScale);
        }
    }
}
