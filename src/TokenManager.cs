/*
 * Generates gacha tokens over time once world 4 is unlocked, shows the balance with a bounce of
 * the coin icon, and spends tokens for purchases. _Process fills a bar whose speed scales with
 * attribute multipliers and grants tokens each time the bar fills. AddTokens updates the stored
 * balance and the display and restarts the bounce. AttemptPurchase is static and works through the
 * instance set in _Ready, so that node must be ready before any purchase.
 */
using Godot;
using System;
using BigInteger = System.Numerics.BigInteger;

public partial class TokenManager : Node
{
    private static TokenManager instance;

    [Export]
    private Sprite2D tokenIcon;
    private const float TOKENS_MODIFIED_DURATION = 0.25f;
    /// <summary>
    /// Counts up from its reset value to TOKENS_MODIFIED_DURATION while the icon bounces, then
    /// stays put.
    /// </summary>
    private float tokensModifiedTimer;
    [Export]
    private SpriteNumberControlNode tokenCountDisplay;

    [Export]
    private Sprite2D progressBar;
    private const float PROGRESS_BAR_WIDTH = 248f;
    private float progressTimer;
    private const float PROGRESS_DURATION = 60f;

    [Export]
    private FloatUpAndFadeControl savedPopup;

    public override void _Ready()
    {
        instance = this;

        tokenCountDisplay.UpdateValue(CurrencyManager.GetBigIntForDisplay(PlayerDataManager.GetTokenCount()), -1);
    }

    public override void _Process(double delta)
    {
        //Check if world has been unlocked
        if (!WorldController.IsWorldUnlocked(4))
            return;

        // With both attributes at 1 the bar fills in 60 seconds, and a product of 2 fills it in
        // 30.
        double tokenMultiplier = PlayerDataManager.GetAttribute(AttributeIndex.GACHA_QUARTER_GEN) * PlayerDataManager.GetAttribute(AttributeIndex.BOTH_BAR_FILL_RATE_MULTI);
        if (SetCollectionCalc.IsSetBonusActive(4))
            tokenMultiplier *= PlayerDataManager.GetMiniGameMulti(2);

        //Update Progress Bar
        progressTimer += (float)(delta * tokenMultiplier);
        float percent = progressTimer / PROGRESS_DURATION;
        // The bar shows full for the frame it completes and then restarts from zero, dropping any
        // progress past the limit.
        if (percent > 1f)
        {
            //Progress is full, reset it and don't go over
            percent = 1f;
            progressTimer = 0;

            //Add tokens
            int tokensToAdd = Mathf.FloorToInt(PlayerDataManager.GetAttribute(AttributeIndex.GACHA_TOKEN_GAIN));
            AddTokens(tokensToAdd);
        }

        //Bounce Coin
        if (tokensModifiedTimer < TOKENS_MODIFIED_DURATION)
        {
            tokensModifiedTimer += (float)delta;
            float scaleMod = Utils.smoothbounce(1f, 0.8f, tokensModifiedTimer / TOKENS_MODIFIED_DURATION);
            tokenIcon.Scale = new Vector2(scaleMod, scaleMod);
        }

        //Progress Bar
        float barWidth = Mathf.Floor(PROGRESS_BAR_WIDTH * percent);
        progressBar.RegionRect = new Rect2(0, 0, barWidth, 7);
    }

    public void AddTokens(long tokensToAdd)
    {
        // Starting at 0.05 instead of 0 begins the bounce a fifth of the way into its 0.25-second
        // run.
        tokensModifiedTimer = 0.05f;

        PlayerDataManager.AddTokens(tokensToAdd);

        tokenCountDisplay.UpdateValue(CurrencyManager.GetBigIntForDisplay(PlayerDataManager.GetTokenCount()), -1);
    }

    public static bool AttemptPurchase(long tokenCost, bool isGachaPull)
    {
        // A purchase the balance cannot cover changes nothing and returns false.
        if (tokenCost > PlayerDataManager.GetTokenCount())
            return false;

        //Remove cost
        instance.AddTokens(-tokenCost);

        //Check for freebees
        if (PlayerDataManager.GetTokenCount() == 0)
        {
            double savingMod = PlayerDataManager.GetAttribute(AttributeIndex.GACHA_QUARTER_SAVE);
            if (savingMod > 0 && GD.Randf() < savingMod)
            {
                //Refund tokens
                instance.AddTokens(tokenCost);

                //Show popup
                instance.savedPopup.Start(0f, 1.6f);
            }
        }
        else if (isGachaPull && SetCollectionCalc.IsSetBonusActive(5))
        {
            //50% chance to refund during bonus set active during pulls
            double acceptChance = 0.5;
            if (GD.Randf() < acceptChance)
            {
                //Refund tokens
                instance.AddTokens(tokenCost);

                //Show popup
                instance.savedPopup.Start(0f, 1.6f);
            }
        }

        // Returns true even after a refund, because the purchase still goes ahead.
        return true;
    }

    public static BigInteger GetTokenCount()
    {
        return PlayerDataManager.GetTokenCount();
    }
}
