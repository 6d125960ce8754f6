/*
 * Plays a timed win banner after Play. The text pivot scales and rotates in over 0.75 seconds with
 * particles fired once, then holds, fades out from 2.5 to 3.7 seconds, and the node frees itself
 * after 10 seconds.
 */
using Godot;

public partial class BigWinAnim : Node2D
{
    [Export] private Label text;
    [Export] private GpuParticles2D[] particleEmitters;
    [Export] private Node2D textPivot;
    const float DURATION = 0.75f;
    const float END_START = 2.5f;
    const float END_DURATION = 1.2f;
    const float HIDE_START = 10f;
    private float timer;
    private bool particlesReady = true;
    private bool active;
    private Vector2 intialShadowScale;
    public override void _Ready()
    {
        text.SelfModulate = Utils.DEFAULT_COLOR;
        textPivot.Scale = new Vector2(0, 0);
    }
    public void Play() {
        text.SelfModulate = Utils.DEFAULT_COLOR;
        textPivot.Scale = new Vector2(0, 0);
        active = true;
        timer = 0;
        Visible = true;
        particlesReady = true;
    }

    public override void _Process(double delta)
    {
        if (!active) return;
        timer += (float) delta;
        if (timer > HIDE_START) {
            active = false;
            QueueFree();
        }
        float endTimer = Utils.clamp((timer - END_START) / END_DURATION, 0, 1);
        if (endTimer > 0) {
            // Cubic fade: halfway through, at 3.1 seconds, alpha is 1 - 0.125 = 0.875.
            text.SelfModulate = new Color(1, 1, 1, 1 - endTimer * endTimer * endTimer);
        } else {
            var a = timer / DURATION;
            // a passes 0.75 at about 0.56 seconds, and particlesReady limits the restart to once
            // per Play.
            if (a > 0.75 && particlesReady) {
                foreach (var emitter in particleEmitters) {
                    emitter.Restart();
                }
                particlesReady = false;
            }
            if (a > 1) a = 1;
            textPivot.Rotation = Utils.easeOutBack(Mathf.Pi / 4, 0, a * 1.25f - 0.25f);
            // Negative sizes are clamped to 0 so the text starts hidden, and overshoot above 1 is
            // squared to exaggerate the bounce.
            float size = Mathf.Max(0, Utils.easeOutBack(-1, 1, a));
            if (size > 1) size *= size;
            textPivot.Scale = new Vector2(size, size);
        }
       
    }
}
