/*
 * Drives the shop, room switcher, secret shop, bodyguard, room exit, zenith screen and helper pet
 * through their nodes, then checks the player data and displays they change. Each fact starts the
 * game, builds only the nodes a feature reads, and fills their fields by name through Scene, Set
 * and With before handing them to Add. Input comes from StandIn clicks and hovers or from emitted
 * signals. Time passes through Tree.Process, Tree.ProcessFor and Ticks, so per-frame polling and
 * timers run as in play. Results are read back from PlayerDataManager, WorldController and the
 * text held by sprite number nodes.
 */
using System;
using System.Linq;
using BigInteger = System.Numerics.BigInteger;
using Godot;
using Xunit;

namespace Game.Tests;

public class ShopTests : GameTest
{
    /// <summary>
    /// The text a sprite number node currently displays, read from its currentString field, so
    /// assertions compare formatted strings such as "1.23M" or "1,000".
    /// </summary>
    private static string Shown(SpriteNumberControlNode number) => Get<string>(number, "currentString");

    private static SpriteNumberControlNode Num() => new SpriteNumberControlNode();

    /// <summary>
    /// A texture button with the given number of Sprite2D children; the room switcher puts its
    /// texture on the first child, as the shop button check reads it.
    /// </summary>
    private static TextureButton SpriteButton(int sprites) => With(new TextureButton(), Many(sprites, () => new Sprite2D()));

    /// <summary>The game scene's shared nodes: currency icons, number fonts and the sound player.</summary>
    private AudioManager Shared()
    {
        // Each icon list gets six textures, one per world node that Rooms builds, since the
        // switcher picks currencyIconList by world index.
        Add(Scene(new SharedGameResources(), "currencyIconList", Textures(6), "miniCurrencyIconList", Textures(6),
            "secretCurrencyIconList", Textures(6), "secretMiniCurrencyIconList", Textures(6)));
        Add(new SpriteNumberManager { fontTexArray = Textures(48) });
        // The audio manager is returned so a test can swap in its own music streams before the
        // world changes.
        return Add(new AudioManager());
    }

    /// <summary>The room switcher, its buttons and the shop, as the main scene holds them.</summary>
    private (WorldUI ui, UpgradeManager shop, Node2D[] worlds) Rooms()
    {
        // One button instance is shared: the shop uses it as its toggle and WorldUI retextures it
        // per room, so clicking it reaches the shop.
        var shopButton = SpriteButton(2);
        var ui = With(new WorldUI(), shopButton);
        // The shop starts hidden and holds five worldUpgrades containers, one per room button;
        // only the current room's container is shown.
        var shop = Scene(new UpgradeManager { Visible = false }, "toggle", shopButton, "close", new TextureButton(), "bodyguardPointer", new Node2D(),
            "upgradeFocusScim", new Control(), "upgradeFocusPointer", new Node2D(), "bgTexArray", Textures(5), "bgDisplay", new TextureRect(),
            "worldUpgrades", Many(5, () => new Control()));
        Add(Scene(ui, "shopButton", shopButton, "worldButtons", Many(5, () => (BaseButton)SpriteButton(4)),
            "worldCurrency", new TextureRect(), "upgradeManager", shop, "shopButtonList", Textures(5)));
        // WorldController shows the node at the current world index and hides the others the tests
        // check.
        Node2D[] worlds = Many(6, () => new Node2D());
        Add(Scene(new WorldController(), "worlds", worlds, "playerGearForWorld", new PlayerGear[0], "worldUI", ui));
        return (ui, shop, worlds);
    }

    /// <summary>
    /// The node's upgrade is picked by world and local index within that world's shop; the tests
    /// show world 0 index 1 raising DartsMegaNuggets and index 0 buying the bribe DartsUnlockNext.
    /// </summary>
    private static UpgradeButton UpgradeNode(int world, int localIndex) => Scene(new UpgradeButton(), "world", world, "upgLocalIndex", localIndex,
        "iconDisplay", new Sprite2D(), "borderDisplay", new Sprite2D(), "maxedElement", new Control(), "levelElement", new Control(),
        "levelLabel", Num(), "upgradeAvailableElement", new Sprite2D(), "spriteContainerForAnim", new Node2D(), "controlGroup", new Control(),
        "parentConnectorScene", PackedScene.FromFactory(() => new Sprite2D()));

    /// <summary>
    /// The info panel starts hidden and is shown only while an upgrade node is hovered, with its
    /// number nodes taking level, max level and cost.
    /// </summary>
    private UpgradeInfo InfoPanel() => Add(Scene(new UpgradeInfo { Visible = false }, "title", new MaxLengthLabel(), "desc", new Label(),
        "maxedElement", new Control(), "levelElement", new Control(), "levelValue", Num(), "divElement", new Control(), "maxLevelValue", Num(),
        "costElement", new Control(), "costValue", Num(), "currencyIcon", new TextureRect()));

    /// <summary>A left press held on the button for one frame, as UpgradeButton polls the mouse.</summary>
    private void PressUpgrade(UpgradeButton button)
    {
        // The hover must come first so the mouse is over the button when the press arrives.
        StandIn.Hover(button);
        Input.ParseInputEvent(new InputEventMouseButton { ButtonIndex = MouseButton.Left, Pressed = true });
        Tree.Process(0.034);
        // Press and release each get their own processed frame, so the polling sees the button
        // held and then let go.
        Input.ParseInputEvent(new InputEventMouseButton { ButtonIndex = MouseButton.Left, Pressed = false });
        Tree.Process(0.034);
    }

    /// <summary>
    /// goButton starts hidden and appears once the bribe is bought; resultIcon takes resultTex[0]
    /// after he turns a short-funded player away.
    /// </summary>
    private Bodyguard Guard(int world) => Add(Scene(new Bodyguard(), "worldIndex", world, "bodyguardFrames", new SpriteFrames(),
        "guardButton", new TextureButton(), "speechBubbleElement", new Node2D(), "costValue", Num(), "costIcon", new TextureRect(),
        "goButton", new TextureButton { Visible = false }, "requestContainer", new Control(), "resultIcon", new Sprite2D(), "resultTex", Textures(2),
        "pivot", With(new Node2D(), new AnimatedSprite2D()), "titleGroup", new Node2D(), "titleTop", new Control(),
        "titleBot", new Control(), "titleLine", new Sprite2D(), "titleDisplay", new Label(), "verbDisplay", new Label(),
        "payDisplay", new Label(), "millionDisplay", Num(), "currencyIconDisplay", new TextureRect()));

    /// <summary>
    /// Records the world WorldController reports when it notifies listeners; -1 means no change was
    /// heard yet.
    /// </summary>
    private class WorldListener : WorldChangeListener
    {
        public int seen = -1;
        public void OnWorldChange() => seen = WorldController.CURRENT_WORLD;
    }

    /// <summary>
    /// Reads an upgrade's price at a level from the database, with whatever reductions the current
    /// player data applies, cut down to long for comparison.
    /// </summary>
    private static long Cost(UpgradeIndex upgrade, long level) => (long)UpgradeDatabase.upgradeDatabase[(int)upgrade].GetCost(level);

    [Fact]
    public void TheRoomButtonsSwitchOnlyToUnlockedRooms()
    {
        StartGame();
        Shared();
        // Only world 1 is unlocked, and 1,234,567 coins are given in that world.
        PlayerDataManager.UnlockWorld(1);
        PlayerDataManager.AddCurrency(1, 1_234_567);
        var (ui, shop, worlds) = Rooms();
        var currency = Add(new CurrencyText());
        var listener = new WorldListener();
        WorldController.AddWorldListener(listener);

        // World 2 is still locked, so pressing its button leaves the darts world current.
        ui.worldButtons[2].EmitSignal("pressed");
        Assert.Equal(WorldController.DARTS, WorldController.CURRENT_WORLD);

        // Moving to scratch notifies the listener with 1, swaps the world nodes, retextures the
        // shop button and currency icon from index 1, shows upgrade container 1, and formats
        // 1,234,567 as "1.23M".
        Assert.True(StandIn.Click(ui.worldButtons[1]));
        Tree.Process(0.034);
        Assert.Equal(WorldController.SCRATCH, WorldController.CURRENT_WORLD);
        Assert.Equal(WorldController.SCRATCH, listener.seen);
        Assert.True(worlds[1].Visible);
        Assert.False(worlds[0].Visible);
        Assert.Same(Get<Texture2D[]>(ui, "shopButtonList")[1], ui.shopButton.GetChild<Sprite2D>(0).Texture);
        Assert.Same(SharedGameResources.instance.currencyIconList[1], Get<TextureRect>(ui, "worldCurrency").Texture);
        Assert.True(shop.worldUpgrades[1].Visible);
        Assert.False(shop.worldUpgrades[0].Visible);
        Assert.Equal("1.23M", Shown(currency));

        // Clicking the room already current with the shop open only closes the shop.
        shop.Visible = true;
        Assert.True(StandIn.Click(ui.worldButtons[1]));
        Assert.False(shop.Visible);
        Assert.Equal(WorldController.SCRATCH, WorldController.CURRENT_WORLD);

        // Going back to darts counts the back-to-darts tutorial once.
        Assert.True(StandIn.Click(ui.worldButtons[0]));
        Assert.Equal(WorldController.DARTS, WorldController.CURRENT_WORLD);
        Assert.Equal(1, PlayerDataManager.GetTutCounter(TutorialCounter.TUTORIAL_BACK_TO_DARTS));
    }

    [Fact]
    public void TheShopOpensAndHoverShowsTheUpgrade()
    {
        StartGame();
        Shared();
        var (ui, shop, _) = Rooms();
        var pointer = Add(new TutorialPointerShop());
        var info = InfoPanel();
        // Two nodes go into world 0's container, local indices 1 and 2; the second is the one
        // hovered.
        Add(UpgradeNode(0, 1), shop.worldUpgrades[0]);
        var button = Add(UpgradeNode(0, 2), shop.worldUpgrades[0]);
        // With 8 coins and one level of MegaNuggets, one frame later the shop's tutorial pointer
        // shows.
        PlayerDataManager.AddCurrency(0, 8);
        PlayerDataManager.LevelUp((int)UpgradeIndex.DartsMegaNuggets);
        Tree.Process(0.034);
        Assert.True(pointer.Visible);

        // Opening the shop counts the shop tutorial, and the pointer is freed on the next frame.
        Assert.True(StandIn.Click(ui.shopButton));
        Assert.True(shop.Visible);
        Assert.Equal(1, PlayerDataManager.GetTutCounter(TutorialCounter.TUTORIAL_SHOP));
        Tree.Process(0.034);
        Assert.False(GodotObject.IsInstanceValid(pointer));

        // Hovering fills the panel with the localization keys for index 2, level 0 of 25 and a
        // cost of 100.
        StandIn.Hover(button);
        Assert.True(info.Visible);
        Assert.Equal("Upg_Name2", info.title.Text);
        Assert.Equal("Upg_2", info.desc.Text);
        Assert.Equal("0", Shown(info.levelValue));
        Assert.Equal("25", Shown(info.maxLevelValue));
        Assert.Equal("100", Shown(info.costValue));
        // Leaving the button hides the panel again.
        StandIn.Unhover();
        Assert.False(info.Visible);

        Assert.True(StandIn.Click(Get<BaseButton>(shop, "close")));
        Assert.False(shop.Visible);
    }

    [Fact]
    public void BuyingAnUpgradePaysItsCostAndRaisesItsLevel()
    {
        StartGame();
        Shared();
        var (_, shop, _) = Rooms();
        shop.Visible = true;
        var info = InfoPanel();
        var button = Add(UpgradeNode(0, 1), shop.worldUpgrades[0]);
        StandIn.Hover(button);

        // With no coins the press does nothing: level and currency both stay at zero.
        PressUpgrade(button);
        Assert.Equal(0, PlayerDataManager.GetUpgradeLevel(UpgradeIndex.DartsMegaNuggets));
        Assert.Equal(BigInteger.Zero, PlayerDataManager.GetCurrency(0));

        // With 100 coins the level-0 price of 8 is paid, leaving 92; base gold becomes 2, both
        // level displays read 1 and the panel moves to the next price of 10.
        PlayerDataManager.AddCurrency(0, 100);
        PressUpgrade(button);
        Assert.Equal(1, PlayerDataManager.GetUpgradeLevel(UpgradeIndex.DartsMegaNuggets));
        Assert.Equal(new BigInteger(92), PlayerDataManager.GetCurrency(0));
        Assert.Equal(2, PlayerDataManager.GetAttribute(AttributeIndex.DARTS_BASE_GOLD));
        Assert.Equal("1", Shown(button.levelLabel));
        Assert.Equal("1", Shown(info.levelValue));
        Assert.Equal("10", Shown(info.costValue));
    }

    [Fact]
    public void CostsFollowNewGamePlusAndReductionsExceptForCouponsAndTheGuard()
    {
        StartGame();
        Add(new CostReductionManager());
        // With nothing owned that lowers prices, level 3 of MegaNuggets costs 14.
        Assert.Equal(14, Cost(UpgradeIndex.DartsMegaNuggets, 3));

        // One coupon level brings MassiveNuggets at level 0 to 98, against the 100 seen once the
        // coupon is gone; the coupon's own next level, the bribe and Pachinko's first upgrade read
        // 2,475,000, 1,000,000 and 10.
        PlayerDataManager.LevelUp((int)UpgradeIndex.DartsGoldenShopCoupon);
        Assert.Equal(98, Cost(UpgradeIndex.DartsMassiveNuggets, 0));
        Assert.Equal(2_475_000, Cost(UpgradeIndex.DartsGoldenShopCoupon, 1));
        Assert.Equal(1_000_000, Cost(UpgradeIndex.DartsUnlockNext, 0));
        Assert.Equal(10, Cost(UpgradeIndex.PachinkoBallUp1, 0));

        // After completing the game and restarting as new game plus, MassiveNuggets is back at
        // 100, MegaNuggets level 3 rises from 14 to 16 and the bribe from 1,000,000 to 10,000,000.
        PlayerDataManager.CompleteGame();
        PlayerDataManager.SetDataForGame(false);
        Assert.Equal(100, Cost(UpgradeIndex.DartsMassiveNuggets, 0));
        Assert.Equal(16, Cost(UpgradeIndex.DartsMegaNuggets, 3));
        Assert.Equal(10_000_000, Cost(UpgradeIndex.DartsUnlockNext, 0));

        // Sushi bonus 12: "All upgrades for all shops are +20% cheaper".
        PlayerDataManager.LevelUp((int)UpgradeIndex.SushiBonusTab);
        // With the bonus tab owned and a best of 12, MassiveNuggets drops from 100 to 83 and
        // Pachinko's 10 to 8, so the cut reaches other rooms too.
        PlayerDataManager.MaybeUpdateBestSushi(12);
        Assert.Equal(83, Cost(UpgradeIndex.DartsMassiveNuggets, 0));
        Assert.Equal(8, Cost(UpgradeIndex.PachinkoBallUp1, 0));
    }

    [Fact]
    public void PassiveCostReductionGrowsEveryMinute()
    {
        StartGame();
        Add(new CostReductionManager());
        // Gives found item effect 6 a power of 1, then recalculates attributes so the change is
        // read.
        GachaEquippedItems.foundItemEffectsToPowerMap[6] = 1;
        PlayerDataManager.RecalculateAttributes();

        // After exactly 1800 ticks nothing has built up yet; the next tick adds 0.02 to world 0's
        // accumulation, taking 100 to 98.
        Ticks(1800);
        Assert.Equal(100, Cost(UpgradeIndex.DartsMassiveNuggets, 0));
        Ticks(1);
        Assert.Equal(0.02, PlayerDataManager.GetCostReductionAccumulation()[0], 9);
        Assert.Equal(98, Cost(UpgradeIndex.DartsMassiveNuggets, 0));
        // Pachinko's price is still 10, so the accumulation counts per room; another 1800 ticks
        // add a second step, giving 96.
        Assert.Equal(10, Cost(UpgradeIndex.PachinkoBallUp1, 0));
        Ticks(1800);
        Assert.Equal(96, Cost(UpgradeIndex.DartsMassiveNuggets, 0));
    }

    [Fact]
    public void TheSecretShopSellsForTheRoomsSecretCurrency()
    {
        StartGame();
        Shared();
        // Four item rows for world 0's secret shop, each with its buy button, texts and cost
        // display.
        var items = Many(4, () => Scene(new SecretShopItem(), "upgradeButton", new TextureButton(), "nameDisplay", new Label(),
            "descDisplay", new Label(), "levelDisplay", Num(), "costDisplay", Num(), "costIcon", new TextureRect()));
        var shop = Add(Scene(new SecretShop { Visible = false }, "backgroundControl", new TextureRect(), "shopNameDisplay", new Label(),
            "itemList", items, "close", new TextureButton(), "backgroundTexArray", Textures(5), "buttonRegTexArray", Textures(5),
            "buttonPressTexArray", Textures(5), "costIcon", new TextureRect(), "currencyDisplay", new SecretCurrencyText()));
        var keeper = Add(Scene(new SecretShopButton(), "world", 0, "animDisplay", new AnimatedSprite2D(), "button", new TextureButton()));
        // The keeper stays hidden until the darts secret shop upgrade is owned; with it and 20
        // secret coins he shows.
        Assert.False(keeper.Visible);

        PlayerDataManager.LevelUp((int)UpgradeIndex.DartsSecretShop);
        PlayerDataManager.AddSecretCurrency(0, 20);
        Assert.True(keeper.Visible);
        // Clicking him opens the shop and counts its tutorial; item 0 costs 15 and item 1 starts
        // disabled.
        Assert.True(StandIn.Click(Get<BaseButton>(keeper, "button")));
        Assert.True(shop.Visible);
        Assert.Equal(1, PlayerDataManager.GetTutCounter(TutorialCounter.TUTORIAL_DART_SECRET_SHOP));
        Assert.Equal("UpgS_Name0", items[0].nameDisplay.Text);
        Assert.Equal("15", Shown(items[0].costDisplay));
        Assert.True(items[1].upgradeButton.Disabled);

        // Buying item 0 takes 15 of the 20, leaving 5, sets the fire effect to 1 and raises the
        // next price to 21, and its button is then disabled with 5 coins against 21.
        Assert.True(StandIn.Click(items[0].upgradeButton));
        Assert.Equal(1, PlayerDataManager.GetSecretShopLevel(0, 0));
        Assert.Equal(new BigInteger(5), PlayerDataManager.GetSecretCurrency(0));
        Assert.Equal(1, PlayerDataManager.GetAttribute(AttributeIndex.DARTS_FIRE_EFFECT));
        Assert.Equal("21", Shown(items[0].costDisplay));
        Assert.True(items[0].upgradeButton.Disabled);
    }

    [Fact]
    public void TheGuardSpeaksOrOpensTheShopOnHisBribe()
    {
        StartGame();
        Shared();
        var (_, shop, _) = Rooms();
        InfoPanel();
        var guard = Guard(0);
        var bribe = Add(UpgradeNode(0, 0), shop.worldUpgrades[0]);
        // One coin short of a million, a click on the guard shows his speech bubble instead of the
        // shop, and after 3.1 seconds resultTex[0] appears.
        PlayerDataManager.AddCurrency(0, 999_999);

        Assert.True(StandIn.Click(guard.guardButton));
        Assert.True(guard.speechBubbleElement.Visible);
        Assert.False(shop.Visible);
        Tree.ProcessFor(3.1);
        Assert.True(guard.resultIcon.Visible);
        Assert.Same(guard.resultTex[0], guard.resultIcon.Texture);

        // With a million the click opens the shop with the bodyguard pointer showing.
        PlayerDataManager.AddCurrency(0, 1);
        Assert.True(StandIn.Click(guard.guardButton));
        Assert.True(shop.Visible);
        Assert.True(Get<Node2D>(shop, "bodyguardPointer").Visible);

        // Buying the bribe sets DartsUnlockNext to 1, leaves 30,000, hides the pointer and shows
        // the go button; 3 seconds later he counts as summoned and the shop has closed.
        PressUpgrade(bribe);
        Assert.True(guard.goButton.Visible);
        Assert.Equal(1, PlayerDataManager.GetUpgradeLevel(UpgradeIndex.DartsUnlockNext));
        Assert.Equal(new BigInteger(30_000), PlayerDataManager.GetCurrency(0));
        Assert.False(Get<Node2D>(shop, "bodyguardPointer").Visible);
        Tree.ProcessFor(3);
        Assert.True(PlayerDataManager.IsBodyguardSummoned(0));
        Assert.False(shop.Visible);
        Assert.True(guard.goButton.Visible);
    }

    [Fact]
    public void GoingPastTheBribedGuardTravelsToTheNextRoom()
    {
        StartGame();
        AudioManager audio = Shared();
        var music = new AudioStream();
        // Pachinko's music stream is placed so the move can be checked by what the music player
        // ends on.
        Set(audio, "MUSIC_PACHI", music);
        var settings = Scene(new SettingsManager(), "musicLeft", new TextureButton(), "musicRight", new TextureButton(), "musicNameLabel", new Label());
        // SettingsManager is found through its static instance field, which is set here directly.
        Field(typeof(SettingsManager), "instance").SetValue(null, settings);
        var steam = new SteamApiBridge();
        // Achievements report through this bridge so the unlocks can be read back at the end.
        Add(Scene(new AchievementManager(), "SteamApiBridge", steam));
        PlayerDataManager.UnlockWorld(1);
        var (ui, _, worlds) = Rooms();
        // The run starts in scratch, whose guard (world 1) is the one bribed.
        WorldController.ChangeWorld(WorldController.SCRATCH);
        var timer = Add(new GameTimer());
        timer.Begin();
        var scenes = new ChangeSceneManager();
        Set(scenes, "playerDarts", new PlayerDarts());
        Add(Scene(scenes, "player", new AnimatedSprite2D(), "worldUi", ui, "pivot", new Node2D(), "worldArray", worlds, "gameTimer", timer,
            "bgTexArray", Textures(6), "roomTransitionSegment", new Sprite2D { Material = new ShaderMaterial() }));
        var guard = Guard(1);
        var run = new AnimatedSprite2D();
        var crawl = new AnimatedSprite2D();
        Add(Scene(new GenericExitCoordinator(), "currentWorld", 1, "BodyguardAndGoButton", guard, "runAnimFrames", new SpriteFrames(),
            "runAnimation", run, "exitAnim", crawl));

        PlayerDataManager.AddCurrency(1, 1_000_000);
        // The bribe is bought straight through PlayerDataManager with the million coins.
        Assert.True(PlayerDataManager.AttemptPurchaseUpgrade((int)UpgradeIndex.ScratchUnlockNext));
        // The go button hides the world UI; ending the run and then the crawl animation each hands
        // on to the next step, and 8 seconds of frames finish the move.
        Assert.True(StandIn.Click(guard.goButton));
        Assert.False(ui.Visible);

        run.EmitSignal("animation_finished");
        Assert.True(crawl.Visible);
        crawl.EmitSignal("animation_finished");
        Tree.ProcessFor(8);
        // Afterwards pachi is current and its node has replaced scratch's, the UI is back, pachi
        // music plays, and both the pachi and scratch unlock achievements are set.
        Assert.Equal(2, PlayerDataManager.GetUnlockedWorlds());
        Assert.Equal(WorldController.PACHI, WorldController.CURRENT_WORLD);
        Assert.True(worlds[2].Visible);
        Assert.False(worlds[1].Visible);
        Assert.True(ui.Visible);
        Assert.Same(music, Get<AudioStreamPlayer>(audio, "musicPlayer").Stream);
        Assert.True(steam.GetAchievement("Ach" + ((int)Achievement.UNLOCK_PACHI + 1)));
        Assert.True(steam.GetAchievement("Ach" + ((int)Achievement.UNLOCK_SCRATCH + 1)));
    }

    /// <summary>
    /// Builds the zenith screen with its info panel, 21 upgrade buttons placed under a child
    /// Control and listed in upgButtonArray, and a MagicManager with a hidden tutorial pointer.
    /// </summary>
    private ZenithManager Zenith()
    {
        Add(Scene(new ZenithUpgradeInfo(), "title", new MaxLengthLabel(), "desc", new Label(), "maxedElement", new Control(),
            "levelElement", new Control(), "levelValue", Num(), "divElement", new Control(), "maxLevelValue", Num(),
            "costElement", new Control(), "costValue", Num()));
        var buttons = Many(21, () => Scene(new ZenithUpgButton(), "icon", new Sprite2D(), "gemContainer", new Sprite2D(),
            "gemDisplay", new Sprite2D(), "corePivot", new Node2D(), "gemPivot", new Node2D()));
        var magic = new MagicManager();
        Set(magic, "tutorialPointer", new Node2D { Visible = false });
        Set(magic, "buttonGroupToHide", new Control());
        var zenith = With(new ZenithManager(), With(new Control(), buttons));
        Set(zenith, "magicManager", magic);
        return Add(Scene(zenith, "gemCountDisplay", Num(), "costDisplay", Num(), "purchaseGemButton", new TextureButton(),
            "resetButton", new TextureButton(), "resetButtonLabel", new Label(), "resetCooldownLabel", new Label(),
            "upgButtonArray", buttons, "upgIcons", Textures(40), "upgLocks", Textures(2), "gemTex", Textures(6)));
    }

    [Fact]
    public void ZenithGemsBuyUpgradesUntilTheResetAndItsCooldown()
    {
        StartGame();
        Shared();
        var early = Zenith();
        // Before the game is completed, the screen frees itself on its first frame.
        Tree.Process(0.034);
        Assert.False(GodotObject.IsInstanceValid(early));

        PlayerDataManager.CompleteGame();
        PlayerDataManager.SetDataForGame(false);
        var zenith = Zenith();
        var guy = Add(Scene(new ZenithFortuneGuy(), "button", new TextureButton(), "zenithUi", zenith));
        var buy = Get<BaseButton>(zenith, "purchaseGemButton");
        var reset = Get<BaseButton>(zenith, "resetButton");
        var buttons = Get<ZenithUpgButton[]>(zenith, "upgButtonArray");
        // The fortune guy's button opens the screen, with the last button, index 20, disabled.
        Assert.True(StandIn.Click(Get<BaseButton>(guy, "button")));
        Assert.True(zenith.Visible);
        Assert.True(buttons[20].Disabled);

        // One gem is bought: the count reads "1i", the next price "1,000", and a frame later the
        // buy button is disabled.
        Assert.True(StandIn.Click(buy));
        Assert.Equal(1, PlayerDataManager.GetZenithGemCount());
        Assert.Equal("1i", Shown(Get<SpriteNumberControlNode>(zenith, "gemCountDisplay")));
        Assert.Equal("1,000", Shown(Get<SpriteNumberControlNode>(zenith, "costDisplay")));
        Tree.Process(0.034);
        Assert.True(buy.Disabled);

        // The single gem goes to upgrade 0, so the click on upgrade 1 buys nothing; darts to throw
        // becomes 2.
        Assert.True(StandIn.Click(buttons[0]));
        Assert.True(StandIn.Click(buttons[1]));
        Assert.Equal(1, PlayerDataManager.GetZenithUpgradeLevel(0));
        Assert.Equal(0, PlayerDataManager.GetZenithUpgradeLevel(1));
        Assert.Equal(0, PlayerDataManager.GetZenithGemCount());
        Assert.Equal(2, PlayerDataManager.GetAttribute(AttributeIndex.DARTS_TO_THROW));

        // Reset refunds the gem, puts level and darts to throw back, and disables itself for 99 *
        // 30 ticks: still disabled on tick 2969, enabled on 2970 with the cooldown at 0.
        Assert.True(StandIn.Click(reset));
        Assert.Equal(0, PlayerDataManager.GetZenithUpgradeLevel(0));
        Assert.Equal(1, PlayerDataManager.GetZenithGemCount());
        Assert.Equal(1, PlayerDataManager.GetAttribute(AttributeIndex.DARTS_TO_THROW));
        Assert.True(reset.Disabled);
        Ticks(99 * 30 - 1);
        Assert.True(reset.Disabled);
        Ticks(1);
        Assert.False(reset.Disabled);
        Assert.Equal(0, PlayerDataManager.GetZenithCooldown());
    }

    [Fact]
    public void PressingAHelperPetCountsItsTutorialAndLaunchesAHeart()
    {
        StartGame();
        Shared();
        // The hint counts the same tutorial as the pet and is revealed once DartsGattlingGoober is
        // levelled.
        var hint = Add(Scene(new TutorialPointer(), "tutorialCounter", TutorialCounter.TUTORIAL_COMPANION_DARTS_A,
            "REVEAL_ON_UPGRADE_INDEX", UpgradeIndex.DartsGattlingGoober));
        var pivot = new Node2D();
        var pet = Add(Scene(new ClickableHelper(), "TUTORIAL_COUNTER", TutorialCounter.TUTORIAL_COMPANION_DARTS_A, "button", new TextureButton(),
            "pivot", pivot, "heartToLaunchScene", PackedScene.FromFactory(() => new HelperHeart())));
        Assert.False(hint.Visible);

        PlayerDataManager.LevelUp((int)UpgradeIndex.DartsGattlingGoober);
        Assert.True(hint.Visible);
        // Clicking the pet counts its tutorial and launches one heart as its child; the hint is
        // freed a frame later, and the pivot's scale moves away from one and is back within 1.1
        // seconds.
        Assert.True(StandIn.Click(Get<BaseButton>(pet, "button")));
        Assert.Equal(1, PlayerDataManager.GetTutCounter(TutorialCounter.TUTORIAL_COMPANION_DARTS_A));
        Assert.Single(pet.GetChildren().OfType<HelperHeart>());
        Tree.Process(0.034);
        Assert.False(GodotObject.IsInstanceValid(hint));
        Assert.NotEqual(Vector2.One, pivot.Scale);
        Tree.ProcessFor(1.1);
        Assert.Equal(Vector2.One, pivot.Scale);
    }
}
