/*
 * Counts down one tick per update from the update coordinator and calls an autosave each time the
 * count reaches zero, then restarts the countdown.
 */
using Godot;

public partial class Autosaver : Node, LoopListener
{
    /// <summary>
    /// Number of updates between autosaves, counted from registration.
    /// </summary>
    const int SAVE_COOLDOWN = 60 * 150;

	int framesToSave = SAVE_COOLDOWN;

	public override void _Ready()
	{
		UpdateCoordinatorNode.instance.AddListener(this);
	}


	public override void _ExitTree()
	{
		UpdateCoordinatorNode.instance.RemoveListener(this);
	}

    public void OnUpdate(long frame, float[] input)
    {
        framesToSave--;
        if (framesToSave <= 0) {
            framesToSave = SAVE_COOLDOWN;
            PlayerDataManager.SaveGame(isAutoSave: true);
        }
    }

    public void OnDraw(long frame, float part)
    {
    }
}
