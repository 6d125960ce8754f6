/*
 * Drives a popup Control that shows one sushi's name, tier, bonus description and, once the
 * knowledge upgrade is owned, its level, XP and an XP progress bar. Connect fills every field,
 * moves the panel to the given position and makes it fully opaque. A matching Disconnect clears
 * the shown index and restarts the timer, and _Process then fades the panel out over half a second
 * before hiding it.
 */
using Godot;

public partial class SushiBonusPanel : Control
{
    [Export]
    private Label sushiName;
    [Export]
    private TextureRect tierIcon;
    [Export]
    private SpriteNumberControlNode tierVal;
    [Export]
    private Label sushiDescription;
    [Export]
    private TextureRect bonusIcon;

    [Export]
    private Control knowledgeAddOn;
    [Export]
    private TextureRect lvlIcon;
    [Export]
    private SpriteNumberControlNode lvlDisplay;
    [Export]
    private SpriteNumberControlNode currentXpDisplay;
    [Export]
    private SpriteNumberControlNode reqXpDisplay;
    [Export]
    private Label knowledgeDesc;
    [Export]
    private Sprite2D progressBar;

    private const int PROGRESS_BAR_WIDTH = 101;

    /// <summary>
    /// A value of -1 means no sushi is shown, and it is the only state in which _Process fades.
    /// </summary>
    private int currentIndex = -1;

    // Fade timer
    private float fadeTimer = 0.5f;
    /// <summary>
    /// fadeTimer starts equal to this, so _Process stays idle until Disconnect resets the timer to
    /// 0.
    /// </summary>
    private const float FADE_DURATION = 0.5f;

    public override void _Process(double delta)
    {
        if (currentIndex < 0 && fadeTimer < FADE_DURATION)
        {
            fadeTimer += (float)delta;

            var alpha = fadeTimer / FADE_DURATION;
            if (alpha > 1)
            {
                alpha = 1;
                // The timer now stays at or above the duration, so this branch stops running until
                // the next reset.
                Hide();
            }

            // alpha runs from 0 to 1 over the duration; 0.25 seconds in gives 0.5.
            Modulate = new Color(1, 1, 1, Utils.smoothstep(1, 0, alpha));
        }
    }

    public void Connect(int sushiIndex, Vector2 target)
    {
        Show();
        Modulate = Utils.DEFAULT_COLOR;
        Position = target;
        fadeTimer = 0;
        currentIndex = sushiIndex;

        sushiName.Text = SushiConst.GetSushiName(sushiIndex);
        sushiDescription.Text = SushiBonusDatabase.itemList[sushiIndex].GetDescription(sushiIndex);

        // Tiers are shown 1-based, so index 0 displays as tier 1.
        var tierNum = sushiIndex + 1;
        var index = SushiUtils.GetFontIndexOffset(tierNum);
        tierIcon.Texture = SushiShared.instance.tierIcons[index];
        tierVal.UpdateValue(tierNum.ToString(), 30 + index);

        if (PlayerDataManager.GetUpgradeLevel(UpgradeIndex.SushiKnowledgeSystem) <= 0)
        {
            knowledgeAddOn.Hide();
            return;
        }

        knowledgeAddOn.Show();
        var level = PlayerDataManager.GetSushiLevel(sushiIndex);
        // The clamp at 100 affects only the icon and font choice; the number shown stays
        // unclamped.
        var levelIndex = SushiUtils.GetFontIndexOffset((int)Mathf.Min(100f, (float)level));

        lvlIcon.Texture = SushiShared.instance.levelIcons[levelIndex];
        lvlDisplay.UpdateValue(level.ToString(), 30 + levelIndex);

        var xp = PlayerDataManager.GetSushiXp(sushiIndex);
        var reqXp = PlayerDataManager.GetSushiReqXp(sushiIndex);
        currentXpDisplay.UpdateValue(CurrencyManager.GetBigIntForDisplay(xp));
        reqXpDisplay.UpdateValue(CurrencyManager.GetBigIntForDisplay(reqXp));

        knowledgeDesc.Text = KnowledgeBonusManager.GetBonusDescription(
            sushiIndex,
            level,
            PlayerDataManager.IsPerfecto(sushiIndex)
        );

        // The bar width scales with xp/reqXp across 101 pixels, so 50 of 200 XP gives 25.25.
        progressBar.RegionRect = new Rect2(
            0,
            0,
            ((float)xp / (float)reqXp) * PROGRESS_BAR_WIDTH,
            3
        );
    }

    public void Disconnect(int index)
    {
        // A Disconnect for a sushi that is no longer shown is ignored, so it cannot fade a newer
        // popup.
        if (index == currentIndex)
        {
            currentIndex = -1;
            fadeTimer = 0;
        }
    }
}
