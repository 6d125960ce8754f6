/*
 * Animates a button that only acts while affordable: each accepted click replays the "press"
 * animation from its start, sets pressed and plays a sound. When "press" finishes, the sprite goes
 * back to "idle_on" or "idle_off" by the latest canAfford. UpdateAffordability changes the idle
 * look at once, unless a press is still playing.
 */
using Godot;

public partial class SpawnButton : Node2D
{
    [Export]
    private AnimatedSprite2D buttonDisplay;
    [Export]
    private BaseButton buttonButton;
    internal bool pressed;
    private bool canAfford = true;

    public override void _Ready()
    {
        buttonButton.Pressed += OnPress;
        buttonDisplay.Play("idle_on");
        buttonDisplay.AnimationFinished += HandleButtonAnimComplete;
    }

    public override void _Process(double delta) { }

    public void OnPress()
    {
        if (!canAfford) return;
        bool animationChanged = buttonDisplay.Animation != "press";
        buttonDisplay.Play("press", 1, false);
        // Playing the animation that is already running does not restart it, so a repeat press
        // rewinds to frame 0 by hand.
        if (!animationChanged) buttonDisplay.Frame = 0;
        pressed = true;
        AudioManager.PlayAudio(Sfx.PACHI_BUTTON_PRESS);
    }

    private void HandleButtonAnimComplete()
    {
        if (buttonDisplay.Animation == "press") {
            buttonDisplay.Play(canAfford ? "idle_on" : "idle_off");
        }
    }

    internal void UpdateAffordability(bool canAfford)
    {
        this.canAfford = canAfford;
        if (buttonDisplay.Animation != "press") {
            buttonDisplay.Play(canAfford ? "idle_on" : "idle_off");
        }
    }
}
