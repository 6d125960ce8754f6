/*
 * Shows a wandering shop button that stays hidden until the upgrade matching its world has a level
 * above zero, then opens that world's secret shop when pressed. It subscribes to level-ups on
 * ready and unsubscribes on exit. Every 1.25 seconds it randomly idles or moves, and may reverse,
 * within maxDist of its start.
 */
using Godot;

public partial class SecretShopButton : Node2D, LevelUpListener
{
	[Export] public int world;

	[Export] public float maxDist;
	[Export] AnimatedSprite2D animDisplay;
	[Export] BaseButton button;

	[Export] float animSpeedMul = 1;

	public float timer;
    public float direction = 1;
    public bool moving;
    public float startX;

	/// <summary>
	/// Indexed by world, so world must be 0 to 4; each entry is a position in the upgrade levels
	/// array.
	/// </summary>
	static public int[] upgradeForSecretShop = { 34, 94, 134, 176, 224 };

	float speed;
	float MAX_SPEED = 40;

    public override void _Ready()
	{
		animDisplay.Play("idle");
		startX = Position.X;

		Visible = false;
		PlayerDataManager.AddListener(this);
		// Checks current levels at once, so an upgrade already owned shows the button without
		// waiting for a level-up.
		OnLevelUp(PlayerDataManager.GetAllUpgradeLevels());

		button.Pressed += () =>
		{
			if (world == 0)
			{
                PlayerDataManager.UpdateTutCounter(TutorialCounter.TUTORIAL_DART_SECRET_SHOP, 1);
                ZenithManager.TryToClose();
            }
			SecretShop.OpenShop(world);
		};
	}

	public override void _ExitTree()
	{
		PlayerDataManager.RemoveListener(this);
	}

    public override void _Process(double delta)
    {
        timer -= (float)delta;

        if (timer <= 0)
        {
            timer = 1.25f;
			bool lastMov = moving;
			float lastDir = direction;
			// About a 40% chance to move; a moving one reverses with about 40% chance.
			moving = GD.Randf() > 0.6f;
            direction = !moving ? direction : (GD.Randf() > 0.6 ? -direction : direction);
			if (moving != lastMov)
			{
				speed = MAX_SPEED/2;
                animDisplay.Play(moving ? "move" : "idle");
			} 
			if (direction != lastDir)
			{
                speed = MAX_SPEED / 2;
                Scale = new Vector2(direction, 1);
			}
        }

		if (moving)
		{
            // Starting from half speed (20), speed reaches the 40 cap after 0.5 seconds.
            speed += (float)delta * MAX_SPEED;
			if (speed > MAX_SPEED)
				speed = MAX_SPEED;
            animDisplay.SpeedScale = animSpeedMul * speed / MAX_SPEED;
            Position += Vector2.Right * (float)delta * direction * speed;
			// Pins the node to the range edge and reverses; Scale.X mirrors the sprite.
			if (Position.X > startX + maxDist)
			{
				Position = new Vector2(startX + maxDist, Position.Y);
				direction *= -1;
                Scale = new Vector2(direction,1);
			} else if (Position.X < startX - maxDist)
			{
                Position = new Vector2(startX - maxDist, Position.Y);
                direction *= -1;
                Scale = new Vector2(direction, 1);
            }
        }
    }
	public void OnLevelUp(long[] upgradeLevels)
	{
        // Once shown, the button never hides again.
        if (Visible) return;
        if (upgradeLevels[upgradeForSecretShop[world]] > 0)
        {
			Visible = true;
        }
    }
}
