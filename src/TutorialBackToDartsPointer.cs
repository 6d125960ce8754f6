/*
 * Keeps a hidden animated pointer that ShowPointer reveals and plays, and frees it once the
 * back-to-darts tutorial counter is above zero, checked at load and on each frame while visible.
 */
using Godot;

[ScriptPath("res://src/TutorialBackToDartsPointer.cs")]
public partial class TutorialBackToDartsPointer : AnimatedSprite2D
{
	private TutorialCounter tutorialCounter = TutorialCounter.TUTORIAL_BACK_TO_DARTS;

	public override void _Ready()
	{
		Visible = false;
		if (PlayerDataManager.GetTutCounter(tutorialCounter) > 0)
		{
			PrepDelete();
		}
		else
		{
			instance = this;
		}
	}

	public override void _Process(double delta)
	{
		if (!Visible) return;

		if (PlayerDataManager.GetTutCounter(tutorialCounter) > 0)
		{
			PrepDelete();
		}
	}

	void PrepDelete() {
		instance = null;
		QueueFree();
	}

	/// <summary>
	/// Set only in _Ready while the tutorial is pending, and cleared before freeing so that
	/// ShowPointer skips it.
	/// </summary>
	static TutorialBackToDartsPointer instance = null;

	public static void ShowPointer() {
		if (instance!=null && GodotObject.IsInstanceValid(instance)) {
			instance.Show();
			instance.Play();
		}
	}
}
