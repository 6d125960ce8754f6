/*
 * Shows a tooltip for one gacha item through a single static instance. UpdateDisplay fills the
 * title, the rarity subtitle, colors, background and description. Each frame, the panel is shown
 * only while a container is connected, it has content, and the right mouse button is up.
 */
using Godot;

public partial class ItemInfoDisplay : Control
{
	public static ItemInfoDisplay instance;

	[Export]
	public Control titleControl;
	[Export]
	public MaxLengthLabel titleDisplay;
	[Export]
	public Label subtitleDisplay;
	[Export]
	public Label descDisplay;
	[Export]
	public TextureRect bgDisplay;

	[Export]
	public Texture2D[] textureArray;

	[Export]
	public Label activeNoteLabel;

	/// <summary>
	/// -1 means no container is connected, which keeps the panel hidden.
	/// </summary>
	public int connectedContainerIndex = -1;
	public bool hasContent;


	public override void _Ready()
	{
		instance = this;
	}
	public override void _Process(double delta)
	{
		Visible = connectedContainerIndex >= 0 && hasContent && !Input.IsMouseButtonPressed(MouseButton.Right);
	}

	internal void UpdateDisplay(int itemIconIndex, int podiumPowerMulti, bool isBagSlot)
	{
		// Update value displayed
		hasContent = true;

		int rarityIndex = GachaItemManager.itemRarities[itemIconIndex];
		GachaItemEffect effect = ItemDatabase.itemList[(int)GachaItemManager.iconToEffectMap[itemIconIndex]];

		// A non-passive item in a bag slot counts as inactive, which greys its description and
		// picks the bag note key.
		bool inactive = !effect.isPassive && isBagSlot;

		string subtitle = TranslationServer.Translate("GACHA_Rarity" + rarityIndex);
		if (effect.isPassive) {
			subtitle += " - " + (string)TranslationServer.Translate("GACHA_PASSIVE");
		}

		// Apply colors
		titleControl.Modulate = Utils.GACHA_COLOR_RARITY[rarityIndex];
		descDisplay.SelfModulate = inactive ? Utils.INACTIVE_GREY_COLOR : Utils.DEFAULT_COLOR;

		activeNoteLabel.Visible = !effect.isPassive;
		if (!effect.isPassive) {
			activeNoteLabel.Text = inactive ? "ACTIVE_NOTE_IN_BAG" : "ACTIVE_NOTE_ON_PEDESTAL";
		}

		titleDisplay.Text = "Gacha_Name" + itemIconIndex;
		titleDisplay.ForceCheck();
		subtitleDisplay.Text = subtitle;
		descDisplay.Text = effect.GetDescription(podiumPowerMulti);

		bgDisplay.Texture = textureArray[rarityIndex];
	}
}
