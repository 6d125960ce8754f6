/*
 * Runs the sushi-merging board: a 17×6 grid of nodes, each of which may hold a board square type
 * and a sushi tier. _Ready builds the nodes and either loads them from PlayerDataManager or seeds
 * ten starting squares. After that, player drags (select on press, place on release) and calls
 * from other managers change the grid. Each change is followed, where it matters, by recomputing
 * the ribbon gain, refreshing the full-board flag and saving the whole grid. The upgrade listener
 * adds new squares along a spiral winding order, and the update listener fires timed per-square
 * payouts.
 */
using Godot;
using System;
using System.Collections.Generic;

public partial class SushiGridManager : Node, LevelUpListener, LoopListener
{
	[Export]
	private GridContainer nodeParent;
	[Export]
	private PackedScene sushiGridNodeScene;
	[Export]
	public Texture2D[] gridTex;
	[Export]
	internal Texture2D[] sushiTex;
	/// <summary>
	/// Equals TOTAL_X × TOTAL_Y; nodes are stored row-major, so a cell's index is x + y × TOTAL_X.
	/// </summary>
	public const int TOTAL = 102;
	private const int TOTAL_X = 17;
	private const int TOTAL_Y = 6;
	private SushiGridNode[] nodeArray = new SushiGridNode[TOTAL];
	/// <summary>
	/// Grid indices in spiral order outward from cell (5,2); built once in _Ready and used to place
	/// new squares and seed the board.
	/// </summary>
	private int[] windingOrder;
	/// <summary>
	/// Positions within windingOrder, not grid indices. Entries 1–5 map to cells (6,2)…(10,2) and
	/// entries 12…8 to (6,3)…(10,3), so the fresh board is a 5×2 block.
	/// </summary>
	private int[] startingIndices = { 1, 2, 3, 4, 5, 12, 11, 10, 9, 8 };
	/// <summary>
	/// Highest tier seen on this board, or -1 when none. It is raised by loading and creation and
	/// is never lowered here.
	/// </summary>
	private int bestSushiOnTheBoard = -1;
	/// <summary>
	/// Ribbon values for tiers 0–7. Higher tiers use 2.21^tier in CheckBoardForSushiGain.
	/// </summary>
	private static int[] customSushiValues = { 1, 3, 7, 15, 31, 63, 130, 270};

	[Export]
	private Sprite2D movingDisplay;
	[Export]
	private Sprite2D movingDisplaySushi;
	[Export]
	private SpriteNumberControlNode movingDisplaySushiFont;

	[Export]
	private RibbonGainManager ribbonGainManager;
	[Export]
	private SushiBonusManager sushiBonusManager;
	[Export]
	private FuelManager fuelManager;
	[Export]
	private Node2D boardFxContainer;
	[Export]
	private PackedScene perfectoScene;
	[Export]
	private PackedScene nopeScene;

	[Export]
	private SpriteNumberControlNode sushiCountDisplay;
	[Export]
	private SpriteNumberPoolNode numberPoolNodeKnowledge;
	[Export]
	private SpriteNumberPoolNode numberPoolNodeSecret;
	[Export]
	private PackedScene bigSushiScene;


	private const int MOVING_NONE = 0;
	private const int MOVING_SUSHI = 1;
	private const int MOVING_BOARD = 2;
	private int movingStatus;
	/// <summary>
	/// Holds a sushi tier while MOVING_SUSHI and a board type while MOVING_BOARD; sourceIndex is
	/// the grid index the drag started from.
	/// </summary>
	private int movingItemType;
	private int sourceIndex;
	/// <summary>
	/// Last seen left-button state, so _Process reacts only to press and release edges.
	/// </summary>
	public bool mouseDownCurrent;
	private bool isBoardFull;
	private static Vector2 MOVING_DISPLAY_OFFSET = new Vector2(0, 0);

	/// <summary>
	/// Number of OnUpdate calls between DoActions payouts.
	/// </summary>
	private const int FRAMES_FOR_ACTION = 1800;
	private const float COMBO_DURATION = 3f;
	/// <summary>
	/// Merges that reach a new highest tier within COMBO_DURATION seconds of each other raise
	/// sfxComboLevel, which is passed to the combine sound. When the timer expires, the level and
	/// tier reset.
	/// </summary>
	private int sfxComboLevel;
	private int sfxComboTier = -1;
	private float sfxComboTimer = COMBO_DURATION;

	[Export]
	private MoveMittens moveMittens;
	[Export]
	private DisplayTierButton displayTierButton;

	/// <summary>
	/// Upgrade levels already turned into squares, parallel to boardUpgIndexArray. The array
	/// position doubles as the board type, so 1 is double money, 2 knowledge, 3 keeper and 4
	/// secret.
	/// </summary>
	private int[] currentUpgLevels = new int[5];
	private static UpgradeIndex[] boardUpgIndexArray =
	{
		UpgradeIndex.SushiNormalSlotUp,
		UpgradeIndex.SushiDoubleMoneySlotUp,
		UpgradeIndex.SushiKnowledgeSlotUp,
		UpgradeIndex.SushiKeeperSlotUp,
		UpgradeIndex.SushiSecretSlotUp
	};
	private int frames;
	public override void _Ready()
	{
		windingOrder = createWindingOrder();

		movingDisplay.Hide();
		for (int r = 0; r < 6; r++)
		{
			for (int c = 0; c < TOTAL_X; c++)
			{
				SushiGridNode node = sushiGridNodeScene.Instantiate<SushiGridNode>();
				node.SetBoard(-1, null);
				nodeParent.AddChild(node);
				nodeArray[c + r * TOTAL_X] = node;
			}
		}

		// On load, each node's board and sushi come from the save, and bestSushiOnTheBoard is
		// rebuilt from the tiers found.
		if (PlayerDataManager.IsSushiSaved())
		{
			bestSushiOnTheBoard = -1;
			for (int i = 0; i < TOTAL; i++)
			{
				int boardType = PlayerDataManager.GetSushiBoard(i);
				nodeArray[i].SetBoard(boardType, boardType >= 0 ? gridTex[boardType] : null);
				int sushiType = PlayerDataManager.GetSushi(i);
				nodeArray[i].SetSushi(sushiType, sushiType >= 0 ? GetSushiTex(sushiType) : null, -1, 0, displayTierButton.ShowTier);
				if (sushiType > bestSushiOnTheBoard)
				{
					bestSushiOnTheBoard = sushiType;
				}
			}

			for (int i = 0; i < currentUpgLevels.Length; i++)
			{
				currentUpgLevels[i] = (int)PlayerDataManager.GetUpgradeLevel(boardUpgIndexArray[i]);
					
			}
		}
		else
		{
			// A new game places normal squares (type 0) on the starting block and saves at once.
			foreach (int p in startingIndices)
            {
				nodeArray[windingOrder[p]].SetBoard(0, gridTex[0]);
			}
			SaveSushiGrid();
		}

		UpdateCoordinatorNode.instance.AddListener(this);
		PlayerDataManager.AddListener(this);
		// Called with the saved levels as the baseline, it adds squares for any upgrade levels
		// bought beyond them; on a new game the baseline is all zeros.
		OnLevelUp(PlayerDataManager.GetAllUpgradeLevels());
		UpdateSpaceAvailable();
		CheckBoardForSushiGain();
		sushiCountDisplay.UpdateValue(PlayerDataManager.GetBestSushi() + 1 + "", -1);
	}

	public override void _ExitTree()
	{
		PlayerDataManager.RemoveListener(this);
		UpdateCoordinatorNode.instance.RemoveListener(this);
	}
	public override void _Process(double delta)
	{
		Vector2 mouse = GetViewport().GetMousePosition();
		movingDisplay.Position = GetViewport().GetMousePosition() + MOVING_DISPLAY_OFFSET;

		Rect2 globalRect = new Rect2(nodeParent.GlobalPosition, nodeParent.Size);

		// Input is handled only when world 3 is current. A press inside the grid rectangle starts
		// a drag, and a release while dragging ends it wherever the mouse is.
		if (WorldController.CURRENT_WORLD == 3 && Input.IsMouseButtonPressed(MouseButton.Left) != mouseDownCurrent)
		{
			mouseDownCurrent = Input.IsMouseButtonPressed(MouseButton.Left);

			if (movingStatus == MOVING_NONE && mouseDownCurrent && globalRect.HasPoint(mouse))
			{
				AttemptSelect();
			}

			if (movingStatus != MOVING_NONE && !mouseDownCurrent)
			{
				AttemptPlace();
			}
		}
		// The combo window counts down every frame, even outside world 3.
		if (sfxComboTimer > 0)
		{
			sfxComboTimer -= (float)delta;
			if (sfxComboTimer < 0)
			{
				sfxComboLevel = 0;
				this.sfxComboTier = -1;
			}
		}
	}
	/// <summary>
	/// With moveMittens.boardMoveActive, this picks up a square together with its sushi; otherwise
	/// it picks up only the sushi. Cells without a square (or without a sushi) are ignored.
	/// </summary>
	private void AttemptSelect()
	{
		int nodeSelected = GetNodeIndexFromMouseOrMinus1();
		if (nodeSelected < 0)
		{
			return;
		}

		if (moveMittens.boardMoveActive)
		{
			if (nodeArray[nodeSelected].boardType >= 0)
            {
				sourceIndex = nodeSelected;
				movingStatus = MOVING_BOARD;
				movingItemType = nodeArray[nodeSelected].boardType;

				movingDisplay.Show();

				movingDisplay.Texture = gridTex[movingItemType];
				movingDisplaySushi.Texture = nodeArray[nodeSelected].sushiType >= 0 ? GetSushiTex(nodeArray[nodeSelected].sushiType) : null;

				if (nodeArray[nodeSelected].sushiType >= 0 && displayTierButton.ShowTier)
				{
					movingDisplaySushiFont.Show();
					movingDisplaySushiFont.UpdateValue((nodeArray[nodeSelected].sushiType + 1) + "", nodeArray[nodeSelected].GetFontIndex());
				}
				else
				{
					movingDisplaySushiFont.Hide();
				}

				nodeArray[nodeSelected].BoardMarkMoving();
				nodeArray[nodeSelected].SushiMarkMoving();
			}
		}
		else
		{
			if (nodeArray[nodeSelected].sushiType >= 0)
			{
				sourceIndex = nodeSelected;
				movingStatus = MOVING_SUSHI;
				movingItemType = nodeArray[nodeSelected].sushiType;

				movingDisplay.Show();

				movingDisplay.Texture = null;
				movingDisplaySushi.Texture = GetSushiTex(movingItemType);
				movingDisplaySushiFont.Hide();

				nodeArray[nodeSelected].SushiMarkMoving();
			}
		}
	}

	/// <summary>
	/// A drop outside the grid or back on the source cell changes nothing, but the drag is still
	/// cleared at the end.
	/// </summary>
	private void AttemptPlace()
    {
		if (movingStatus == MOVING_NONE)
        {
			return;
		}
		int nodeSelected = GetNodeIndexFromMouseOrMinus1();

		if (nodeSelected >= 0 && nodeSelected != sourceIndex)
		{
			if (movingStatus == MOVING_SUSHI)
			{
				// Equal tiers merge into tier+1 on the target and empty the source. Tier 69 is
				// excluded, so two tier-69 sushi fall through to the swap branch instead.
				if (nodeArray[nodeSelected].sushiType == movingItemType && movingItemType < 69)
				{
					//remove the sushi
					nodeArray[sourceIndex].SetSushi(-1, null, -1, 0, displayTierButton.ShowTier);
					//do sushi +
					bool newReward = CreateSushiOnNode(nodeArray[nodeSelected], movingItemType + 1, 0.0f);
					int soundLevel = 0;
					// Example: merging two tier-4 sushi makes tier 5. If 5 exceeds sfxComboTier,
					// the sound uses the current combo level and the level then increments.
					if (movingItemType + 1 > sfxComboTier)
                    {
						sfxComboTier = movingItemType + 1;
						soundLevel = sfxComboLevel;
						sfxComboLevel++;
                    }
					sfxComboTimer = COMBO_DURATION;
					if (!newReward)
					{
						AudioManager.PlayAudioWithInfo(Sfx.SUSHI_COMBINE, soundLevel, 1f, 1f);
					}
					// Passes one tier below the merged pair, so the cascade to the right expects
					// the next lower tier.
					TryCombo(nodeSelected, movingItemType - 1);
					CheckBoardForSushiGain();
					UpdateSpaceAvailable();
					SaveSushiGrid();
				}
				else if (nodeArray[nodeSelected].boardType >= 0)
				{
					//do swap
					int nodeSushi = nodeArray[nodeSelected].sushiType;
					// Swapping onto an empty square moves the sushi and leaves the source empty.
					nodeArray[sourceIndex].SetSushi(nodeSushi, nodeSushi >= 0 ? GetSushiTex(nodeSushi) : null, 0, 0, displayTierButton.ShowTier);
					nodeArray[nodeSelected].SetSushi(movingItemType, GetSushiTex(movingItemType), 0, 0, displayTierButton.ShowTier);
					// Only double-money squares (type 1) change the ribbon total when a sushi
					// moves, so other swaps skip the recompute.
					if (nodeArray[sourceIndex].boardType == 1 || nodeArray[nodeSelected].boardType == 1)
					{
						CheckBoardForSushiGain();
					}
					SaveSushiGrid();
				}
			}
			else if (movingStatus == MOVING_BOARD)
			{
				// Squares and sushi are exchanged between the two cells, including onto a cell
				// with no square, which leaves the source without one.
				int nodeSushi = nodeArray[nodeSelected].sushiType;
				int nodeBoard = nodeArray[nodeSelected].boardType;
				int sourceSushi = nodeArray[sourceIndex].sushiType;
				nodeArray[sourceIndex].SetBoard(nodeBoard, nodeBoard >= 0 ? gridTex[nodeBoard] : null);
				nodeArray[sourceIndex].SetSushi(nodeSushi, nodeSushi >= 0 ? GetSushiTex(nodeSushi) : null, -1, 0, displayTierButton.ShowTier);
				nodeArray[nodeSelected].SetBoard(movingItemType, gridTex[movingItemType]);
				nodeArray[nodeSelected].SetSushi(sourceSushi, sourceSushi >= 0 ? GetSushiTex(sourceSushi) : null, -1, 0, displayTierButton.ShowTier);
				SaveSushiGrid();
			}
		}
		movingStatus = MOVING_NONE;
		movingDisplay.Hide();
		nodeArray[sourceIndex].ClearMarks();
	}


	/// <summary>
	/// Walks right from nodeIndex while the SushiSushiCombo level allows, upgrading each neighbour
	/// that holds exactly sushiReq. Example: after a merge to tier 6, a tier-4 neighbour becomes 5,
	/// then a tier-3 next to it becomes 4, each with a slightly later animation delay.
	/// </summary>
	private void TryCombo(int nodeIndex, int sushiReq)
    {
		int count = (int)PlayerDataManager.GetUpgradeLevel(UpgradeIndex.SushiSushiCombo);
		float offset = 0;
		while (count > 0 && sushiReq >= 0)
        {
			// The rightmost column has no right neighbour, so the cascade stops there.
			if (nodeIndex % TOTAL_X >= TOTAL_X - 1)
            {
				return;
            }

			var newIndex = nodeIndex + 1;
			var sushiAtNode = nodeArray[newIndex].sushiType;
			if (sushiAtNode != sushiReq)
            {
				return;
            }
			offset += 0.036f;
			CreateSushiOnNode(nodeArray[newIndex], sushiReq + 1, offset);

			count--;
			sushiReq--;
			nodeIndex = newIndex;
			AudioManager.PlayAudioWithInfo(Sfx.SUSHI_COMBINE, 0, 1f, 1f);
        }		
    }

	private int GetNodeIndexFromMouseOrMinus1()
	{
		// Cells are 47 pixels square. A mouse offset of (100,50) gives (2.12,1.06), which is x=2,
		// y=1, index 19.
		Vector2 mouseDif = (GetViewport().GetMousePosition() - nodeParent.GlobalPosition) / 47;
		int x = Mathf.FloorToInt(mouseDif.X);
		int y = Mathf.FloorToInt(mouseDif.Y);

		if (x >= TOTAL_X || x < 0)
        {
			return -1;
        }

		if (y >= TOTAL_Y || y < 0)
		{
			return -1;
		}

		return x + y * TOTAL_X;
	}

	/// <summary>
	/// Puts a square of the given type on the first cell without one, in winding order. If none is
	/// free, it only prints a message.
	/// </summary>
	public void AddSquare(int type)
	{
		for (int i = 0; i < windingOrder.Length; i++)
		{
			if (nodeArray[windingOrder[i]].boardType == -1)
            {
				nodeArray[windingOrder[i]].SetBoard(type, gridTex[type]);
				UpdateSpaceAvailable();
				SaveSushiGrid();
				return;
            }
		}
		GD.Print("No Space?");
	}

	/// <summary>
	/// Cooks a sushi onto the first empty square in row-major order, not winding order. It returns
	/// false when every square is occupied.
	/// </summary>
	public bool AttemptAddSushi(int sushiType)
    {
		for (int i = 0; i < TOTAL; i++)
        {
			var node = nodeArray[i];
			if (node.boardType >= 0 && node.sushiType < 0)
            {
				AudioManager.PlayAudio(Sfx.SUSHI_COOK, 1f, 1f);
				CreateSushiOnNode(node, sushiType, 0.0f);
				CheckBoardForSushiGain();
				UpdateSpaceAvailable();
				SaveSushiGrid();
				return true;
			}
        }
		GD.Print("No Sushi Space");
		return false;
    }

	/// <summary>
	/// The board counts as full when no cell has a square without a sushi; the fuel button is
	/// refreshed from this.
	/// </summary>
	private void UpdateSpaceAvailable()
	{
		isBoardFull = true;
		for (int i = 0; i < windingOrder.Length; i++)
		{
			SushiGridNode node = nodeArray[windingOrder[i]];
			if (node.boardType >= 0 && node.sushiType < 0)
			{
				isBoardFull = false;
				break;
			}
		}
		fuelManager.UpdateFuelButton();
	}

	internal bool IsFull()
    {
		return isBoardFull;
	}

	/// <summary>
	/// Tiers beyond the texture array reuse the last texture.
	/// </summary>
	internal Texture2D GetSushiTex(int sushiType)
	{
		if (sushiType >= sushiTex.Length)
        {
			return sushiTex[sushiTex.Length - 1];
		}

		return sushiTex[sushiType];
	}

	/// <summary>
	/// Returns true only when the tier is a new all-time best, which plays the big-sushi animation
	/// in place of the combine sound.
	/// </summary>
	private bool CreateSushiOnNode(SushiGridNode node, int sushiType, float delay)
    {
		// Tiers of 70 or above are rejected with no change to the node.
		if (sushiType >= 70)
        {
			return false;
        }

		bool result = false;
		node.SetSushi(sushiType, GetSushiTex(sushiType), 1, delay, displayTierButton.ShowTier);
		if (sushiType > 1)
        {
			PlayerDataManager.UpdateTutCounter(TutorialCounter.TUTORIAL_SUSHI_INSTRUCTIONS, 1);
		}
		// A higher board best is passed to PlayerDataManager, which decides whether it is also a
		// new all-time best.
		if (sushiType > bestSushiOnTheBoard)
        {
			bestSushiOnTheBoard = sushiType;
			if (PlayerDataManager.MaybeUpdateBestSushi(sushiType))
            {
				sushiBonusManager.UpdateSushiLevel();
				sushiCountDisplay.UpdateValue(sushiType + 1 + "", -1);

				BigSushiAnim anim = bigSushiScene.Instantiate<BigSushiAnim>();
				boardFxContainer.AddChild(anim);
				anim.Position = node.GlobalPosition + new Vector2(20, 0);
				anim.Play();
				AudioManager.PlayAudio(Sfx.SUSHI_NEW, 1f, 1f);
				result = true;
			}
		}
		if (PlayerDataManager.GetUpgradeLevel(UpgradeIndex.SushiKnowledgeSystem) > 0)
		{
			long xpGain = (long)PlayerDataManager.GetAttribute(AttributeIndex.SUSHI_XP_GAIN);
			if (PlayerDataManager.AddSushiXp(sushiType, xpGain))
            {
				sushiBonusManager.UpdateSushiLevel();
			}
		}

		return result;
    }

	/// <summary>
	/// Reads levels from PlayerDataManager rather than the passed array. Each level gained adds one
	/// square of that upgrade's type. The stored level is raised even if AddSquare found no space.
	/// </summary>
	public void OnLevelUp(long[] upgradeLevels)
	{
		for (int i = 0; i < currentUpgLevels.Length; i++)
		{
			int upgradeLevel = (int)PlayerDataManager.GetUpgradeLevel(boardUpgIndexArray[i]);
			if (upgradeLevel > currentUpgLevels[i])
			{
				int diff = upgradeLevel - currentUpgLevels[i];
				for (int j = 0; j < diff; j++)
				{
					AddSquare(i);
				}
				currentUpgLevels[i] = upgradeLevel;
			}
		}
	}


	/// <summary>
	/// Walks a spiral from (5,2), alternating right, down, left and up with the run lengths in
	/// turns. Cells already visited are skipped, so the list keeps first-visit order. All positions
	/// reached stay within columns 0–16 and rows 0–5.
	/// </summary>
	public int[] createWindingOrder()
	{
		int[] turns = { 6, 1, 7, 1, 8, 1, 9, 2, 10, 3, 11, 3, 12, 3, 13, 4, 14, 5, 15, 5, 16, 5 };
		Vector2I[] directions = { Vector2I.Right, Vector2I.Down, Vector2I.Left, Vector2I.Up };

		var position = new Vector2I(5, 2);
		Dictionary<int, bool> set = new Dictionary<int, bool>();
		List<int> list = new List<int>();

		int initialIndex = position.X + TOTAL_X * position.Y;
		set[initialIndex] = true;
		list.Add(initialIndex);

		for (int i = 0; i < turns.Length; i++)
        {
			for (int j = 0; j < turns[i]; j++)
            {
				position += directions[i % directions.Length];

				int newIndex = position.X + TOTAL_X * position.Y;
				if (!set.ContainsKey(newIndex))
                { 
					set[newIndex] = true;
					list.Add(newIndex);
				}
			}
        }
			
		return list.ToArray();
	}

	/// <summary>
	/// Sums every sushi's value times its square multiplier, then adds bestSushiOnTheBoard squared.
	/// Example: a tier-3 sushi on a double-money square with a multiplier of 2 gives 15 × 2 = 30,
	/// and a best of 10 adds 100.
	/// </summary>
	private void CheckBoardForSushiGain()
	{
		double total = 0;
		for (int i = 0; i < TOTAL; i++)
		{
			int sushiType = nodeArray[i].sushiType;
			if (sushiType >= 0)
			{
				int boardMult = nodeArray[i].boardType == 1 ? (int)PlayerDataManager.GetAttribute(AttributeIndex.DOUBLE_RIBBON_MULTI) : 1;
				// Above tier 7 the value is a float power floored; tier 8 gives roughly 569.
				double startValue = sushiType < customSushiValues.Length ? customSushiValues[sushiType] : (Mathf.Pow(2.21f, sushiType));
				total += Math.Floor(startValue) * boardMult;
			}
		}

		if (bestSushiOnTheBoard > 0)
		{
			total += bestSushiOnTheBoard * bestSushiOnTheBoard;
		}

		ribbonGainManager.UpdateBaseSushiGain(total);
	}

	/// <summary>
	/// Each sushi may rise one tier. Staggered delays animate the upgrades in sequence, and a save
	/// happens only if something changed.
	/// </summary>
	internal void DoSaltShaker()
	{
		bool newReward = false;
		float offset = 0;
		for (int i = 0; i < TOTAL; i++)
		{
			var sushiType = nodeArray[i].sushiType;
			if (sushiType >= 0)
			{
				float dif = bestSushiOnTheBoard - sushiType;
				// The chance depends on the gap below the board best. A gap of 0 gives 1/64, a gap
				// of 3 gives 1/8, and a gap of 6 or more gives certainty.
				float chance = 1 / Mathf.Pow(2, Mathf.Max(6 - dif, 0));

				if (GD.Randf() < chance)
				{
					newReward = true;
					offset += 0.016f;
					CreateSushiOnNode(nodeArray[i], sushiType + 1, offset);
				}
			}
		}
		if (newReward)
        {
			CheckBoardForSushiGain();
			SaveSushiGrid();
		}
	}

	/// <summary>
	/// Rolls a perfecto for each tier not yet marked. A success marks the tier, so later cells of
	/// that tier are skipped in the same pass. Every roll shows a notification 0.1 s after the
	/// previous one.
	/// </summary>
	internal void DoPepperShake()
    {
		bool reroll = false;
		float notifOffset = 0;
		for (int i = 0; i < TOTAL; i++)
        {
			var sushiType = nodeArray[i].sushiType;
			if (sushiType >= 0 && !PlayerDataManager.IsPerfecto(sushiType))
            {
				// Example: tier 0 gives 0.2 × PERFECTO_CHANCE_MUL, and each tier above divides
				// that by a further 1.17.
				float chance = 1 / (5 * Mathf.Pow(1.17f, sushiType));
				chance *= (float)PlayerDataManager.GetAttribute(AttributeIndex.PERFECTO_CHANCE_MUL);

				if (GD.Randf() < chance)
                {
					reroll = true;
					PlayerDataManager.MarkPerfecto(sushiType);
					NotifPerfecto perfecto = perfectoScene.Instantiate<NotifPerfecto>();
					boardFxContainer.AddChild(perfecto);
					perfecto.timer = -notifOffset;
					notifOffset += 0.1f;
					perfecto.Position = nodeArray[i].GlobalPosition + new Vector2(24, 10);
				}
                else
                {
					NotifNope nope = nopeScene.Instantiate<NotifNope>();
					boardFxContainer.AddChild(nope);
					nope.timer = -notifOffset;
					notifOffset += 0.1f;
					nope.Position = nodeArray[i].GlobalPosition + new Vector2(24, 10);
				}
			}
        }
		if (reroll)
        {
			sushiBonusManager.UpdatePerfecto();
		}
	}

	internal void UpdateShowTier(bool showTier)
    {
		for (int i = 0; i < TOTAL; i++)
        {
			nodeArray[i].ToggleShowTier(showTier);
        }
    }

	/// <summary>
	/// Counts calls independently of the frame argument, which is only forwarded to the number
	/// pools.
	/// </summary>
	public void OnUpdate(long frame, float[] input)
	{
		frames++;
		if (frames >= FRAMES_FOR_ACTION)
        {
			frames = 0;
			DoActions(frame);
        } 
	}

	/// <summary>
	/// Knowledge squares add a fixed XP amount to their tier. Secret squares add currency scaled by
	/// tier. Other squares give nothing here.
	/// </summary>
	private void DoActions(long frameForPools)
    {
		for (int i = 0; i < TOTAL; i++)
        {
			var sushiType = nodeArray[i].sushiType;
			if (sushiType >= 0)
            {				
				if (nodeArray[i].boardType == 2)
                {
					long knowledgeGain = (long)SushiConst.KNOWLEDGE_BOARD_GAIN_PER_MIN;
					if (PlayerDataManager.AddSushiXp(sushiType, knowledgeGain))
                    {
						sushiBonusManager.UpdateSushiLevel();
					}

					Vector2 knowledgePos = nodeArray[i].GlobalPosition + new Vector2(40, 0);
					numberPoolNodeKnowledge.CreateInstance(knowledgePos, frameForPools, SpriteNumberManager.StringToIndexArray(CurrencyManager.GetBigIntForDisplay(knowledgeGain) + "i"));
				}
                else if (nodeArray[i].boardType == 4)
                {
					// Math.Round rounds halves to even: tier 4 with a multiplier of 0.5 gives 5 ×
					// 0.5 = 2.5, which becomes 2.
					long secretGain = (long)Math.Round((sushiType + 1) * PlayerDataManager.GetAttribute(AttributeIndex.SUSHI_SECRET_MUL));
					PlayerDataManager.AddSecretCurrency(3, secretGain);
					Vector2 secretPos = nodeArray[i].GlobalPosition + new Vector2(40, 0);
					numberPoolNodeSecret.CreateInstance(secretPos, frameForPools, SpriteNumberManager.StringToIndexArray("+" + CurrencyManager.GetBigIntForDisplay(secretGain) + "i"));
				}
            }
        }
	}

	public void OnDraw(long frame, float part)
	{

	}

	/// <summary>
	/// Keeper squares keep their sushi three tiers lower. Every other cell loses its sushi, while
	/// all squares stay in place.
	/// </summary>
	internal void ResetBoard()
    {
		for (int i = 0; i < windingOrder.Length; i++)
		{
			SushiGridNode node = nodeArray[windingOrder[i]];
			if (node.boardType == 3)
            {
				// Tier 5 becomes 2; the result goes through Utils.clampI with bounds 0 and 69.
				int sushiType = Utils.clampI(node.sushiType - 3, 0, 69);
				node.SetSushi(sushiType, GetSushiTex(sushiType), 0, 0, displayTierButton.ShowTier);
			}
			else
			{
				node.SetSushi(-1, null, -1, 0, displayTierButton.ShowTier);
			}
		}
		CheckBoardForSushiGain();
		UpdateSpaceAvailable();
		SaveSushiGrid();
	}

	/// <summary>
	/// Saves the entire node array; every grid-changing path calls this after updating the nodes.
	/// </summary>
	private void SaveSushiGrid()
	{
		PlayerDataManager.SaveSushiGrid(nodeArray);
	}
}
