using Godot;

/// <summary>
/// Counts the run's time in loop frames while the game is played, and drives lethal mode's
/// countdown. It stops for the walk between rooms, hiding the countdown, and resumes in the new room.
/// </summary>
public partial class GameTimer : Node, LoopListener
{
	[Export] private LethalModeUi lethalModeUi;

	private bool running = false;

	public override void _Ready()
	{
		UpdateCoordinatorNode.instance.AddListener(this);
	}

	public override void _ExitTree()
	{
		UpdateCoordinatorNode.instance.RemoveListener(this);
	}

	public void Begin()
	{
		running = true;
		if (PlayerDataManager.IsLethalMode()) lethalModeUi.Begin();
	}

	public void Pause()
	{
		running = false;
		if (PlayerDataManager.IsLethalMode()) lethalModeUi.FadeOut();
	}

	public void NewWorld()
	{
		running = true;
		if (PlayerDataManager.IsLethalMode()) lethalModeUi.NewWorld();
	}

	public void OnUpdate(long frame, float[] input)
	{
		if (!running) return;
		PlayerDataManager.TimerIncreaseFrame();
		if (PlayerDataManager.IsLethalMode()) lethalModeUi.TimerUpdate();
	}

	public void OnDraw(long frame, float part)
	{
	}
}
