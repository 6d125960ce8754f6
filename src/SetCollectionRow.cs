/*
 * Displays one gacha set as a row: a title numbered from one, one icon per item in the set, and a
 * completion marker. The set's items occupy a contiguous range of the shared icon list, starting
 * at itemSetOffsetList[setNum]. _Ready must run before Refresh, because Refresh writes into the
 * icons that _Ready creates.
 */
using Godot;

public partial class SetCollectionRow: BaseButton
{
    [Export] public int setNum;
    [Export] public Label setDisplay;
    [Export] private TextureRect setCompleteDisplay;
    [Export] public BaseButton button;
    [Export] private Control iconParent;
    private TextureRect[] iconList;

    public override void _Ready()
    {
        // Init Text.
        setDisplay.Text = Utils.TranslationReplace("GACHA_SET_TITLE", setNum + 1);

        iconList = new TextureRect[GachaItemManager.setItemOdds[setNum].Length];
        for (int i = 0; i < GachaItemManager.setItemOdds[setNum].Length; i++)
        {
            var icon = new TextureRect();
            var indexOffset = GachaItemManager.instance.itemSetOffsetList[setNum] + i;
            icon.Texture = GachaItemManager.instance.iconList[indexOffset];
            iconParent.AddChild(icon);
            iconList[i] = icon;
        }
    }

    public void Refresh()
    {
        for (int i = 0; i < GachaItemManager.setItemOdds[setNum].Length; i++)
        {
            var indexOffset = GachaItemManager.instance.itemSetOffsetList[setNum] + i;
            // Found items show their real icon; items not yet found show the mystery icon.
            iconList[i].Texture = GachaOwnedIems.allFoundItems[indexOffset]
                ? GachaItemManager.instance.iconList[indexOffset]
                : GachaItemManager.instance.mysteryIcon;
        }
        setCompleteDisplay.SelfModulate = GachaOwnedIems.allCompleteSets[setNum]
            ? Utils.DEFAULT_COLOR
            : new Color(0.6f, 0.5f,0.5f, 0.5f);
    }

    public override void _Notification(int what)
    {
        // Rebuilds the title when the language changes, because the text is set once in code.
        if (what == NotificationTranslationChanged)
        {
            setDisplay.Text = Utils.TranslationReplace("GACHA_SET_TITLE", setNum + 1);
        }
    }
}
