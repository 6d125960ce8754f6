/*
 * Shows a confirm-or-cancel popup: confirm tells the bodyguard passed to SetBodyguard (if one was
 * set) that ending the game is confirmed, then closes. Cancel or the background button only close.
 * Closing unhooks all three handlers and frees the node.
 */
using Godot;

public partial class WarningBoard : Node2D
{
    [Export]
    private TextureButton confirmButton;

    [Export]
    private TextureButton cancelButton;

    [Export]
    private TextureButton bgCloseButton;

    private Bodyguard bodyguard;

    public override void _Ready()
    {
        confirmButton.Pressed += OnConfirm;
        cancelButton.Pressed += Close;
        bgCloseButton.Pressed += Close;
    }

    public override void _Process(double delta)
    {
        // Only confirm and cancel get hover tinting; the background button keeps its colour.
        confirmButton.Modulate = confirmButton.IsHovered() ? Utils.DEFAULT_COLOR : Utils.SLIGHTLY_INACTIVE;
        cancelButton.Modulate = cancelButton.IsHovered() ? Utils.DEFAULT_COLOR : Utils.SLIGHTLY_INACTIVE;
    }

    private void OnConfirm()
    {
        if (bodyguard != null)
        {
            bodyguard.EndGameConfirmed();
        }
        Close();
    }

    private void Close()
    {
        confirmButton.Pressed -= OnConfirm;
        cancelButton.Pressed -= Close;
        bgCloseButton.Pressed -= Close;
        QueueFree();
    }

    internal void SetBodyguard(Bodyguard bodyguard)
    {
        this.bodyguard = bodyguard;
    }
}
