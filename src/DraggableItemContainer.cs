using Godot;

public partial class DraggableItemContainer : TextureRect { //for ui display.
	[Export] public Sprite2D displayIcon;
	[Export] public int itemIconIndex = -1; //for holding -1 or up, mostly used for bag items
	[Export] public bool isBagSlot;
	[Export] public Sprite2D selectHint;

	public int podiumPowerMulti = 1;

	private int containerIndex = -1;

	private const float SELECT_HINT_DURATION = 0.5f;
	public bool isDragging = false;
	public float selectHintTimer = 0;

	public void Init() {
		// Registration must come before loading, since the saved item is looked up by the returned
		// index.
		containerIndex = DraggableItemManager.Register(this, isBagSlot);
		itemIconIndex = PlayerDataManager.InitializeGachaItem(containerIndex);
		UpdateContents(itemIconIndex, false);
	}
	
	//hovering on items
	public override void _Ready() {
		MouseEntered += OnMouseOver; //make sure the container node is a fully enclosed control node.
		MouseExited += OnMouseExit;
		
		if (selectHint != null) {
			selectHint.SelfModulate = new Color(1f, 1f, 1f, 0);
		}
	}

	//controls which containers will display the drop highlight
	public void SetDraggingState(bool isDragging) {
		this.isDragging = isDragging;
	}

	//animate item drop select hint
	public override void _Process(double delta) {
		if (selectHint != null) {
			bool condition = isDragging && itemIconIndex < 0; //only displayed when empty

			if ((selectHintTimer < SELECT_HINT_DURATION && condition)
					|| (selectHintTimer > 0 && !condition)) {
				// Fade speed is one full alpha step per SELECT_HINT_DURATION seconds, for example
				// 0.25s of fading gives alpha smoothstep(0.5). Direction follows isDragging, so a
				// filled slot during a drag can also count the timer down.
				selectHintTimer += (isDragging ? 1 : -1) * (float) delta;
				float displayTime = Utils.smoothstep(0, 1, selectHintTimer / SELECT_HINT_DURATION);
				selectHint.SelfModulate = new Color(1f, 1f, 1f, displayTime);
			}
		}
	}

	public void OnMouseOver() {
		DraggableItemManager.MarkHovered(this.containerIndex);

		var display = ItemInfoDisplay.instance;
		display.Position = GlobalPosition + new Vector2(-128f, 48f);
		if (display.Position.X < 8f) {
			display.Position = new Vector2(8f, display.Position.Y);
		}
		if (display.Position.X > 696f) {
			display.Position = new Vector2(696f, display.Position.Y);
		}
		if (display.Position.Y > 309f) {
			// Near the bottom of the screen the panel flips above the slot. It moves up by 141
			// plus 49, which cancels the +48 offset and clears the panel height.
			display.Position = new Vector2(display.Position.X, display.Position.Y - 141f - 49f);
		}
		display.connectedContainerIndex = this.containerIndex;
		if (itemIconIndex >= 0) {
			display.UpdateDisplay(itemIconIndex, podiumPowerMulti, isBagSlot);
		} else {
			display.hasContent = false;
		}
	}

	public void OnMouseExit() {
		DraggableItemManager.UnmarkHovered(this.containerIndex);

		if (ItemInfoDisplay.instance.connectedContainerIndex == this.containerIndex) {
			ItemInfoDisplay.instance.connectedContainerIndex = -1;
		}
	}

	public bool CanDropItem(int sourceItem, DraggableItemContainer sourceContainer) {
		if (this.isBagSlot) {
			// Passive items to the bag
			if (!sourceContainer.isBagSlot && this.itemIconIndex > 0
					&& ItemDatabase.itemList[(int) GachaItemManager.iconToEffectMap[this.itemIconIndex]].isPassive) {
				return false;
			}
			// Active items to the bag
			return true;
		} else {
			// Active items out of the bag
			var isPassive = ItemDatabase.itemList[(int) GachaItemManager.iconToEffectMap[sourceItem]].isPassive;
			return !isPassive;
		}
	}

	//for handling the other end of the item swap
	public override void _DropData(Vector2 atPosition, Variant data) {
		// The drag payload packs the dragged item index in X and the source container index in
		// DraggableItemManager's list in Y.
		var source = data.AsVector2I();
		var newItem = source.X;

		var originalOldItem = this.itemIconIndex;

		var sourceContainer = DraggableItemManager.instance.draggableItemList[source.Y];
		// The source takes this slot's old item first, so the swap also works when this slot is
		// empty (-1). Only the second call saves, after both slots hold their final items.
		sourceContainer.UpdateContents(originalOldItem, false);
		this.UpdateContents(newItem, true); //necessary for when item is dragged to neutral item (-1)
	}

	public void UpdateContents(int newItemIndex, bool equippedUpdateMaybeRequired) {
		this.itemIconIndex = newItemIndex;
		this.displayIcon.Texture = (newItemIndex >= 0) ? GachaItemManager.instance.iconList[newItemIndex] : null;

		if (equippedUpdateMaybeRequired) {
			GachaEquippedItems.UpdateItems(DraggableItemManager.instance);
			DraggableItemManager.SaveAllGachaItems();
		}

		//also update the hover info panel, must be done here to not be affected by drag&drop
		if (ItemInfoDisplay.instance != null && ItemInfoDisplay.instance.connectedContainerIndex == this.containerIndex) {
			if (newItemIndex >= 0) {
				ItemInfoDisplay.instance.UpdateDisplay(newItemIndex, podiumPowerMulti, isBagSlot);
			} else {
				ItemInfoDisplay.instance.hasContent = false;
			}
		}
	}
}
