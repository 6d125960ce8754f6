/*
 * Handles drag and drop of gacha items between bag and podium slots through a single static
 * instance. Each DraggableItemContainer registers itself and gets a slot index. Slots report the
 * pointer through MarkHovered and UnmarkHovered. _Process polls the left mouse button. On press it
 * picks up the hovered item and shows a sprite that follows the cursor. On release it swaps the
 * contents of the source and target slots if the target accepts the item.
 */
using Godot;
using System.Collections.Generic;

public partial class DraggableItemManager : Node
{
	private int currentCountBags = 0;
	private int currentCountPodiums = 0; 
	/// <summary>
	/// Shared index space: bag slots fill from 0 and podium slots fill from
	/// GACHA_ITEM_PEDESTAL_OFFSET, so one array holds both kinds.
	/// </summary>
	public DraggableItemContainer[] draggableItemList = new DraggableItemContainer[PlayerDataArraySizes.GACHA_ITEM_LIST_LENGTH];
	public List<DraggableItemContainer> bagList = new List<DraggableItemContainer>();
	public List<DraggableItemContainer> podiumList = new List<DraggableItemContainer>();
	public static DraggableItemManager instance;
	[Export] private Sprite2D movingDisplay;
	/// <summary>
	/// A value of -1 means no slot is under the pointer.
	/// </summary>
	private int hoverIndex = -1;
	private bool mouseDownCurrent = false;
	private static Vector2 MOVING_DISPLAY_OFFSET = new Vector2(0, 0);
	/// <summary>
	/// Starting at DURATION leaves the grow animation idle until AttemptSelect resets it to 0.
	/// </summary>
	private float movingItemAnimTime = DURATION;
	private static float DURATION = 0.16f;

	// Moving Status
	private const int MOVING_NONE = 0;
	private const int MOVING_ITEM = 1;

	private int movingStatus = MOVING_NONE;
	private int sourceIndex = 0;

	public override void _Ready()
	{
		instance = this;
		movingDisplay.Hide();
	}

	public void Init()
	{
		instance = this;
		movingDisplay.Hide();
	}

	public override void _Process(double delta)
	{
		var mousePosition = GetViewport().GetMousePosition();

		movingDisplay.Position = GetViewport().GetMousePosition() + MOVING_DISPLAY_OFFSET; 
		// Over 0.16 seconds scaleT rises from 0 to 1, and the sprite scale eases from 1 toward
		// 1.2.
		if (movingItemAnimTime < DURATION)
		{
			movingItemAnimTime += (float) delta;

			var scaleT = movingItemAnimTime / DURATION;
			var scale = Utils.easeOutQuad(1,1.2f,scaleT);

			movingDisplay.Scale = new Vector2(scale,scale);
		}

		var mouseDownNew = Input.IsMouseButtonPressed(MouseButton.Left);

		// Only changes in button state act, so holding the button does not pick up again each
		// frame.
		if (mouseDownNew != mouseDownCurrent)
		{
			mouseDownCurrent = mouseDownNew;

			if (movingStatus == MOVING_NONE && mouseDownCurrent)
			{
				AttemptSelect();
				// AttemptSelect can refuse when nothing is hovered or the slot is empty, so the
				// status is checked again here.
				if (movingStatus != MOVING_NONE)
				{

					var iconTextureIndex = draggableItemList[sourceIndex].itemIconIndex;
					var EffectTextureIndex = GachaItemManager.iconToEffectMap[iconTextureIndex];
					var itemdata = ItemDatabase.itemList[(int)EffectTextureIndex];

					// Podiums show their dragging state only while a non-passive item is carried.
					if (!itemdata.isPassive)
					{
						for (int i = 0; i < podiumList.Count; i++)
						{
							podiumList[i].SetDraggingState(true);
						}
					}
					
				}
				
			}

			// Podium highlights are cleared on every release, whether or not the drop was
			// accepted.
			if (movingStatus != MOVING_NONE && !mouseDownCurrent)
			{
				AttemptPlace();

				for (int i = 0; i < podiumList.Count; i++)
				{
					podiumList[i].SetDraggingState(false);
				}
			}
		}
	}

	public void AttemptSelect()
	{
		// Skips the pick when nothing is hovered or the hovered slot holds no item (negative icon
		// index).
		if (hoverIndex < 0 || draggableItemList[hoverIndex].itemIconIndex < 0) return;

		draggableItemList[hoverIndex].displayIcon.Modulate = Utils.IN_USE_COLOR;

		movingStatus = MOVING_ITEM;
		movingDisplay.Show();
		movingDisplay.Texture = draggableItemList[hoverIndex].displayIcon.Texture;
		movingDisplay.Scale = new Vector2(1,1);
		movingItemAnimTime = 0;
		sourceIndex = hoverIndex;
	}

	public void AttemptPlace()
	{
		// Releasing over no slot, or over the slot the drag started from, only cancels the drag.
		if (hoverIndex >= 0 && hoverIndex != sourceIndex)
		{
			var sourceItemIconIndex = draggableItemList[sourceIndex].itemIconIndex;
			
			if (draggableItemList[hoverIndex].CanDropItem(sourceItemIconIndex,draggableItemList[sourceIndex]))
			{
				var targetItemIconIndex = draggableItemList[hoverIndex].itemIconIndex;
				// The two slots trade contents, so dropping onto an occupied slot moves its item
				// back to the source slot.
				draggableItemList[sourceIndex].UpdateContents(targetItemIconIndex, false);
				draggableItemList[hoverIndex].UpdateContents(sourceItemIconIndex, true);

				var sfx = draggableItemList[hoverIndex].isBagSlot ? Sfx.GACHA_PLACE_INVENTORY : Sfx.GACHA_PLACE_PEDESTAL;
				AudioManager.PlayAudio(sfx);
			}
		}



		// The drag state is reset on every path, so a rejected drop does not leave the sprite
		// stuck to the cursor.
		movingStatus = MOVING_NONE;
		movingDisplay.Hide();

		draggableItemList[sourceIndex].displayIcon.Modulate = Utils.DEFAULT_COLOR;
	}

	public static void MarkHovered(int itemIndex)
	{
		instance.hoverIndex = itemIndex;
	}

	public static void UnmarkHovered(int itemIndex)
	{
		// Clears the hover only if it still points at this slot, so a late exit from the previous
		// slot does not erase a hover the next slot has already set.
		if (instance.hoverIndex == itemIndex)
		{
			instance.hoverIndex = -1;
		}
	}

	public static int Register(DraggableItemContainer container,bool isBagSlot)
	{
		return instance.RegisterInternal(container,isBagSlot);
	}


	private int RegisterInternal(DraggableItemContainer container, bool isBagSlot)
	{
		// For example, the third bag slot gets index 2, and the first podium gets
		// GACHA_ITEM_PEDESTAL_OFFSET plus 0.
		var index = isBagSlot ? currentCountBags : currentCountPodiums + PlayerDataArraySizes.GACHA_ITEM_PEDESTAL_OFFSET;

		if (isBagSlot)
		{
			currentCountBags++;
		}
		else
		{
			currentCountPodiums++;
		}

		this.draggableItemList[index] = container;

		List<DraggableItemContainer> containerList = isBagSlot ? bagList : podiumList;
		containerList.Add(container);

		return index;

	}

	public static void SaveAllGachaItems()
	{
		PlayerDataManager.SaveGachaItems(instance.draggableItemList);
	}


}
