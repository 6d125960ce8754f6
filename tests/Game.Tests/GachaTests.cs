/*
 * Exercises the gacha room on a tree built by hand in BuildRoom. The tests cover paying for and
 * pulling capsules, accepting or trashing them, the token clock, dragging items between bag and
 * pedestals, switching sets with the arrows, the bin goose's collection view and the gumball
 * goose. They also check the attribute math fed by items, pedestals, set bonuses and gumballs.
 * BuildRoom wires each manager to its nodes and to the other managers, and returns a Room holding
 * the parts the tests click or read. Tests that start from saved items call Add(new
 * GameInitializer()) and SaveItems before StartGame, buy upgrades, and only then build the room;
 * Pull, DragItem and Mouse turn player input into frames processed on the tree.
 */
using System;
using System.Linq;
using BigInteger = System.Numerics.BigInteger;
using Godot;
using Xunit;

namespace Game.Tests;

public class GachaTests : GameTest
{
    /// <summary>
    /// A draggable slot whose icon is both its displayIcon and its child, with bag marking it as a
    /// bag slot rather than a pedestal. Bag slots come from the storage manager's slot scene, which
    /// builds them with a null parent.
    /// </summary>
    private static DraggableItemContainer Slot(Node parent, bool bag)
    {
        var icon = new Sprite2D();
        var slot = N<DraggableItemContainer>(parent, "displayIcon", icon, "isBagSlot", bag);
        slot.AddChild(icon);
        return slot;
    }

    /// <summary>The gacha room as its scene holds it, with the shared nodes it calls.</summary>
    private sealed class Room
    {
        /// <summary>
        /// Root of the room; BuildRoom puts every part under it and adds it to the tree last.
        /// </summary>
        public Node2D Node = new();
        public GachaItemManager Items;
        public DraggableItemManager Drag;
        public DraggableItemContainer[] Pedestals;
        public Control OddsContainer;
        public OddsItemGroup[] Odds;
        public DrawerMovement Drawer;
        public Control Collection;
        public TextureButton GooseBin;
        public SetCollectionRow[] Rows;
        public Label BonusLabel;
        public GumballNode[] GumballNodes;
        public Control GumballContainer;
        public BaseButton GumballBuy;
        public Label GumballText;
        public GumballGoose Goose;
        public BaseButton Left, Right;
        public Sprite2D MachineBase;
        public Texture2D[] MachineBaseTex;
        public RollController Roll;
        public BaseButton RollButton, Accept, Trash;
        public Node2D Gains;

        /// <summary>
        /// Bag slots are read from the drag manager's bagList rather than kept here, since the
        /// storage manager makes them from its slot scene.
        /// </summary>
        public DraggableItemContainer Bag(int i) => Drag.bagList[i];
    }

    private Room BuildRoom()
    {
        var r = new Room();
        Node n = r.Node;
        N<AudioManager>(n);
        N<SpriteNumberManager>(n, "fontTexArray", Textures(48));
        N<SharedGameResources>(n, "currencyIconList", Textures(6), "secretCurrencyIconList", Textures(6));
        // The 81 icons match the eight set sizes, 8+14+9+12+11+10+11+6 = 81. Set 0 therefore holds
        // items 0 to 7, set 1 items 8 to 21 and set 7 items 75 to 80, the ranges the tests check.
        r.Items = N<GachaItemManager>(n, "mysteryIcon", Textures(1)[0], "iconList", Textures(81),
            "itemSetSizeList", new[] { 8, 14, 9, 12, 11, 10, 11, 6 });
        var info = N<ItemInfoDisplay>(n, "textureArray", Textures(6));
        Set(info, "titleControl", N<Control>(info));
        Set(info, "titleDisplay", N<MaxLengthLabel>(info));
        Set(info, "subtitleDisplay", N<Label>(info));
        Set(info, "descDisplay", N<Label>(info));
        Set(info, "bgDisplay", N<TextureRect>(info));
        Set(info, "activeNoteLabel", N<Label>(info));

        // The token manager's icon, count, bar and saved popup are its own children.
        var tokens = N<TokenManager>(n);
        Set(tokens, "tokenIcon", N<Sprite2D>(tokens));
        Set(tokens, "tokenCountDisplay", N<SpriteNumberControlNode>(tokens));
        Set(tokens, "progressBar", N<Sprite2D>(tokens));
        Set(tokens, "savedPopup", N<FloatUpAndFadeControl>(tokens));

        r.Drag = N<DraggableItemManager>(n);
        Set(r.Drag, "movingDisplay", N<Sprite2D>(r.Drag));
        var rack = N<PedestalRack>(n, "pedestalTextures", Textures(5));
        // Five pedestal slots sit in one rack, each with a display sprite; the storage manager
        // gets the rack and the drag manager.
        r.Pedestals = Many(5, () => Slot(rack, false));
        Set(rack, "pedestalObjectList", r.Pedestals);
        Set(rack, "pedestalDisplayList", Many(5, () => N<Sprite2D>(rack)));
        var storage = N<StorageExpansionManager>(n, "inventorySlotScene", PackedScene.FromFactory(() => Slot(null, true)),
            "inventoryContainer", N<Control>(n), "pedestalRackList", new[] { rack }, "draggableItemManager", r.Drag);

        // Twelve odds groups plus two extras, each with a label and an icon child; the tests read
        // percent text from label and revealed icons from icon.
        r.OddsContainer = N<Control>(n);
        r.Odds = Many(12, () => N<OddsItemGroup>(r.OddsContainer));
        var extras = Many(2, () => N<OddsItemGroup>(r.OddsContainer));
        foreach (var group in r.Odds.Concat(extras))
        {
            group.label = N<Label>(group);
            group.icon = N<TextureRect>(group);
        }
        var odds = N<OddsManager>(n, "gridContainer", N<GridContainer>(r.OddsContainer), "itemGroupArray", r.Odds,
            "extraItems", extras, "extraItemShowElements", new[] { N<Control>(r.OddsContainer) },
            "oddsBg", N<TextureRect>(r.OddsContainer), "oddsBackgroundTexArray", Textures(8));

        // The drawer slides over 0.4 seconds from x 300. The goose test expects it at 0 after the
        // knob closes it, and back at 300 after the bin goose opens it.
        r.Drawer = new DrawerMovement { DURATION = 0.4, Position = new Vector2(300, 0) };
        r.Drawer.knob = N<TextureButton>(r.Drawer);
        r.Drawer.drawerTutorialPointer = N<Node2D>(r.Drawer);
        n.AddChild(r.Drawer);

        r.Collection = N<Control>(n);
        r.Collection.Visible = false;
        // Eight collection rows, one per set, with children made in the order setDisplay,
        // setCompleteDisplay, button, iconParent. The collection test relies on that order when it
        // reads GetChild(3) as the icon parent.
        r.Rows = Enumerable.Range(0, 8).Select(i =>
        {
            var row = N<SetCollectionRow>(r.Collection, "setNum", i);
            Set(row, "setDisplay", N<Label>(row));
            Set(row, "setCompleteDisplay", N<TextureRect>(row));
            Set(row, "button", N<TextureButton>(row));
            Set(row, "iconParent", N<Control>(row));
            return row;
        }).ToArray();
        var gooseBin = N<Node2D>(n);
        r.GooseBin = N<TextureButton>(gooseBin);
        r.BonusLabel = N<Label>(n);
        var collection = N<SetCollectionManager>(n, "trashGooseContainer", gooseBin, "trashGooseButton", r.GooseBin,
            "setCollectionContainer", r.Collection, "setCollectionRows", r.Rows, "setBonusDescLabel", r.BonusLabel,
            "oddsContainer", r.OddsContainer, "drawer", r.Drawer);
        // The collection manager and the drawer point at each other, so the link is set here once
        // both exist.
        r.Drawer.setCollectionManager = collection;

        r.GumballContainer = N<Control>(n);
        r.GumballContainer.Visible = false;
        // Eight gumball nodes, each with a button, an icon and a count.
        r.GumballNodes = Many(8, () =>
        {
            var g = N<GumballNode>(r.GumballContainer);
            g.button = N<TextureButton>(g);
            g.icon = N<Sprite2D>(g);
            g.countDisplay = N<SpriteNumberControlNode>(g);
            return g;
        });
        var descParent = N<Control>(r.GumballContainer);
        r.GumballBuy = N<TextureButton>(r.GumballContainer);
        // The gumball manager shares the collection manager, the odds container and the drawer
        // with the collection view; both goose tests expect the odds to hide when their view
        // opens.
        N<GumballManager>(n, "gumballContainer", r.GumballContainer, "gumballNodeList", r.GumballNodes,
            "descriptionBox", N<TextureRect>(descParent), "descriptionLabel", r.GumballText = N<Label>(descParent),
            "purchaseButton", r.GumballBuy, "emptyGumballTex", Textures(1)[0], "gumballTexArray", Textures(8),
            "descriptionTexArray", Textures(8), "gumballStartPos", N<Node2D>(r.GumballContainer),
            "gumballMidpointPos", N<Node2D>(r.GumballContainer), "setCollectionManager", collection,
            "oddsContainer", r.OddsContainer, "drawer", r.Drawer, "purchaseButtonUi", N<Control>(r.GumballContainer));
        r.Goose = new GumballGoose();
        r.Goose.gumballGooseButton = N<TextureButton>(r.Goose);
        n.AddChild(r.Goose);

        // Eight textures per machine part, one per set; machineBaseTex is kept so the arrow test
        // can check that set 1 uses entry 1.
        var sets = new SetManager
        {
            machineBaseTexList = r.MachineBaseTex = Textures(8), machineGlassTexList = Textures(8), machineCoverTexList = Textures(8),
            machineSpinnerTexList = Textures(8), capsuleTexList = Textures(8), oddsManager = odds,
        };
        Node machine = sets;
        sets.machineBase = r.MachineBase = N<Sprite2D>(machine);
        sets.machineGlass = N<Sprite2D>(machine);
        sets.machineCover = N<Sprite2D>(machine);
        sets.machineSpinner = N<Sprite2D>(machine);
        sets.capsuleContainer = N<Node2D>(machine);
        N<DecorCapsule>(sets.capsuleContainer);
        sets.combineSphereTop = N<Sprite2D>(machine);
        sets.combineSphereBot = N<Sprite2D>(machine);
        sets.leftButton = r.Left = N<TextureButton>(machine);
        sets.rightButton = r.Right = N<TextureButton>(machine);
        n.AddChild(sets);

        var fx = N<GachaAwardFxManager>(n);
        Set(fx, "rootElement", N<Node2D>(fx));
        r.Gains = N<Node2D>(n);
        // InsertCoin and Award last one second each and RESET has no length. Pull steps 1.1
        // seconds to get past the roll, and accepting is given 1.4 seconds.
        var anim = N<AnimationPlayer>(n);
        var library = new AnimationLibrary();
        library.AddAnimation("InsertCoin", new Animation { Length = 1f });
        library.AddAnimation("Award", new Animation { Length = 1f });
        library.AddAnimation("RESET", new Animation { Length = 0f });
        anim.AddAnimationLibrary("", library);
        r.Roll = new RollController
        {
            rollButton = r.RollButton = N<TextureButton>(n), inventoryFull = N<Control>(n), animPlayer = anim,
            awardIcon = N<DecorAwardAnim>(n), awardIconAnim = N<AnimatedSprite2D>(n),
            awardNoAnimToggle = N<Node2D>(n), awardAnimToggle = N<Node2D>(n),
            acceptButton = r.Accept = N<TextureButton>(n), trashButton = r.Trash = N<TextureButton>(n),
            drawer = r.Drawer, transferIcon = N<Sprite2D>(n), skipButton = N<TextureButton>(n),
            oddsManager = odds, setCollectionManager = collection, gachaAwardFxManager = fx,
        };
        Set(r.Roll, "spinner", N<Sprite2D>(n));
        Set(r.Roll, "spinnerShine", N<Sprite2D>(n));
        Set(r.Roll, "spinnerPointer", N<Node2D>(n));
        Set(r.Roll, "drawerTutorialPointer", r.Drawer.drawerTutorialPointer);
        // Each award plays a BigGachaAnim built by GainAnim inside r.Gains.
        Set(r.Roll, "gachaGainScene", PackedScene.FromFactory(GainAnim));
        Set(r.Roll, "gachaGainContainer", r.Gains);
        Set(r.Roll, "draggableItemManager", r.Drag);
        n.AddChild(r.Roll);

        // The init coordinator is added last, after everything it is handed exists; then the whole
        // room enters the tree in one Add.
        N<GachaInitCoordinator>(n, "draggableItemManager", r.Drag, "storageExpansionManager", storage,
            "oddsManager", odds, "pedestalRacks", new[] { rack });
        Add(r.Node);
        return r;
    }

    private static Node GainAnim()
    {
        // The gain animation, with five regular and five secret textures and one particle emitter.
        var anim = N<BigGachaAnim>(null, "regularTexArray", Textures(5), "secretTexArray", Textures(5));
        Set(anim, "particleEmitters", new[] { N<GpuParticles2D>(anim) });
        Set(anim, "textPivot", N<Node2D>(anim));
        Set(anim, "plusDisplay", N<TextureRect>(anim));
        Set(anim, "textValue", N<SpriteNumberControlNode>(anim));
        Set(anim, "currencyDisplay", N<TextureRect>(anim));
        return anim;
    }

    /// <summary>Presses roll and steps until the capsule shows its item; returns the item.</summary>
    private int Pull(Room r)
    {
        // Clicks roll, then steps 1.1 seconds in 0.05-second frames. The item is found by looking
        // up the transfer icon's texture in iconList, which gives -1 if it matches none.
        Assert.True(StandIn.Click(r.RollButton));
        Tree.ProcessFor(1.1, 0.05);
        return Array.IndexOf(r.Items.iconList, r.Roll.transferIcon.Texture);
    }

    private void SaveItems(params int[] slotsAndItems)
    {
        // Takes pairs of slot and item: SaveItems(0, 15, 1, 19) puts item 15 in slot 0 and item 19
        // in slot 1 of the main save. An odd count fails on the last pair's missing item.
        PlayerData data = SaveLoad.LoadMainPlayerData();
        for (int i = 0; i < slotsAndItems.Length; i += 2) data.gachaItems[slotsAndItems[i]] = slotsAndItems[i + 1];
        SaveLoad.WritePlayerData(true, data);
    }

    private static double Attr(AttributeIndex index) => PlayerDataManager.GetAttribute(index);

    private static void Mouse(bool pressed) =>
        Input.ParseInputEvent(new InputEventMouseButton { ButtonIndex = MouseButton.Left, Pressed = pressed });

    /// <summary>Drags with the mouse from one slot to another, as a player does.</summary>
    private void DragItem(DraggableItemContainer from, DraggableItemContainer to)
    {
        // Hovers the source, presses, and lets one frame pass so the drag can start; then hovers
        // the target, releases, and lets another frame drop the item.
        StandIn.Hover(from);
        Mouse(true);
        Tree.Process(0.05);
        StandIn.Hover(to);
        Mouse(false);
        Tree.Process(0.05);
    }

    [Fact]
    public void APulledCapsuleIsPaidWithATokenAndAcceptedIntoTheBag()
    {
        // A new game has 3 tokens, the count the clock test sees before any accrual. One set-0
        // pull leaves 2 and yields an item from 0 to 7, and a new item offers accept but not
        // trash.
        StartGame();
        Room r = BuildRoom();

        int item = Pull(r);

        Assert.Equal(new BigInteger(2), PlayerDataManager.GetTokenCount());
        Assert.InRange(item, 0, 7);
        Assert.True(r.Accept.Visible);
        Assert.False(r.Trash.Visible);
        // Accepting and waiting 1.4 seconds ends the roll and puts the item in bag slot 0 and in
        // the save. It also counts one owned item and reveals the icon in odds group item, since
        // set 0's groups line up with its items.
        Assert.True(StandIn.Click(r.Accept));
        Tree.ProcessFor(1.4, 0.05);

        Assert.False(RollController.ROLL_IN_PROGRESS);
        Assert.Equal(item, r.Bag(0).itemIconIndex);
        Assert.Equal(item, PlayerDataManager.InitializeGachaItem(0));
        Assert.Equal(1, GachaOwnedIems.TotalCount);
        Assert.Same(r.Items.iconList[item], r.Odds[item].icon.Texture);
    }

    [Fact]
    public void ATrashedCapsulePaysStuffingOrNowAndThenCottonCandy()
    {
        // Slots 0 to 7 hold items 0 to 7, all of set 0. The 57 added tokens plus the starting 3
        // pay for exactly the 60 pulls, leaving 0. GD.Seed(11) fixes the draws so the secret count
        // lands in its range.
        Add(new GameInitializer());
        SaveItems(0, 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6, 6, 7, 7);
        StartGame();
        PlayerDataManager.AddTokens(57);
        PlayerDataManager.LevelUp((int)UpgradeIndex.GachaSecretShop);
        Room r = BuildRoom();
        GD.Seed(11);
        int secrets = 0;

        // Every pull offers only trash. Trashing pays either 100 of secret currency 4 and no
        // stuffing, or 10 × (1 + rarity) of currency 4; an item of rarity 2 gives 30.
        for (int i = 0; i < 60; i++)
        {
            int item = Pull(r);
            Assert.True(r.Trash.Visible);
            Assert.False(r.Accept.Visible);
            BigInteger stuffing = PlayerDataManager.GetCurrency(4), cotton = PlayerDataManager.GetSecretCurrency(4);
            Assert.True(StandIn.Click(r.Trash));
            if (PlayerDataManager.GetSecretCurrency(4) > cotton)
            {
                secrets++;
                Assert.Equal(cotton + 100, PlayerDataManager.GetSecretCurrency(4));
                Assert.Equal(stuffing, PlayerDataManager.GetCurrency(4));
            }
            else
            {
                Assert.Equal(stuffing + 10 * (1 + GachaItemManager.itemRarities[item]), PlayerDataManager.GetCurrency(4));
            }
        }

        // Secret payouts come 1 to 20 times in 60, the bag is left untouched and the gain
        // animation was shown.
        Assert.InRange(secrets, 1, 20);
        Assert.Equal(BigInteger.Zero, PlayerDataManager.GetTokenCount());
        Assert.Equal(7, r.Bag(7).itemIconIndex);
        Assert.IsType<BigGachaAnim>(r.Gains.GetChild(0));
        Assert.False(RollController.ROLL_IN_PROGRESS);
    }

    [Fact]
    public void TokensAccrueOnceTheRoomIsUnlocked()
    {
        // While room 4 is locked, 61 seconds leave the count at 3. The clock starts at the unlock:
        // there is nothing after 59 seconds, and one token by 60.5.
        StartGame();
        BuildRoom();

        Tree.ProcessFor(61, 0.5);
        Assert.Equal(new BigInteger(3), PlayerDataManager.GetTokenCount());
        PlayerDataManager.UnlockWorld(4);
        Tree.ProcessFor(59, 0.5);
        Assert.Equal(new BigInteger(3), PlayerDataManager.GetTokenCount());
        Tree.ProcessFor(1.5, 0.5);
        Assert.Equal(new BigInteger(4), PlayerDataManager.GetTokenCount());
    }

    [Fact]
    public void AnItemDraggedOntoAPedestalGivesItsEffectAndIsReadBackFromTheSave()
    {
        // Item 0 sits in bag slot 0, and one pedestal upgrade makes pedestal 0 show. Dragging the
        // item there empties the bag slot and raises DARTS_PERCENT_GOLD from 1.0 to 1.5; a second
        // drag from the now empty slot changes nothing.
        Add(new GameInitializer());
        SaveItems(0, 0);
        StartGame();
        PlayerDataManager.LevelUp((int)UpgradeIndex.GachaPedestalsUp);
        Room r = BuildRoom();
        Assert.Equal(1.0, Attr(AttributeIndex.DARTS_PERCENT_GOLD));
        Assert.True(r.Pedestals[0].Visible);

        DragItem(r.Bag(0), r.Pedestals[0]);

        Assert.Equal(-1, r.Bag(0).itemIconIndex);
        Assert.Equal(0, r.Pedestals[0].itemIconIndex);
        Assert.Equal(1.5, Attr(AttributeIndex.DARTS_PERCENT_GOLD), 9);
        DragItem(r.Bag(0), r.Pedestals[0]);
        Assert.Equal(0, r.Pedestals[0].itemIconIndex);
        // Saving, freeing the room, clearing statics and loading again rebuilds the same placement
        // and the same 1.5.
        PlayerDataManager.SaveGame(false);
        r.Node.Free();
        ClearStatics();
        Add(new GameInitializer());
        PlayerDataManager.SetDataForGame(false);
        r = BuildRoom();

        Assert.Equal(-1, r.Bag(0).itemIconIndex);
        Assert.Equal(0, r.Pedestals[0].itemIconIndex);
        Assert.Equal(1.5, Attr(AttributeIndex.DARTS_PERCENT_GOLD), 9);
    }

    [Fact]
    public void TheArrowsChooseAnUnlockedSetWithItsOddsAndPrice()
    {
        StartGame();
        Room r = BuildRoom();
        // Only set 0 is open at first, so the right arrow is hidden and odds group 0 reads 40%.
        Assert.False(r.Right.Visible);
        Assert.Equal("40%", r.Odds[0].label.Text);

        // Buying GachaSet2 and clicking right moves to set 1: its machine textures, 25% for group
        // 0, and group 11 shown, since set 1 has 14 items. No set follows it, so the right arrow
        // hides again.
        PlayerDataManager.LevelUp((int)UpgradeIndex.GachaSet2);
        Assert.True(StandIn.Click(r.Right));

        Assert.Equal(1, SetManager.CURRENT_SET);
        Assert.False(r.Right.Visible);
        Assert.True(r.Left.Visible);
        Assert.Same(r.MachineBaseTex[1], r.MachineBase.Texture);
        Assert.Equal("25%", r.Odds[0].label.Text);
        Assert.True(r.Odds[11].Visible);
        // A set-1 pull costs 2 tokens, taking 3 to 1. The left arrow does nothing while the roll
        // is open, and after accepting, a roll with 1 token is refused.
        Assert.InRange(Pull(r), 8, 21);
        Assert.Equal(BigInteger.One, PlayerDataManager.GetTokenCount());
        Assert.True(StandIn.Click(r.Left));
        Assert.Equal(1, SetManager.CURRENT_SET);
        Assert.True(StandIn.Click(r.Accept));
        Tree.ProcessFor(1.4, 0.05);
        Assert.True(StandIn.Click(r.RollButton));
        Assert.False(RollController.ROLL_IN_PROGRESS);
        Assert.Equal(BigInteger.One, PlayerDataManager.GetTokenCount());
        // Back in set 0 the odds read 40% again and group 8 hides, because set 0 has only 8 items.
        Assert.True(StandIn.Click(r.Left));
        Assert.Equal(0, SetManager.CURRENT_SET);
        Assert.Equal("40%", r.Odds[0].label.Text);
        Assert.False(r.Odds[8].Visible);
    }

    [Fact]
    public void TheBinGooseShowsTheCollectionsAndTheBonusOfACompleteSet()
    {
        // Items 0 to 8 fill set 0 and give set 1 just its first item. Without the TrashGoose
        // upgrade, the click on the bin button does not go through.
        Add(new GameInitializer());
        SaveItems(0, 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6, 6, 7, 7, 8, 8);
        StartGame();
        PlayerDataManager.LevelUp((int)UpgradeIndex.GachaSet2);
        PlayerDataManager.LevelUp((int)UpgradeIndex.GachaInventoryUp);
        Room r = BuildRoom();
        Assert.False(StandIn.Click(r.GooseBin));

        PlayerDataManager.LevelUp((int)UpgradeIndex.GachaTrashGoose);
        // Hiring the goose opens the collection in place of the odds. Row 1 shows item 8, then the
        // mystery icon for an item not owned. Set 0's button shows its bonus text and set 1's the
        // locked text; row 2 stays hidden because set 3 is not open.
        Assert.True(StandIn.Click(r.GooseBin));
        Assert.True(r.Collection.Visible);
        Assert.False(r.OddsContainer.Visible);
        TextureRect[] icons = r.Rows[1].GetChild(3).GetChildren().Cast<TextureRect>().ToArray();
        Assert.Same(r.Items.iconList[8], icons[0].Texture);
        Assert.Same(r.Items.mysteryIcon, icons[1].Texture);
        Assert.True(StandIn.Click(r.Rows[0].button));
        Assert.Equal("GACHA_SET_BONUS_Desc0", r.BonusLabel.Text);
        Assert.True(StandIn.Click(r.Rows[1].button));
        Assert.Equal("GACHA_SET_BONUS_LOCKED", r.BonusLabel.Text);
        Assert.False(r.Rows[2].Visible);

        // The knob shuts the drawer to x 0 and hides the collection; the bin goose slides it back
        // to 300 over the next half second.
        Assert.True(StandIn.Click(r.Drawer.knob));
        Tree.ProcessFor(0.5, 0.05);
        Assert.False(r.Collection.Visible);
        Assert.Equal(0f, r.Drawer.Position.X);
        Assert.True(StandIn.Click(r.GooseBin));
        Tree.ProcessFor(0.5, 0.05);
        Assert.Equal(300f, r.Drawer.Position.X);
    }

    [Fact]
    public void TheGumballGooseSellsAGumballForFiveTokens()
    {
        // There are 8 tokens in all, and the gumball goose stays hidden until its upgrade. Holding
        // the buy button for one frame takes 5 tokens at once, but the gumball is counted only
        // after 1.3 more seconds. With 3 tokens left, the button is disabled.
        StartGame();
        PlayerDataManager.AddTokens(5);
        Room r = BuildRoom();
        Assert.False(r.Goose.Visible);

        PlayerDataManager.LevelUp((int)UpgradeIndex.GachaGumballGoose);
        Assert.True(StandIn.Click(r.Goose.gumballGooseButton));
        Assert.True(r.GumballContainer.Visible);
        Assert.False(r.OddsContainer.Visible);
        r.GumballBuy.ButtonPressed = true;
        Tree.Process(0.05);
        r.GumballBuy.ButtonPressed = false;
        Assert.Equal(new BigInteger(3), PlayerDataManager.GetTokenCount());
        Assert.Equal(0, PlayerDataManager.GetGumballs(0));
        Tree.ProcessFor(1.3, 0.05);

        Assert.Equal(1, PlayerDataManager.GetGumballs(0));
        Assert.True(r.GumballBuy.Disabled);
        StandIn.Hover(r.GumballNodes[0].button);
        Assert.Equal("GUMBALL_Desc0", r.GumballText.Text);
    }

    [Fact]
    public void PedestalRanksScaleActiveItemsAndPassivesWorkOnlyFromTheBag()
    {
        Add(new GameInitializer());
        // Slot 64 holds item 5, and bag slots 0 and 1 hold items 15 and 19. Two pedestal upgrades
        // and the boost make pedestal 0 rank 3 and pedestal 1 rank 1. The expected gattling speed,
        // 1 + 3 × 0.4 + 0.2 = 2.4, uses that rank of 3.
        SaveItems(64, 5, 0, 15, 1, 19);
        StartGame();
        PlayerDataManager.LevelUp((int)UpgradeIndex.GachaPedestalsUp);
        PlayerDataManager.LevelUp((int)UpgradeIndex.GachaPedestalsUp);
        PlayerDataManager.LevelUp((int)UpgradeIndex.GachaBoostPedestals);
        PlayerDataManager.LevelUp((int)UpgradeIndex.SushiBonusTab);
        PlayerDataManager.MaybeUpdateBestSushi(21);
        Room r = BuildRoom();
        double autoThrow = Attr(AttributeIndex.DARTS_AUTOTHROW_SPEED);

        Assert.Equal(3, r.Pedestals[0].podiumPowerMulti);
        Assert.Equal(1, r.Pedestals[1].podiumPowerMulti);
        Assert.Equal(1 + 3 * 0.4 + 0.2, Attr(AttributeIndex.DARTS_GATTLING_GOOBER_SPEED), 9);
        // Item 15 will not go onto a pedestal and stays in the bag. Item 19 can, and it adds 0.3
        // to the auto-throw speed read before.
        DragItem(r.Bag(0), r.Pedestals[1]);
        Assert.Equal(15, r.Bag(0).itemIconIndex);
        Assert.Equal(-1, r.Pedestals[1].itemIconIndex);
        DragItem(r.Bag(1), r.Pedestals[1]);
        Assert.Equal(autoThrow + 0.3, Attr(AttributeIndex.DARTS_AUTOTHROW_SPEED), 9);
    }

    [Fact]
    public void APedestalItemRaisesTheBonusesOfThePassivesInTheBag()
    {
        Add(new GameInitializer());
        // Slot 64 holds item 79, and bag slots 0 to 2 hold items 10, 12 and 17. The gold
        // multiplier is expected as the product 1.275 × 1.55 × 1.165.
        SaveItems(64, 79, 0, 10, 1, 12, 2, 17);
        StartGame();
        PlayerDataManager.LevelUp((int)UpgradeIndex.GachaPedestalsUp);
        BuildRoom();

        Assert.Equal(1.275 * 1.55 * 1.165, Attr(AttributeIndex.DARTS_PERCENT_GOLD), 9);
    }

    [Fact]
    public void TrashValueFollowsSetRarityItemsAndUpgrades()
    {
        StartGame();
        // Before any upgrade, GetScore(0, 7) is 30, GetScore(7, 80) is 200000 and GetSecretVal(3)
        // is 1000. With ten owned items, the three stuffing upgrades, a janitor multiplier of 2
        // and the secret-shop money upgrade, the first and last become 67 and 1250.
        Assert.Equal(30, GachaCalc.GetScore(0, 7));
        Assert.Equal(200000, GachaCalc.GetScore(7, 80));
        Assert.Equal(1000, GachaCalc.GetSecretVal(3));

        GachaOwnedIems.TotalCount = 10;
        PlayerDataManager.LevelUp((int)UpgradeIndex.GachaStuffingGainForGacha);
        PlayerDataManager.LevelUp((int)UpgradeIndex.GachaStuffingBase1);
        PlayerDataManager.LevelUp((int)UpgradeIndex.SushiJanitorGachaGain);
        PlayerDataManager.SetJanitorMulti(2);
        PlayerDataManager.LevelUp((int)UpgradeIndex.GachaSecretShopMoney);

        Assert.Equal(67, GachaCalc.GetScore(0, 7));
        Assert.Equal(1250, GachaCalc.GetSecretVal(3));
    }

    [Fact]
    public void CompleteSetsGiveTheirBonusesOnceTheBinGooseIsHired()
    {
        StartGame();
        PlayerDataManager.AttemptPurchaseMagicUpgrade(0);
        // Sets 1, 6 and 7 are marked complete by hand. With magic upgrade 0 bought and attributes
        // recalculated, their bonuses still stay off.
        GachaOwnedIems.allCompleteSets[1] = GachaOwnedIems.allCompleteSets[6] = GachaOwnedIems.allCompleteSets[7] = true;
        PlayerDataManager.RecalculateAttributes();
        Assert.Equal(1.0, Attr(AttributeIndex.DARTS_FIRE_EFFECT));
        Assert.Equal(1.0, Attr(AttributeIndex.DARTS_PERCENT_GOLD));

        // Hiring the goose turns the bonuses on with no explicit recalculation: fire effect and
        // gold double, and gattling speed goes to 1.5. Set 0 is not complete, so its bonus stays
        // inactive.
        PlayerDataManager.LevelUp((int)UpgradeIndex.GachaTrashGoose);

        Assert.Equal(2.0, Attr(AttributeIndex.DARTS_FIRE_EFFECT));
        Assert.Equal(2.0, Attr(AttributeIndex.DARTS_PERCENT_GOLD));
        Assert.Equal(1.5, Attr(AttributeIndex.DARTS_GATTLING_GOOBER_SPEED));
        Assert.True(SetCollectionCalc.IsSetBonusActive(7));
        Assert.False(SetCollectionCalc.IsSetBonusActive(0));
    }

    [Fact]
    public void ACapsuleThatCompletesASetGivesItsBonusAtOnce()
    {
        Add(new GameInitializer());
        // Slots 0 to 12 hold items 9 to 21, every item of set 1 except item 8. After switching to
        // set 1 with seed 3, the loop trashes pulls and stops only when item 8 comes.
        SaveItems(Enumerable.Range(0, 13).SelectMany(slot => new[] { slot, 9 + slot }).ToArray());
        StartGame();
        PlayerDataManager.AddTokens(40);
        PlayerDataManager.AttemptPurchaseMagicUpgrade(0);
        foreach (UpgradeIndex upgrade in new[] { UpgradeIndex.GachaSet2, UpgradeIndex.GachaTrashGoose })
            PlayerDataManager.LevelUp((int)upgrade);
        for (int i = 0; i < 6; i++) PlayerDataManager.LevelUp((int)UpgradeIndex.GachaInventoryUp);
        Room r = BuildRoom();
        Assert.True(StandIn.Click(r.Right));
        GD.Seed(3);

        while (Pull(r) != 8) Assert.True(StandIn.Click(r.Trash));
        // Fire effect stays at 1.0 until the capsule is accepted into bag slot 13, then becomes
        // 2.0 at once.
        Assert.Equal(1.0, Attr(AttributeIndex.DARTS_FIRE_EFFECT));
        Assert.True(StandIn.Click(r.Accept));
        Tree.ProcessFor(1.4, 0.05);

        Assert.Equal(8, r.Bag(13).itemIconIndex);
        Assert.Equal(2.0, Attr(AttributeIndex.DARTS_FIRE_EFFECT));
    }

    [Fact]
    public void ItemEffectsApplyTheirPowerToEveryAttributeTheyName()
    {
        StartGame();
        // Powers are written straight into the effect map. Power 2 brings each of the five gain
        // attributes to 1.6, which is 0.3 per power, and power 1 adds 5 to the emerald start
        // count.
        GachaEquippedItems.foundItemEffectsToPowerMap[(int)ItemIndex.BOOSTS_CURRENCY_GAINED_FROM_ALL_ROOMS_BY_1p3X] = 2;
        GachaEquippedItems.foundItemEffectsToPowerMap[(int)ItemIndex.START_WITH_5_MORE_BALLS_IN_EMERALD_MINES] = 1;
        PlayerDataManager.RecalculateAttributes();

        foreach (AttributeIndex gain in new[] { AttributeIndex.DARTS_PERCENT_GOLD, AttributeIndex.SCRATCH_BASE_MUL,
                     AttributeIndex.GACHA_BASE_MUL, AttributeIndex.PACHI_BASE_MUL, AttributeIndex.SUSHI_BASE_MUL })
            Assert.Equal(1.6, Attr(gain), 9);
        Assert.Equal(AttributeDefaults.value[(int)AttributeIndex.PACHI_EMERALD_START_COUNT] + 5,
            Attr(AttributeIndex.PACHI_EMERALD_START_COUNT));
    }

    [Fact]
    public void GumballsAddAPercentEachScaledByTheGumballMultiplier()
    {
        StartGame();
        // Ten each of gumballs 0, 3 and 7 are added, and the gumball multiplier reads 1.1. Ten
        // gumballs at one percent each, scaled by it, give 1 + 10 × 0.01 × 1.1 = 1.11 on each of
        // the three multipliers.
        foreach (int gumball in new[] { 0, 3, 7 })
            for (int i = 0; i < 10; i++) PlayerDataManager.AddGumball(gumball);

        Assert.Equal(1.1, Attr(AttributeIndex.GACHA_GUMBALL_MULTI), 9);
        Assert.Equal(1.11, Attr(AttributeIndex.GACHA_BASE_MUL), 9);
        Assert.Equal(1.11, Attr(AttributeIndex.DARTS_SECRET_MUL), 9);
        Assert.Equal(1.11, Attr(AttributeIndex.GACHA_SECRET_MUL), 9);
    }
}
