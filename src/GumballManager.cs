/*
 * Runs a gumball shop screen. Holding the purchase button buys gumballs at a repeat rate that
 * speeds up. Each purchase picks a tier and spawns one or two sprites that fly from a start node
 * to a midpoint and then to that tier's slot. When a sprite lands, the gumball is credited to the
 * player and the slot is redrawn. AttemptPurchase adds in-flight entries to movingGumballs, and
 * _Process advances and removes them. Toggle and Close are static and work through the instance
 * stored in _Ready, so _Ready must run first.
 */
using Godot;
using System.Collections.Generic;

public partial class GumballManager : Node
{
    private const int TOKEN_COST = 5;

    [Export] private Control gumballContainer;
    /// <summary>
    /// Indexed by gumball tier, in parallel with gumballTexArray and descriptionTexArray.
    /// ChoseGumballFunction can return 0 to 7, so each array needs at least eight entries.
    /// </summary>
    [Export] private GumballNode[] gumballNodeList;

    [Export] private TextureRect descriptionBox;
    [Export] private Label descriptionLabel;
    [Export] private BaseButton purchaseButton;

    [Export] private Texture2D emptyGumballTex;
    [Export] private Texture2D[] gumballTexArray;
    [Export] private Texture2D[] descriptionTexArray;

    [Export] private Node2D gumballStartPos;
    [Export] private Node2D gumballMidpointPos;
    [Export] private SetCollectionManager setCollectionManager;
    [Export] private Control oddsContainer;
    [Export] public DrawerMovement drawer;

    private const float FULL_DURATION = 1.25f;
    private const float MID_DURATION = 0.75f;
    /// <summary>
    /// Multiplied by a multiballStatus of -1, 0 or 1, so the two balls of a double pull end 72
    /// units apart.
    /// </summary>
    private const float MULTI_BALL_SPLIT_AMOUNT = 36;


    private static GumballManager instance;

	public override void _Ready()
	{
        descriptionBox.Hide();
        for (int i = 0; i < gumballNodeList.Length; i++)
		{
            // Copies the loop variable so that each lambda captures its own index rather than the
            // shared counter.
            int currentIndex = i;
            gumballNodeList[i].button.MouseEntered += () => Select(currentIndex);
            gumballNodeList[i].button.MouseExited += () => Deselect(currentIndex);

            gumballNodeList[i].icon.Texture = emptyGumballTex;
            UpdateDisplay(i);

        }

        instance = this;
	}

	public static void Toggle()
	{
		if (RollController.ROLL_IN_PROGRESS) { return; }
		// When the shop opens, the set collection is hidden and the drawer slides. The odds
		// container is shown exactly when the shop is hidden.
		instance.gumballContainer.Visible = !instance.gumballContainer.Visible;
		if (instance.gumballContainer.Visible)
		{
			instance.setCollectionManager.setCollectionContainer.Visible = false;
			instance.drawer.Slide(false);
        }

		instance.oddsContainer.Visible = !instance.gumballContainer.Visible;
    }

	public static void Close()
	{
        instance.gumballContainer.Visible = false;
        instance.oddsContainer.Show();
    }

    private List<MovingGumballData> movingGumballs = new();


    float cooldown = 0;

    public float PRESS_COOLDOWN_MAX = 0.6f;
    public float PRESS_COOLDOWN_MIN = 0.1f;
    public float currentCooldown = 1f;

    private bool prevButtonState;

    [Export] private Control purchaseButtonUi;

    public override void _Process(double delta)
    {
        if (cooldown > 0) { cooldown -= (float)delta; }
        if (purchaseButton.ButtonPressed)
        {
            // Fires as soon as the cooldown has run out, then shrinks the next wait by 20 percent,
            // down to a floor of 0.1. After a release the waits run 0.6, 0.48, 0.384 and so on.
            if (cooldown <= 0)
            {
                cooldown = currentCooldown;
                currentCooldown = Utils.clamp(currentCooldown * 0.8f, PRESS_COOLDOWN_MIN,PRESS_COOLDOWN_MAX);
                AttemptPurchase();
            }
        } else
        {
            // Releasing the button resets both timers, so the next press fires at once and the
            // repeat rate starts slow again.
            cooldown = 0;
            currentCooldown = PRESS_COOLDOWN_MAX;
        }


        // Shifts the button art down 3 units while it is pressed or disabled. It is only written
        // when that state changes.
        bool buttonState = purchaseButton.ButtonPressed || purchaseButton.Disabled;
        if (buttonState != prevButtonState)
        {
            prevButtonState = buttonState;
            purchaseButtonUi.Position = new Vector2(0, prevButtonState ? 3 : 0);
        }

        // Set after the press check above, so a change here takes effect from the next frame.
        purchaseButton.Disabled = TokenManager.GetTokenCount() < TOKEN_COST;


        // Iterates backwards so that RemoveAt does not skip the following entry.
        for (int i = movingGumballs.Count - 1; i >= 0; i--)
        {
            movingGumballs[i].animTime += (float)delta;
            float animTime = movingGumballs[i].animTime;
            if (animTime >= FULL_DURATION)
            {
                AnimComplete(movingGumballs[i].chosenGumball);

                movingGumballs[i].sprite.QueueFree();
                movingGumballs.RemoveAt(i);
            }
            else if (animTime < MID_DURATION)
            {
                // In the first 0.75 s the local position is scaled by an eased factor toward the
                // offset midpoint. For example, at 0.375 s, t is 0.5.
                float t = animTime / MID_DURATION;
                float easeVal = Utils.easeOutBack(0, 1, t);
                movingGumballs[i].sprite.Position = (gumballMidpointPos.Position + new Vector2(MULTI_BALL_SPLIT_AMOUNT * movingGumballs[i].multiballStatus,0)) * easeVal;
            }
            else
            {
                // Over the last 0.5 s the sprite moves in global space from the offset midpoint to
                // the slot icon. For example, at 1.0 s, t is 0.5.
                float t = (animTime - MID_DURATION) / (FULL_DURATION - MID_DURATION);
                movingGumballs[i].sprite.GlobalPosition = Utils.smoothstep(gumballMidpointPos.GlobalPosition + new Vector2(MULTI_BALL_SPLIT_AMOUNT * movingGumballs[i].multiballStatus, 0), gumballNodeList[movingGumballs[i].chosenGumball].icon.GlobalPosition, t);

      
            }
        }
    }


	private void Select(int currentIndex)
	{
		gumballNodeList[currentIndex].selected = true;
        descriptionBox.Show();
        // Puts the box 139 units left of the icon, measured relative to the box's parent, and
        // clamps it to 16–210. An icon at x 300 gives 161.
        float newPos = Utils.clamp(Mathf.FloorToInt(gumballNodeList[currentIndex].icon.GlobalPosition.X - descriptionBox.GetParent<Control>().GlobalPosition.X) - 139, 16f, 210f);
        descriptionBox.Position = new Vector2(newPos, descriptionBox.Position.Y);

		descriptionBox.Texture = descriptionTexArray[currentIndex];
        descriptionLabel.Text = GumballBonusCalc.GetBonusDescription(currentIndex, PlayerDataManager.GetGumballs(currentIndex));
    }

	private void Deselect(int currentIndex)
	{
        gumballNodeList[currentIndex].selected = false;
        descriptionBox.Hide();
    }

    private void AttemptPurchase()
    {
       if (!TokenManager.AttemptPurchase(TOKEN_COST, false)) { return; }

        int chosenGumball = ChoseGumballFunction();

        bool doubleBallBool = false;

        double doubleChance = PlayerDataManager.GetAttribute(AttributeIndex.DOUBLE_GUMBALL);
        // GD.Randf is below 1, so a chance of 1 or more always gives a double. Both balls credit
        // the same tier, so a double grants two gumballs.
        if (doubleChance > 0) { if (GD.Randf() < doubleChance) { doubleBallBool = true; } }

        if (doubleBallBool)
        {
            movingGumballs.Add(new MovingGumballData(chosenGumball, gumballTexArray[chosenGumball], gumballStartPos, -1));
            movingGumballs.Add(new MovingGumballData(chosenGumball, gumballTexArray[chosenGumball], gumballStartPos, 1));
        } else
        {
            movingGumballs.Add(new MovingGumballData(chosenGumball, gumballTexArray[chosenGumball], gumballStartPos, 0));
        }
        
    }

    private int ChoseGumballFunction()
    {
        int gachaRare = (int)PlayerDataManager.GetAttribute(AttributeIndex.GACHA_RARE);

        for (int i = 0; i < 7; i++)
        {
           
            // The tier climbs while each roll falls at or under chanceRange. Because gachaRare is
            // an integer, the clamp is 1 while gachaRare is above 5i and 0 otherwise. For example,
            // at 10 the range is about 0.236 and the result is at most 2. At 0 the result is
            // effectively always 0.
            float chanceMin = 0.4f * gachaRare / (gachaRare + 100);
            float chanceRange = 0.2f + chanceMin;

            float rarenessChance = Utils.clamp(gachaRare - 5 * i, 0f, 1f) * chanceRange;

            if (GD.Randf() > rarenessChance)
            {
                return i;
            }
        }

        return 7;
    }

    private void AnimComplete(int chosenGumball)
    {
        PlayerDataManager.AddGumball(chosenGumball);
        UpdateDisplay(chosenGumball);
    }

    private void UpdateDisplay(int chosenGumball)
    {
        // A count of zero leaves the slot as it is, still showing the empty texture set in _Ready.
        long amount = PlayerDataManager.GetGumballs(chosenGumball);
        
        if (amount > 0)
        {
            gumballNodeList[chosenGumball].active = true;
            gumballNodeList[chosenGumball].icon.Texture = gumballTexArray[chosenGumball];
            gumballNodeList[chosenGumball].countDisplay.UpdateValue(CurrencyManager.GetBigIntForDisplay(amount), gumballNodeList[chosenGumball].fontIndex);
        }
    }


    /// <summary>
    /// Each entry owns a new sprite placed at the start node's origin, and _Process frees it when
    /// the flight ends.
    /// </summary>
    private class MovingGumballData
    {
        public float animTime;
        public int chosenGumball;
        public Sprite2D sprite;
        public int multiballStatus;

        public MovingGumballData(int chosenGumball, Texture2D tex, Node2D startParent, int multiballStatus)
        {
            this.chosenGumball = chosenGumball;
            animTime = 0;
            sprite = new Sprite2D();
            sprite.Texture = tex;
            startParent.AddChild(sprite);
            sprite.Position = new Vector2(0, 0);
            this.multiballStatus = multiballStatus;
        }
    }
}
