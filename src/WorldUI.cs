/*
 * Drives the world-select and shop buttons: hover events mark a world button or the shop as
 * active, and _Process eases each button's progress toward 0 or 1 every frame, turning it into
 * scale and rotation on child sprites. OnWorldChange stores the current world, swaps the shop and
 * currency icons, shows the marker over that world, passes the change to the upgrade manager and
 * refreshes button visibility. Each button needs Sprite2D children in a fixed order: 0 and 1 as
 * background, 2 and 3 as foreground.
 */
using Godot;

public partial class WorldUI : Control
{
	[Export] public TextureButton shopButton;
	[Export] public BaseButton[] worldButtons;
	[Export] private TextureRect worldCurrency;
	[Export] private UpgradeManager upgradeManager;
	[Export] private Texture2D[] shopButtonList;

	private int currentWorld = -1; // Intentionally set to -1, as if no world were previously loaded


    /// <summary>
    /// Per-button hover progress in 0..1, sized to worldButtons in _Ready.
    /// </summary>
    private float[] hoverAnimProgress;
    /// <summary>
    /// Per-button phase fed to Sin for the jiggle rotation.
    /// </summary>
    private float[] rotateAnimTimer;
    /// <summary>
    /// -1 means no world button is hovered.
    /// </summary>
    private int activeWorldButton = -1;
    private float shopAnimProgress;
    private bool shopHover;

    private bool isUnlocked(int world) => WorldController.IsWorldUnlocked(world);

    public override void _Ready()
    {
        hoverAnimProgress = new float[worldButtons.Length];
        rotateAnimTimer = new float[worldButtons.Length];
        for (int i = 0; i < worldButtons.Length; i++)
        {
            // Local copy so each lambda captures its own index, not the loop variable's final
            // value.
            var worldNumber = i;
            worldButtons[i].MouseEntered += () => OnMouseEnter(worldNumber);
            worldButtons[i].MouseExited += () => OnMouseExit(worldNumber);
        }
        shopButton.MouseEntered += () => ShopMouseEnter();
		shopButton.MouseExited += () => ShopMouseExit();
		// Starts the shop in its unhovered state, with highlight sprite hidden.
		ShopMouseExit();

        SetWorldButtonUnlockStatus();
    }

    // Called from _Ready and OnWorldChange
    private void SetWorldButtonUnlockStatus()
    {
        // Always unlock world 1
        worldButtons[0].Visible = isUnlocked(1);
        for (int i = 1; i < worldButtons.Length; i++)
            worldButtons[i].Visible = isUnlocked(i);
    }

    public override void _Process(double delta)
	{
		float dt = (float)delta;

		// World button animations
		// Jiggle over time when hovering over a world button
		for (int i = 0; i < worldButtons.Length; i++)
		{
			// The timer keeps running when not hovered; the hover progress fades the rotation out
			// instead.
			rotateAnimTimer[i] += dt * 2;

            // Increase or decrease the animation progress, clamping in 0..1
            if (activeWorldButton == i && currentWorld != i)
				hoverAnimProgress[i] += dt * 2;
			else
				hoverAnimProgress[i] -= dt * 2;

            // At rate 2 per second a full 0-to-1 transition takes 0.5 s, for example 30 frames at
            // 60 fps.
            hoverAnimProgress[i] = Utils.clamp(hoverAnimProgress[i], 0, 1);

            float bgScale = Utils.smoothstep(1f, 1.12f, hoverAnimProgress[i]);
			float fgScale = Utils.smoothstep(1f, 1.36f, hoverAnimProgress[i]);

			((Sprite2D) worldButtons[i].GetChild(0)).Scale = new Vector2(bgScale, bgScale);
			((Sprite2D) worldButtons[i].GetChild(1)).Scale = new Vector2(bgScale, bgScale);
			((Sprite2D) worldButtons[i].GetChild(2)).Scale = new Vector2(fgScale, fgScale);
			((Sprite2D) worldButtons[i].GetChild(3)).Scale = new Vector2(fgScale, fgScale);

            float animAngle = Mathf.Sin(rotateAnimTimer[i]) / 4; // about -15°..15°
            (
                (Sprite2D) worldButtons[i].GetChild(2)
			).Rotation = Utils.smoothstep(0, animAngle, hoverAnimProgress[i]);
		}


        // Shop button animation
        if (shopHover)
            shopAnimProgress += dt * 3;
        else
            shopAnimProgress -= dt * 3;

        shopAnimProgress = Utils.clamp(shopAnimProgress, 0, 1);
        float shopScale = Utils.smoothstep(1f, 1.12f, shopAnimProgress);

        ((Sprite2D)shopButton.GetChild(0)).Scale = new Vector2(shopScale, shopScale);
        ((Sprite2D)shopButton.GetChild(1)).Scale = new Vector2(shopScale, shopScale);
    }

    /// <summary>
    /// Assigned to MouseEntered
    /// </summary>
    private void OnMouseEnter(int buttonIndex)
	{
		if (!isUnlocked(buttonIndex)) return;

        activeWorldButton = buttonIndex;
        // Starts the phase at a multiple of pi, where Sin is 0, so the jiggle begins upright.
        rotateAnimTimer[buttonIndex] = (float) (Mathf.Pi * (buttonIndex + 1));
    }

	/// <summary>
	/// Assigned to MouseExited
	/// </summary>
	private void OnMouseExit(int buttonIndex)
	{
		// Clearing only when this button is still active keeps an exit from an older button from
		// cancelling the newer hover.
		if (activeWorldButton == buttonIndex)
		{
			activeWorldButton = -1;
		}
	}

	private void ShopMouseEnter()
	{
		shopHover = true;
		((Sprite2D) shopButton.GetChild(1)).Visible = true;
	}

	private void ShopMouseExit()
	{
		shopHover = false;
		((Sprite2D)shopButton.GetChild(1)).Visible = false;
	}

    public void CloseShop() => upgradeManager.Visible = false;

	public void OnWorldChange(int newWorldId)
	{
		// _Process reads this to suppress the hover growth on the current world's button.
		currentWorld = newWorldId;

		// Update shop button sprite
		((Sprite2D)shopButton.GetChild(0)).Texture = shopButtonList[newWorldId];

		// Make the progress indicator over the current world visible
		for (int i = 0; i < worldButtons.Length; i++)
			((Sprite2D) worldButtons[i].GetChild(1)).Visible = (i == newWorldId);

		// newWorldId indexes both this list and shopButtonList, so it must be in range for each.
		worldCurrency.Texture = SharedGameResources.instance.currencyIconList[newWorldId];
		upgradeManager.OnWorldChange(newWorldId);

        // Re-run because the world change may have altered which worlds are unlocked.
        SetWorldButtonUnlockStatus();
    }
}
