/*
 * Shows one upgrade's title, description, level, maximum level and cost, through a static instance
 * that hides itself when ready. ConnectToUpgrade picks the upgrade. A positive locked status shows
 * locked text and hides the level and cost parts. Otherwise it sets the title and redraws through
 * OnLevelUp. OnLevelUp rereads the level from the player data manager and redraws only when that
 * level has changed.
 */
using Godot;
using System;

public partial class ZenithUpgradeInfo : Control
{
    public static ZenithUpgradeInfo instance;
    public int connectedUpgradeIndex = -1;
    [Export]
    public MaxLengthLabel title;
    [Export]
    public Label desc;
    [Export]
    public Control maxedElement, levelElement;
    [Export]
    public SpriteNumberControlNode levelValue;
    [Export]
    public Control divElement;
    [Export]
    public SpriteNumberControlNode maxLevelValue;
    [Export]
    public Control costElement;
    [Export]
    public SpriteNumberControlNode costValue;

    private long currentLevel = -1;
    private int lockedStatus = 0;

    public override void _Ready()
    {
        instance = this;
        Hide();
    }

    internal void ConnectToUpgrade(int upgradeIndex, int lockedStatus)
    {
        this.connectedUpgradeIndex = upgradeIndex;
        this.lockedStatus = lockedStatus;
        if (lockedStatus > 0)
        {
            title.Text = "ZENITH_LOCKED";
            desc.Text = "ZENITH_LOCK_Desc"+lockedStatus.ToString();
            costElement.Hide();
            levelElement.Hide();
            maxedElement.Hide();
            maxLevelValue.Hide();
            divElement.Hide();
            return;
        }
        this.title.Text = "NGPlus_Upg_Name"+upgradeIndex.ToString();
        this.title.ForceCheck();
        maxLevelValue.Show();
        divElement.Show();
        maxLevelValue.UpdateValue("5");

        // Resetting the cached level makes OnLevelUp see a change, so the panel redraws even when
        // the new upgrade has the same level as the previous one.
        currentLevel = -1;
        OnLevelUp();
    }

    private string GetDesc(int upgradeIndex)
    {
        string key = TranslationServer.Translate("NGPlus_Upg_" + upgradeIndex);
        var attribs = ZenithDatabase.zenithList[upgradeIndex];
        // Levels outside 1 to 5 are clamped, so level 0 previews the first level's value and
        // nothing past level 5 is shown.
        int level = Utils.clampI((int)currentLevel, 1, 5);
        // An upgrade with no attributes gets the value -1.
        double levelVal = attribs.Length>0?attribs[0].ComputeVal(level):-1;
        // MUL values are shown as a full multiplier, so a computed 0.25 becomes 1.25, or 125
        // for "$0%".
        if (attribs.Length > 0 && attribs[0].comboType == AttributeCombinationType.MUL)
            levelVal += 1;
        // "$0%" must be replaced before "$0". Otherwise "$0%" would turn into the unscaled value
        // followed by a percent sign.
        return key.Replace("$0%", NumberFormat.TwoDecimalsMax(100*levelVal)+"%").Replace("$0",
            NumberFormat.TwoDecimalsMax(levelVal));
    }

    public void OnLevelUp()
    {
        if (lockedStatus > 0)
            return;
        if (connectedUpgradeIndex < 0)
            return;
        long oldLevel = currentLevel;
        currentLevel = PlayerDataManager.GetZenithUpgradeLevel(connectedUpgradeIndex);
        if (currentLevel == oldLevel)
            return;
        desc.Text = GetDesc(connectedUpgradeIndex);
        desc.SelfModulate = currentLevel>=1? Utils.DESC_BRIGHT: Utils.DESC_DARK;
        levelValue.UpdateValue(""+currentLevel);
        costValue.UpdateValue(CurrencyManager.GetBigIntForDisplay(1)+"i", 47);
        // Five is also the maximum that ConnectToUpgrade displays. At that level the cost and
        // level parts hide and the maxed part shows.
        bool maxed = currentLevel >= 5;
        costElement.Visible = !maxed;
        levelElement.Visible = !maxed;
        maxedElement.Visible = !levelElement.Visible;
    }
}
