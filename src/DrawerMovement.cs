/*
 * Slides a drawer horizontally between its starting X and X = 0 when the knob is pressed. The knob
 * is ignored while a roll is in progress. _Process eases the position with smoothstep, and at the
 * end of a close it updates the tutorial pointer.
 */
using Godot;

public partial class DrawerMovement : Node2D
{
	[Export] public double DURATION;
	[Export] public BaseButton knob;
	[Export] public SetCollectionManager setCollectionManager;
	[Export] public Node2D drawerTutorialPointer; 

	public bool active = false;
	public bool targetOpen = false;
	/// <summary>
	/// A large starting value makes the first Slide compute max(0, DURATION - 99), which is 0 for
	/// any DURATION below 99.
	/// </summary>
	public double currentTime = 99;
	public float closeX;
	public float openX;

	public override void _Ready()
	{
		closeX = Position.X;
		openX = 0;
		knob.Pressed += () => {
			if (RollController.ROLL_IN_PROGRESS) return;

			if (GachaOwnedIems.TotalCount > 0)
			PlayerDataManager.UpdateTutCounter(TutorialCounter.TUTORIAL_GACHA_DRAWER, 1);
			setCollectionManager.setCollectionContainer.Visible = false;
			GumballManager.Close();
			Slide(!targetOpen); // 切换打开关闭
			AudioManager.PlayAudio(targetOpen ? Sfx.GACHA_OPEN : Sfx.GACHA_CLOSE, 1.0f, 1);
		};
	}

	public void Slide(bool toOpen)
	{
		if (toOpen == targetOpen) return;
		active = true;
		// Reversing mid-slide mirrors the elapsed time so the drawer continues from where it is.
		// With DURATION 0.5, reversing 0.2 into an opening restarts the closing slide at 0.3.
		currentTime = Mathf.Max(0, DURATION - currentTime);
		targetOpen = toOpen;
	}

	public override void _Process(double delta)
	{
		if (active)
		{
			currentTime += delta;
			float t = (float)(currentTime / DURATION);
			// Clamping t to 1 stops the slide exactly at its end position.
			if (t > 1.0f)
			{
				t = 1.0f;
				active = false;

				
				
				// 滑动关闭完成时，有物品则显示箭头，否则隐藏
				if (!targetOpen && drawerTutorialPointer != null && GodotObject.IsInstanceValid(drawerTutorialPointer))
				{
					drawerTutorialPointer.Visible = (GachaOwnedIems.TotalCount > 0);
				}
			}

			float X = targetOpen ? Utils.smoothstep(closeX, openX, t) : Utils.smoothstep(openX, closeX, t);
			Position = new Vector2(X, Position.Y);
		}
	}
}
