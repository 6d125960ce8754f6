/*
 * Plays a one-shot jackpot celebration whose motion is driven entirely by a single timer. Play
 * hides or collapses every animated node, picks the infographic for the given index, and starts
 * the timer. _Process then does the work: the text pops in over the first 0.75 s, the particles
 * fire once, and the shadow, description box and infographic follow 0.5 s later. Everything fades
 * from 6.3 s to 7.5 s, and the node frees itself after 12 s. Nothing animates until Play is
 * called, because _Process returns while active is false.
 */
using Godot;

public partial class JackpotAnim : Node2D
{
    [Export]
    private Label text;

    [Export]
    private GpuParticles2D[] particleEmitters;

    [Export]
    private Node2D textPivot;

    [Export]
    private Texture2D[] infographicTexArray;

    [Export]
    private Sprite2D extraCircle;

    [Export]
    private Sprite2D shadow;

    [Export]
    private Sprite2D infographic;

    [Export]
    private Sprite2D descBox;

    [Export]
    private Label descLabel;

    /// <summary>
    /// Resting position of the description box, captured in Play so each frame offsets from it
    /// rather than accumulating movement.
    /// </summary>
    private Vector2 descBoxPos;

    private const float DURATION = 0.75f;
    private const float END_START = 6.3f;
    private const float END_DURATION = 1.2f;
    private const float HIDE_START = 12.0f;
    private float timer = 0.0f;
    private bool active = false;

    Vector2 intialShadowScale;
	public override void _Ready()
	{
        text.SelfModulate = Utils.DEFAULT_COLOR;
        // The text starts collapsed so nothing shows between entering the tree and Play.
        textPivot.Scale = new Vector2(0.0f, 0.0f);
	}

    bool particlesReady = true;
    public void Play(int jackpotIndex)
    {
        text.SelfModulate = Utils.DEFAULT_COLOR;
        textPivot.Scale = new Vector2(0.0f, 0.0f);
        active = true;
        timer = 0.0f;
        Visible = true;
        particlesReady = true;

        // jackpotIndex must be a valid index into infographicTexArray, or this throws
        // IndexOutOfRangeException.
        infographic.Texture = infographicTexArray[jackpotIndex];

        // The key is built from the index, e.g. index 2 gives "JACKPOT_Desc2".
        descLabel.Text = "JACKPOT_Desc" + jackpotIndex;
        descBoxPos = descBox.Position;

        shadow.SelfModulate = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        descBox.Modulate = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        infographic.Scale = new Vector2(0.0f, 0.0f);
        extraCircle.Scale = new Vector2(0.0f, 0.0f);
    }

    public override void _Process(double delta)
    {
        if(!active) return;
        timer += (float)delta;

        if(timer > HIDE_START)
        {
            active = false;
            QueueFree();
        }

        // Fade-out progress: at timer 6.9, (6.9 - 6.3) / 1.2 = 0.5, which lies inside the clamp
        // bounds.
        float endTime = Utils.clamp((timer - END_START)/END_DURATION, 0.0f, 1.0f);
        float circleEndTime = Utils.smoothstep(0.0f, 1.0f, (timer + 0.5f)/4.5f);
        extraCircle.Scale = new Vector2(circleEndTime, circleEndTime);
        extraCircle.SelfModulate = new Color(0.8f, 0.6f, 0.9f, Mathf.Min(1.0f, timer/2.5f));

        // Once the fade starts, the intro steps below are skipped, so nodes keep their last intro
        // scale while fading. Text alpha falls as 1 - t³ (0.875 at t = 0.5), the rest linearly.
        if(endTime > 0)
        {
            text.SelfModulate = new Color(1.0f, 1.0f, 1.0f, 1.0f-endTime*endTime*endTime);
            shadow.SelfModulate = new Color(1.0f, 1.0f, 1.0f, 1.0f-endTime);
            infographic.SelfModulate = new Color(1.0f, 1.0f, 1.0f, 1.0f-endTime);
            descBox.Modulate = new Color(1.0f, 1.0f, 1.0f, 1.0f-endTime);
            extraCircle.SelfModulate = new Color(0.8f, 0.6f, 0.9f, 1.0f-endTime);
            return;
        }

        float normalizedTime = timer/DURATION;

        // The emitters fire once, when timer passes 0.75 × 0.75 = 0.5625 s. Play resets
        // particlesReady.
        if(normalizedTime > 0.75 && particlesReady)
        {
            foreach(var emitter in particleEmitters)
                emitter.Restart();

            particlesReady = false;
        }

        if(normalizedTime > 1.0f)
            normalizedTime = 1.0f;

        // The easing argument runs from -0.25 at the start to 1.0 once normalizedTime reaches 1.
        textPivot.Rotation = (float)Utils.easeOutBack(Mathf.Pi*0.25f, 0.0f, normalizedTime*1.25f-0.25f);
        float scale = Mathf.Max(0.0f, Utils.easeOutBack(-1.0f, 1.0f, normalizedTime));
        // Squares any overshoot above 1, e.g. 1.1 becomes 1.21, exaggerating the pop.
        if(scale > 1.0f)
            scale *= scale;
        textPivot.Scale = new Vector2(scale, scale);

        // The second stage lags by 0.5 s and reaches 1 at timer 1.25 s.
        float masterDelay = (timer-0.5f)/DURATION;
        if(masterDelay > 1.0f)
            masterDelay = 1.0f;
        
        shadow.SelfModulate = new Color(1.0f, 1.0f, 1.0f, masterDelay);
        descBox.Modulate = new Color(1.0f, 1.0f, 1.0f, masterDelay);
        descBox.Position        = descBoxPos + new Vector2((float)Utils.easeOutCube(-20.0f, 0.0f, masterDelay), 0.0f);
        float infographicScale = (float)Utils.easeOutBack(0.0f, 1.0f, masterDelay);
        infographic.Scale = new Vector2(infographicScale, infographicScale);
        infographic.Rotation = (float)Utils.easeOutBack(-2.0f, 0.0f, masterDelay);
    }
}
