/*
 * Shows a currency amount that fades out and moves by moveDist along Y over 2.25 seconds, then
 * frees itself.
 */
using Godot;
using BigInteger = System.Numerics.BigInteger;

public partial class MiniCurrencyPopup : Control
{
    [Export]
    public SpriteNumberControlNode currencyLabel;
    [Export]
    private float moveDist = 32;
    private const float duration = 2.25f;

    private float timer;
    private Vector2 startPosition;

    public override void _Ready()
    {
        startPosition = Position;
    }

    public override void _Process(double delta)
    {
        timer += (float)delta;
        if(timer > duration)
        {
            // Clamping lets this last frame draw the end state before the node is freed.
            timer = duration;
            QueueFree();
        }
        float appearTimer = Utils.easeInCube(0.0f, 1.0f, (timer/duration));
        float positionTimer = Utils.easeOutCube(0.0f, 1.0f, (timer/duration));
        // Alpha stays 1 until the eased value reaches 0.2/1.2, about 0.17, and falls to 0 when the
        // eased value reaches 1.
        Modulate = new Color(1.0f, 1.0f, 1.0f, 
            1.0f - Utils.clamp(appearTimer * 1.2f - 0.2f, 0.0f, 1.0f));
        Position = startPosition + positionTimer * new Vector2(0.0f, moveDist);
    }

    public void SetCurrencyAndPosition(BigInteger value, int currencyIndex, Vector2 position)
    {
        currencyLabel.UpdateValue(CurrencyManager.GetBigIntForDisplay(value), currencyIndex + 5);
        Position = position;
        startPosition = position;
    }



}
