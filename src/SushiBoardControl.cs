/*
 * Switches between the main sushi board and the bonus board with two tab buttons, which stay
 * hidden until the SushiBonusTab upgrade is owned. Each switch closes the wheel, sets which board
 * is visible, tints the tabs and sets the bonus manager's isOpen flag; opening the bonus board
 * also makes the manager refresh it. A change to any world other than SUSHI drops back to the main
 * board.
 */
using Godot;

public partial class SushiBoardControl : Node, LevelUpListener, WorldChangeListener
{
	[Export]
	private TextureButton[] buttons;
	[Export]
	private SushiBonusManager sushiBonusManager;
	[Export]
	private WheelManager wheelManager;
	[Export]
	private Sprite2D mainBoard, bonusBoard;
	private bool active, bonusVisible;
	public override void _Ready()
	{
		// The tabs start hidden, and OnLevelUp reveals them.
		for(int i = 0; i < buttons.Length; i++)
		{
			buttons[i].GetParent<Control>().Visible = false;
		}
		// buttons[0] is the main tab and buttons[1] is the bonus toggle, so at least two buttons
		// must be assigned.
		buttons[0].Pressed += ShowSushi;
		buttons[1].Pressed += ToggleBonus;
		ShowSushi();
		WorldController.AddWorldListener(this);
		
		PlayerDataManager.AddListener(this);
		// Running the check once with the current levels reveals the tabs if the upgrade was
		// already owned.
		OnLevelUp(PlayerDataManager.GetAllUpgradeLevels());
	}

	public override void _ExitTree()
	{
		PlayerDataManager.RemoveListener(this);
		WorldController.ClearWorldListener(this);
	}

	private void ShowSushi()
	{
		wheelManager.CloseWheel();
		ShowSushiInternal();
	}

	/// <summary>
	/// This is kept apart from ShowSushi so that OnWorldChange can reset the board without closing
	/// the wheel.
	/// </summary>
	private void ShowSushiInternal()
	{
		mainBoard.Visible = true;
		bonusBoard.Visible = false;
		bonusVisible = false;
		buttons[0].Modulate = Utils.HIGHLIGHT_COLOR;
		buttons[1].Modulate = Utils.LIGHT_INACTIVE_COLOR;
		sushiBonusManager.isOpen = false;
	}

	private void ToggleBonus()
	{
		wheelManager.CloseWheel();
		// Pressing the bonus tab while the bonus board is shown returns to the main board.
		bonusVisible = !bonusVisible;
		if(!bonusVisible)
		{
			ShowSushiInternal();
		}
		else
		{
			mainBoard.Visible = false;
			bonusBoard.Visible = true;
			buttons[0].Modulate = Utils.LIGHT_INACTIVE_COLOR;
			buttons[1].Modulate = Utils.HIGHLIGHT_COLOR;
			sushiBonusManager.isOpen = true;
			sushiBonusManager.OnOpen();
		}
	}

	public void OnLevelUp(long[] upgradeLevels)
	{
		// The active flag makes the reveal happen only once.
		if(!active && PlayerDataManager.GetUpgradeLevel(UpgradeIndex.SushiBonusTab) > 0)
		{
			active = true;
			for(int i = 0; i < buttons.Length; i++)
			{
				buttons[i].GetParent<Control>().Visible = true;
			}
		}
	}
	
	public void OnWorldChange()
	{
		if(bonusVisible && WorldController.CURRENT_WORLD != WorldController.SUSHI)
		{
			ShowSushiInternal();
		}
	}
}
