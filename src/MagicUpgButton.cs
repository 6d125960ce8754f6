/*
 * Turns a held upgrade button into repeated upgrade attempts, each followed by a short feedback
 * animation. Connect must run first, because OnPress uses the stored manager and index. While the
 * button is held, _Process fires OnPress whenever the cooldown runs out, and the wait shrinks
 * after each attempt. A failed attempt resets the wait to its starting length.
 */
using Godot;

public partial class MagicUpgButton : TextureButton
{
	private float fxTimer = 0f;
	/// <summary>
	/// 0 means no animation, 1 the failure hold and 2 the success squash.
	/// </summary>
	private int animType = 0;
	private float animTimer = 0f;

	const float successAnimDuration = 0.8f;
	const float failAnimDuration = 0.45f;

	private bool lastPressedState = false;
	private const float INITIAL_PRESS_CD = 0.45f;
	private const float MIN_COOLDOWN = 0.04f;
	private const float COOLDOWN_REDUCTION = 0.9f;
	private float currentCooldown = 0;
	private float reqCooldown = INITIAL_PRESS_CD;
	private MagicManager magicManager = null;
	private int upgIndex = 0;

	public override void _Ready()
	{
		// The pivot sits near the bottom centre, so the squash scales the button around its base.
		PivotOffset = new Vector2(Size.X / 2, Size.Y - 2);
	}

	public void Connect(MagicManager magicManager, int upgIndex)
	{
		this.magicManager = magicManager;
		this.upgIndex = upgIndex;
	}

	public void OnPress()
	{
		bool good = magicManager.AttemptUpgrade(upgIndex);
		
		animTimer = 0;
		animType = good ? 2 : 1;

		if (!good)
			reqCooldown = INITIAL_PRESS_CD;
	}

	public override void _Process(double delta)
	{
        if (Visible && ButtonPressed) 
		{
			if (!lastPressedState) 
			{
				// Zeroing the cooldown on a fresh press makes the first attempt fire on that same
				// frame.
				currentCooldown = 0;
				reqCooldown = INITIAL_PRESS_CD;
			}
			currentCooldown -= (float)delta;

			if (currentCooldown <= 0)
			{
				OnPress();
				currentCooldown = reqCooldown;

				// Successive waits run 0.45, 0.405, 0.3645 s and so on, never going below 0.04 s.
				reqCooldown = Mathf.Max(MIN_COOLDOWN, reqCooldown * COOLDOWN_REDUCTION);
			}
		}
		lastPressedState = ButtonPressed;

		fxTimer += (float)delta;
		if (Visible && animType > 0)
		{
			animTimer += (float)delta;

			if (animType == 1) 
			{
				if (animTimer / failAnimDuration >= 1) animType = 0;

				Scale = new Vector2(1, 1);
			}
			else 
			{
				float t = animTimer / successAnimDuration;
				if (t > 1) 
				{
					t = 1;
					animType = 0;
				}

				Rotation = 0;
				Scale = new Vector2(
					Utils.easeOutBack(1.5f, 1f, t), 
					Utils.easeOutBack(0.73f, 1f, t)
				);
			}
		}
	}
}
