/*
 * Plays a reveal effect on a root node by fading its alpha, scaling it and spinning it. SetStatus
 * wakes the node and sets the direction, and activating also stores a brightened tint and a 0.75 s
 * wait before growth starts. Each frame _Process moves a timer toward 0.72 or 0, turns the timer
 * into alpha and scale, and hides and sleeps once fully faded. Skip jumps straight to fully shown.
 */
using Godot;

public partial class GachaAwardFxManager : Node
{
    const float ACTIVATE_DURATION = 0.72f;

    [Export] Node2D rootElement;
    bool isActive;
    float activationTimer;
	bool asleep = true;
	Color baseColor;
	float delay;

	public override void _Ready()
	{
        rootElement.Hide();
        rootElement.Modulate = new Color(0f, 0f, 0f, 0f);
	}

	public override void _Process(double delta)
	{
        if (asleep)
            return;

		if (delay > 0f)
		{
            delay -= (float)delta;
		}
		else
		{
            // Fading out runs 1.25 times faster than fading in, so a full 0.72 s timer empties in
            // about 0.576 s.
            activationTimer += (float)delta * (isActive ? 1f : -1.25f);
            if (!isActive && activationTimer < 0f)
            {
                activationTimer = 0f;
                asleep = true;
                rootElement.Hide();
            }
            else if (isActive && activationTimer > ACTIVATE_DURATION)
            {
                activationTimer = ACTIVATE_DURATION;
            }

            var alpha = activationTimer / ACTIVATE_DURATION;
            rootElement.Modulate = new Color(baseColor, alpha);

            // Scale comes from alpha through smoothstep with edges 0.5 and 1.0, so growth is tied
            // to the fade rather than timed separately.
            var scaleBase = Utils.smoothstep(0.5f, 1.0f, alpha);
            rootElement.Scale = new Vector2(scaleBase, scaleBase);
            rootElement.Rotate((float)delta * 3.1415926535f / 3f);
		}
	}

	public void SetStatus(bool newActive, Color baseColor)
	{
        asleep = false;
		rootElement.Show();
        isActive = newActive;
		if (newActive)
		{
			// Only activation sets the tint and the delay; deactivating keeps the previous colour
			// for the fade-out.
			this.baseColor = baseColor * 1.16f;
            delay = 0.75f;
		}
	}

    public void Skip()
    {
        delay = 0f;
        activationTimer = ACTIVATE_DURATION;
    }
}
