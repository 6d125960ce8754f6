/*
 * Builds a grid of 70 bonus nodes, one per sushi index. While the board is open, it syncs their
 * perfecto marks, levels and unlocked state from player data. Hovering an unlocked node highlights
 * it and places the info panel beside it. unlockedSushiLevel holds the highest index unlocked so
 * far, so each refresh unlocks only the nodes that are new since the last one.
 */
using Godot;

public partial class SushiBonusManager : Node, LevelUpListener
{
	[Export]
	private GridContainer nodeParent;
	[Export]
	private PackedScene sushiBonusNodeScene;
	[Export]
	private SushiGridManager sushiGridManager;
	[Export]
	private SushiBonusPanel sushiBonusPanel;
	[Export]
	private Node2D bonusFxContainer;
	public bool isOpen, showLevels;
	private SushiBonusNode[] bonusNodeArray = new SushiBonusNode[70];
	public int unlockedSushiLevel = -1;
	public override void _Ready()
	{
		for(int i = 0; i < 70; i++)
		{
			var sushiBonusNode = sushiBonusNodeScene.Instantiate<SushiBonusNode>();
			sushiBonusNode.Setup(i, sushiGridManager.sushiTex);
			nodeParent.AddChild(sushiBonusNode);
			bonusNodeArray[i] = sushiBonusNode;
			// This per-iteration copy lets each handler capture its own index instead of the
			// shared loop variable.
			int index = i;
			sushiBonusNode.MouseEntered += () => { Connect(index); };
			sushiBonusNode.MouseExited += () => { Disconnect(index); };
		}
		UpdatePerfecto();
		UpdateSushiLevel();
		PlayerDataManager.AddListener(this);
		OnLevelUp(PlayerDataManager.GetAllUpgradeLevels());
	}

	public override void _ExitTree()
	{
		PlayerDataManager.RemoveListener(this);
	}

	public void OnOpen()
	{
		UpdatePerfecto();
		UpdateSushiLevel();
	}

	public void Connect(int index)
	{
		// Nodes above the highest unlocked index ignore hover.
		if(index > unlockedSushiLevel)
		{
			return;
		}
		bonusNodeArray[index].Connect();
		// The panel is centred under the node and clamped on screen; for example, a 200-wide panel
		// over a node at x 900 gives 900+24-100=824, which is clamped to 952-200=752.
		sushiBonusPanel.Connect(index, new Vector2(
			Utils.clamp(bonusNodeArray[index].GlobalPosition.X + 24f - sushiBonusPanel.Size.X/2f, 8f, 952f-sushiBonusPanel.Size.X),
			Utils.clamp(bonusNodeArray[index].GlobalPosition.Y + 60f, 8f, 560f-sushiBonusPanel.Size.Y)
			));
	}

	public void Disconnect(int index)
	{
		sushiBonusPanel.Disconnect(index);
		bonusNodeArray[index].Disconnect();
	}

	public void UpdatePerfecto()
	{
		// This does nothing while the board is closed; OnOpen runs it again when the board opens.
		if(!isOpen)
		{
			return;
		}
		for(int i = 0; i < 70; i++)
		{
			if(PlayerDataManager.IsPerfecto(i))
			{
				bonusNodeArray[i].MarkPerfecto();
			}
		}
	}

	public void UpdateSushiLevel()
	{
		if(!isOpen)
		{
			return;
		}
		for(int i = 0; i < 70; i++)
		{
			bonusNodeArray[i].SetSushiLevel(PlayerDataManager.GetSushiLevel(i));
		}
		int best = PlayerDataManager.GetBestSushi();
		// For example, with 4 unlocked and best 7, this unlocks 5, 6 and 7 and then stores 7; the
		// break stops at index 69.
		for(int i = unlockedSushiLevel + 1; i <= best; i++)
		{
			if(i>=bonusNodeArray.Length)
			{
				break;
			}
			bonusNodeArray[i].SetUnlocked();
		}
		unlockedSushiLevel = best;
	}
	
	public void OnLevelUp(long[] upgradeLevels)
	{
		// Once the SushiKnowledgeSystem upgrade is owned, level display is turned on for every
		// node.
		if(!showLevels && PlayerDataManager.GetUpgradeLevel(UpgradeIndex.SushiKnowledgeSystem) > 0)
		{
			for(int i = 0; i < 70; i++)
			{
				bonusNodeArray[i].ShowLevels();
			}
		}
	}
}
