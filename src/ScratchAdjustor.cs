/*
 * Syncs a slider with the stored scratch size: the slider shows the stored fraction times 100, and
 * each move is divided by 100, saved, and mirrored in the preview circle's scale.
 */
using Godot;

public partial class ScratchAdjustor : Node2D
{
	[Export]
	private Slider slider;
	[Export]
	private Sprite2D previewCircle;
	private const float MIN_SIZE = 8f;
	private const float MAX_SIZE = 42f;
	public const double DEFAULT_SIZE_VAL = 2f / 17;

    public override void _Ready()
    {
        double audioV = PlayerDataManager.GetScratchSize();
        // The value is set without a signal, and before the handler is subscribed on the next
        // line, so loading the saved value does not write it back.
        slider.SetValueNoSignal(100 * audioV);
        slider.ValueChanged += OnSliderUpdate;
        float adjustSize = 0.5f * Utils.lerp(1f, 5.25f, (float)audioV);
        previewCircle.Scale = new Vector2(adjustSize, adjustSize);
    }

    void OnSliderUpdate(double val)
    {
        double v2 = val / 100;
        PlayerDataManager.SetScratchSize(v2);
        float adjustSize = 0.5f * Utils.lerp(1f, 5.25f, (float)v2);
        previewCircle.Scale = new Vector2(adjustSize, adjustSize);
    }

    public static float GetBrushSize()
    {
        return Utils.lerp(MIN_SIZE, MAX_SIZE, (float) PlayerDataManager.GetScratchSize());
    }

}
