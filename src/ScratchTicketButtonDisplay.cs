/*
 * Animates a ticket button sprite by combining three effects each frame: a level-up wobble, a
 * hover and press scale tween that follows the parent button, and an out-of-stock cooldown.
 * _Process advances all three and multiplies the two scale factors. MaybeLevelUp restarts the
 * wobble and spawns level-up effects. PressFull locks the tween until it finishes. UpdateStock
 * sets the texture and cooldown bar from the stored stock, and _Process calls it again to restock.
 */
using Godot;

public partial class ScratchTicketButtonDisplay : Sprite2D
{
    private const float DURATION = 1.0f;
	private const float HOVER_DURATION = 0.32f; // Time in seconds to animate up/down
	private const float PRESS_DURATION = 0.16f;
	private float hoverTimer;

	private int currentState;

	private bool fullAnim;
	private bool currentlySelected;

	[Export] int ticketIndex;

	[Export] Texture2D[] ticketTex;
	[Export] TextureProgressBar cooldownProgress;
	[Export] TextureButton parentButton;

    [Export] PackedScene levelUpScene;
    [Export] Texture2D levelUpFxTex;
    [Export] Node2D levelUpFxContainer;

	float animTimer = DURATION;
	float currentDuration = DURATION;
	float startScale = 1.0f;
    float goalScale = 1.0f;

	float HOVER_SCALE = 1.2f;
	float CLICK_SCALE = 0.95f;
	float PRESS_SCALE = 0.85f;

	float currentExtraScale = 1.0f;

	public long recordedLevel;

	bool outOfStock;
	float outOfStockTimer;

    public override void _Ready()
    {
        UpdateStock();
    }

    public void MaybeLevelUp(int index)
    {
        long currentLevel = PlayerDataManager.GetTicketLevel(index);

        float yOffset = 0.0f;
        // Spawns one effect for each level gained since recordedLevel. For example, recorded 2 and
        // current 5 gives three effects at offsets 0, 0.25 and 0.5, and recordedLevel ends at 5.
        while (currentLevel > recordedLevel)
        {
            animTimer = 0.0f;

            var levelUpFx = levelUpScene.Instantiate<ScratchLevelUpFx>();
            levelUpFxContainer.AddChild(levelUpFx);

            levelUpFx.Setup(GlobalPosition, levelUpFxTex, -yOffset);
            yOffset -= 0.25f;

            recordedLevel++;
        }

    }

    public override void _Process(double delta)
    {
        
        if(outOfStock)
        {
            outOfStockTimer += (float)delta;

            // Cooldown lasts 42 seconds. At 21 seconds the fraction is 0.5, so the bar shows 50 as
            // it drains from 100 toward 0.
            float outOfStockFrac = outOfStockTimer / 42;

            if(outOfStockFrac > 1)
            {
                // Make new ticket.
                PlayerDataManager.ResetTicketStock(ticketIndex);

                UpdateStock();

                outOfStock = false;
            }
            else
            {
                cooldownProgress.Value = 100 - 100 * outOfStockFrac;
            }

        }






        float bonusScale = 1.0f;
        // animTimer starts at DURATION, so the wobble stays idle until MaybeLevelUp resets it to
        // 0.
        if (animTimer < 1)
        {
            animTimer += (float) delta;
            var localAnimTimer = animTimer / DURATION;
            if (localAnimTimer > 1f) localAnimTimer = 1f;

            Rotation = Utils.smoothbounce(0, 0.5235988f, localAnimTimer * 1.5f + 0.25f);
            bonusScale = Utils.easeOutBack(0.5f, 1.0f, localAnimTimer);
            bonusScale *= Utils.smoothbounce(1, 1.8f, localAnimTimer * 1.5f);
        }






		/// Various state checks
		if (!fullAnim)
		{
			// The states are 0 for idle, 1 for hovered and 2 for pressed. Selection or being out
			// of stock forces idle.
			int state = 0;
			if (parentButton.ButtonPressed)
				state = 2;
			else if (parentButton.IsHovered())
				state = 1;

			if (currentlySelected || outOfStock)
			{
				state = 0;
			}
			// Restarts the tween only on a state change, and starts from the current scale so the
			// sprite doesn't jump.
			if (currentState != state)
			{
				currentState = state;
				hoverTimer = 0;
				startScale = currentExtraScale;
				goalScale = (currentState == 2 ? CLICK_SCALE : (currentState == 1 ? HOVER_SCALE : 1));
				currentDuration = HOVER_DURATION;
			}
		}



		if (hoverTimer < currentDuration)
		{
			hoverTimer += (float) delta;
            var localAnimTimer = hoverTimer / currentDuration;
			if (localAnimTimer > 1f)
			{
				localAnimTimer = 1f;
				// Clearing fullAnim when any tween completes lets state checks resume after
				// PressFull.
				fullAnim = false;
			}

			currentExtraScale = Utils.smoothstep(startScale, goalScale, localAnimTimer);
		}

        var f = bonusScale * currentExtraScale;
		Scale = new Vector2(f, f);
    }

	internal void PressFull()
	{
		if (currentlySelected)
		{
			return;
		}
		fullAnim = true;
		// Setting state 2 here means that if the button stays pressed after the lock ends, no
		// change is seen, so the sprite holds PRESS_SCALE.
		currentState = 2;
		hoverTimer = 0;
		startScale = currentExtraScale;
		goalScale = PRESS_SCALE;
		currentDuration = PRESS_DURATION;
	}

	internal void MarkSelected(bool isSelected)
	{
		currentlySelected = isSelected;
	}

    internal void UpdateStock()
    {
        // A stock of zero or less starts the cooldown. ticketTex[0] is shown while in stock and
        // ticketTex[1] while out of stock.
        if (PlayerDataManager.GetTicketStock(ticketIndex) <= 0)
        {
            outOfStock = true;
            outOfStockTimer = 0;
            Texture = ticketTex[1];
            cooldownProgress.Show();
        }
        else
        {

            Texture = ticketTex[0];
            cooldownProgress.Hide();
        }
    }
}
