using System;
using System.IO;
using System.Linq;
using BigInteger = System.Numerics.BigInteger;
using System.Reflection;
using Godot;
using Xunit;

namespace Game.Tests;

public class ShopTests : GameTest, IDisposable
{
    public ShopTests() => ClearStatics();

    public new void Dispose()
    {
        base.Dispose();
        ClearStatics();
    }

    private static void ClearStatics()
    {
        WorldController.CURRENT_WORLD = -1;
        WorldController.worldChangeListenerList.Clear();
        IntroManager.INTRO_MODE = false;
        Array.Fill(CostReductionManager.costReductionArray, 1.0);
        Array.Clear(GachaEquippedItems.foundItemEffectsToPowerMap);
        Field(typeof(SettingsManager), "instance").SetValue(null, null);
    }

    private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

    private static FieldInfo Field(Type type, string name) =>
        type.GetField(name, Any | BindingFlags.DeclaredOnly) ?? Field(type.BaseType, name);

    internal static void Set(object node, string name, object value) => Field(node.GetType(), name).SetValue(node, value);

    internal static T Get<T>(object node, string name) => (T)Field(node.GetType(), name).GetValue(node);

    private static string Shown(SpriteNumberControlNode number) => Get<string>(number, "currentString");

    private static Texture2D[] Tex(int count) =>
        Enumerable.Range(0, count).Select(_ => (Texture2D)new PlaceholderTexture2D()).ToArray();

    private static T With<T>(T parent, params Node[] children) where T : Node
    {
        foreach (Node child in children) parent.AddChild(child);
        return parent;
    }

    /// <summary>The game scene's shared nodes: currency icons, number fonts and the sound player.</summary>
    private AudioManager Shared()
    {
        var resources = new SharedGameResources();
        foreach (string list in new[] { "currencyIconList", "miniCurrencyIconList", "secretCurrencyIconList", "secretMiniCurrencyIconList" })
            Set(resources, list, Tex(6));
        Add(resources);
        var numbers = new SpriteNumberManager { fontTexArray = Tex(48) };
        Add(numbers);
        return Add(new AudioManager());
    }

    private static TextureButton SpriteButton(int sprites) =>
        With(new TextureButton(), Enumerable.Range(0, sprites).Select(_ => (Node)new Sprite2D()).ToArray());

    /// <summary>The room switcher, its buttons and the shop, as the main scene holds them.</summary>
    private (WorldController rooms, WorldUI ui, UpgradeManager shop, Node2D[] worlds) Rooms()
    {
        var ui = new WorldUI { shopButton = SpriteButton(2), worldButtons = Enumerable.Range(0, 5).Select(_ => (BaseButton)SpriteButton(4)).ToArray() };
        var shop = new UpgradeManager { bgTexArray = Tex(5), bgDisplay = new TextureRect(), worldUpgrades = Enumerable.Range(0, 5).Select(_ => new Control()).ToArray(), Visible = false };
        Set(shop, "toggle", ui.shopButton);
        Set(shop, "close", new TextureButton());
        Set(shop, "bodyguardPointer", new Node2D());
        Set(shop, "upgradeFocusScim", new Control());
        Set(shop, "upgradeFocusPointer", new Node2D());
        With(shop, Get<Node>(shop, "close"), Get<Node>(shop, "bodyguardPointer"), Get<Node>(shop, "upgradeFocusScim"), Get<Node>(shop, "upgradeFocusPointer"));
        With(shop, shop.worldUpgrades);
        Set(ui, "worldCurrency", new TextureRect());
        Set(ui, "upgradeManager", shop);
        Set(ui, "shopButtonList", Tex(5));
        With(ui, ui.shopButton, Get<Node>(ui, "worldCurrency"), shop);
        With(ui, ui.worldButtons);
        Add(ui);

        var rooms = new WorldController();
        Node2D[] worlds = Enumerable.Range(0, 6).Select(_ => new Node2D()).ToArray();
        Set(rooms, "worlds", worlds);
        Set(rooms, "playerGearForWorld", new PlayerGear[0]);
        Set(rooms, "worldUI", ui);
        Add(With(rooms, worlds));
        return (rooms, ui, shop, worlds);
    }

    private static UpgradeButton UpgradeNode(int world, int localIndex)
    {
        var button = new UpgradeButton
        {
            iconDisplay = new Sprite2D(), borderDisplay = new Sprite2D(), maxedElement = new Control(), levelElement = new Control(),
            levelLabel = new SpriteNumberControlNode(), upgradeAvailableElement = new Sprite2D(), spriteContainerForAnim = new Node2D(),
            parentConnectorScene = PackedScene.FromFactory(() => new Sprite2D()),
        };
        Set(button, "world", world);
        Set(button, "upgLocalIndex", localIndex);
        Set(button, "controlGroup", new Control());
        return With(button, button.iconDisplay, button.borderDisplay, button.maxedElement, button.levelElement, button.levelLabel,
            button.upgradeAvailableElement, button.spriteContainerForAnim, Get<Node>(button, "controlGroup"));
    }

    private UpgradeInfo InfoPanel()
    {
        var info = new UpgradeInfo
        {
            title = new MaxLengthLabel(), desc = new Label(), maxedElement = new Control(), levelElement = new Control(),
            levelValue = new SpriteNumberControlNode(), divElement = new Control(), maxLevelValue = new SpriteNumberControlNode(),
            costElement = new Control(), costValue = new SpriteNumberControlNode(), currencyIcon = new TextureRect(), Visible = false,
        };
        return Add(With(info, info.title, info.desc, info.maxedElement, info.levelElement, info.levelValue, info.divElement,
            info.maxLevelValue, info.costElement, info.costValue, info.currencyIcon));
    }

    /// <summary>A left press held on the button for one frame, as UpgradeButton polls the mouse.</summary>
    private void PressUpgrade(UpgradeButton button)
    {
        StandIn.Hover(button);
        Input.ParseInputEvent(new InputEventMouseButton { ButtonIndex = MouseButton.Left, Pressed = true });
        Tree.Process(0.034);
        Input.ParseInputEvent(new InputEventMouseButton { ButtonIndex = MouseButton.Left, Pressed = false });
        Tree.Process(0.034);
    }

    private static Bodyguard Guard(int world)
    {
        var guard = new Bodyguard
        {
            worldIndex = world, bodyguardFrames = new SpriteFrames(), guardButton = new TextureButton(), speechBubbleElement = new Node2D(),
            costValue = new SpriteNumberControlNode(), costIcon = new TextureRect(), goButton = new TextureButton(), requestContainer = new Control(),
            resultIcon = new Sprite2D(), resultTex = Tex(2), pivot = With(new Node2D(), new AnimatedSprite2D()), titleGroup = new Node2D(),
            titleTop = new Control(), titleBot = new Control(), titleLine = new Sprite2D(), titleDisplay = new Label(), verbDisplay = new Label(),
            payDisplay = new Label(), millionDisplay = new SpriteNumberControlNode(), currencyIconDisplay = new TextureRect(),
        };
        return With(guard, guard.guardButton, guard.speechBubbleElement, guard.costValue, guard.costIcon, guard.goButton, guard.requestContainer,
            guard.resultIcon, guard.pivot, guard.titleGroup, guard.titleTop, guard.titleBot, guard.titleLine, guard.titleDisplay,
            guard.verbDisplay, guard.payDisplay, guard.millionDisplay, guard.currencyIconDisplay);
    }

    private class WorldListener : WorldChangeListener
    {
        public int seen = -1;
        public void OnWorldChange() => seen = WorldController.CURRENT_WORLD;
    }

    private static BigInteger Cost(UpgradeIndex upgrade, long level) => UpgradeDatabase.upgradeDatabase[(int)upgrade].GetCost(level);

    [Fact]
    public void TheRoomButtonsSwitchOnlyToUnlockedRooms()
    {
        StartGame();
        Shared();
        PlayerDataManager.UnlockWorld(1);
        PlayerDataManager.AddCurrency(1, 1_234_567);
        var (_, ui, shop, worlds) = Rooms();
        var currency = Add(new CurrencyText());
        var listener = new WorldListener();
        WorldController.AddWorldListener(listener);

        ui.worldButtons[2].EmitSignal("pressed");
        Assert.Equal(WorldController.DARTS, WorldController.CURRENT_WORLD);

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

        shop.Visible = true;
        Assert.True(StandIn.Click(ui.worldButtons[1]));
        Assert.False(shop.Visible);
        Assert.Equal(WorldController.SCRATCH, WorldController.CURRENT_WORLD);
    }

    [Fact]
    public void TheShopOpensAndHoverShowsTheUpgrade()
    {
        StartGame();
        Shared();
        var (_, ui, shop, _) = Rooms();
        var pointer = Add(new TutorialPointerShop());
        var info = InfoPanel();
        Add(UpgradeNode(0, 1), shop.worldUpgrades[0]);
        var button = Add(UpgradeNode(0, 2), shop.worldUpgrades[0]);
        PlayerDataManager.AddCurrency(0, 8);
        PlayerDataManager.LevelUp((int)UpgradeIndex.DartsMegaNuggets);
        Tree.Process(0.034);
        Assert.True(pointer.Visible);

        Assert.True(StandIn.Click(ui.shopButton));
        Assert.True(shop.Visible);
        Assert.Equal(1, PlayerDataManager.GetTutCounter(TutorialCounter.TUTORIAL_SHOP));
        Tree.Process(0.034);
        Assert.False(GodotObject.IsInstanceValid(pointer));

        StandIn.Hover(button);
        Assert.True(info.Visible);
        Assert.Equal("Upg_Name2", info.title.Text);
        Assert.Equal("Upg_2", info.desc.Text);
        Assert.Equal("0", Shown(info.levelValue));
        Assert.Equal("25", Shown(info.maxLevelValue));
        Assert.Equal("100", Shown(info.costValue));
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
        var (_, _, shop, _) = Rooms();
        shop.Visible = true;
        var info = InfoPanel();
        var button = Add(UpgradeNode(0, 1), shop.worldUpgrades[0]);
        StandIn.Hover(button);

        PressUpgrade(button);
        Assert.Equal(0, PlayerDataManager.GetUpgradeLevel(UpgradeIndex.DartsMegaNuggets));
        Assert.Equal(BigInteger.Zero, PlayerDataManager.GetCurrency(0));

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
        Assert.Equal(new BigInteger(14), Cost(UpgradeIndex.DartsMegaNuggets, 3));

        PlayerDataManager.LevelUp((int)UpgradeIndex.DartsGoldenShopCoupon);
        Assert.Equal(new BigInteger(98), Cost(UpgradeIndex.DartsMassiveNuggets, 0));
        Assert.Equal(new BigInteger(2_475_000), Cost(UpgradeIndex.DartsGoldenShopCoupon, 1));
        Assert.Equal(new BigInteger(1_000_000), Cost(UpgradeIndex.DartsUnlockNext, 0));
        Assert.Equal(new BigInteger(10), Cost(UpgradeIndex.PachinkoBallUp1, 0));

        PlayerDataManager.CompleteGame();
        PlayerDataManager.SetDataForGame(false);
        Assert.Equal(new BigInteger(100), Cost(UpgradeIndex.DartsMassiveNuggets, 0));
        Assert.Equal(new BigInteger(16), Cost(UpgradeIndex.DartsMegaNuggets, 3));
        Assert.Equal(new BigInteger(10_000_000), Cost(UpgradeIndex.DartsUnlockNext, 0));

        // Sushi bonus 12: "All upgrades for all shops are +20% cheaper".
        PlayerDataManager.LevelUp((int)UpgradeIndex.SushiBonusTab);
        PlayerDataManager.MaybeUpdateBestSushi(12);
        Assert.Equal(new BigInteger(83), Cost(UpgradeIndex.DartsMassiveNuggets, 0));
        Assert.Equal(new BigInteger(8), Cost(UpgradeIndex.PachinkoBallUp1, 0));
    }

    [Fact]
    public void PassiveCostReductionGrowsEveryMinute()
    {
        StartGame();
        Add(new CostReductionManager());
        GachaEquippedItems.foundItemEffectsToPowerMap[6] = 1;
        PlayerDataManager.RecalculateAttributes();

        Ticks(1800);
        Assert.Equal(new BigInteger(100), Cost(UpgradeIndex.DartsMassiveNuggets, 0));
        Ticks(1);
        Assert.Equal(0.02, PlayerDataManager.GetCostReductionAccumulation()[0], 9);
        Assert.Equal(new BigInteger(98), Cost(UpgradeIndex.DartsMassiveNuggets, 0));
        Assert.Equal(new BigInteger(10), Cost(UpgradeIndex.PachinkoBallUp1, 0));
        Ticks(1800);
        Assert.Equal(new BigInteger(96), Cost(UpgradeIndex.DartsMassiveNuggets, 0));

        PlayerDataManager.AwardJackpot(4);
        Assert.Equal(new BigInteger(48), Cost(UpgradeIndex.DartsMassiveNuggets, 0));
    }

    [Fact]
    public void TheSecretShopSellsForTheRoomsSecretCurrency()
    {
        StartGame();
        Shared();
        var items = Enumerable.Range(0, 4).Select(_ => new SecretShopItem
        {
            upgradeButton = new TextureButton(), nameDisplay = new Label(), descDisplay = new Label(),
            levelDisplay = new SpriteNumberControlNode(), costDisplay = new SpriteNumberControlNode(), costIcon = new TextureRect(),
        }).ToArray();
        var shop = new SecretShop { Visible = false };
        foreach (var (name, value) in new (string, object)[] { ("backgroundControl", new TextureRect()), ("shopNameDisplay", new Label()),
            ("itemList", items), ("close", new TextureButton()), ("backgroundTexArray", Tex(5)), ("buttonRegTexArray", Tex(5)),
            ("buttonPressTexArray", Tex(5)), ("costIcon", new TextureRect()), ("currencyDisplay", new SecretCurrencyText()) })
        {
            Set(shop, name, value);
            if (value is Node node) shop.AddChild(node);
        }
        foreach (var item in items)
            shop.AddChild(With(item, item.upgradeButton, item.nameDisplay, item.descDisplay, item.levelDisplay, item.costDisplay, item.costIcon));
        Add(shop);
        var keeper = new SecretShopButton { world = 0 };
        Set(keeper, "animDisplay", new AnimatedSprite2D());
        Set(keeper, "button", new TextureButton());
        Add(With(keeper, Get<Node>(keeper, "animDisplay"), Get<Node>(keeper, "button")));
        Assert.False(keeper.Visible);

        PlayerDataManager.LevelUp((int)UpgradeIndex.DartsSecretShop);
        PlayerDataManager.AddSecretCurrency(0, 20);
        Assert.True(keeper.Visible);
        Assert.True(StandIn.Click(Get<BaseButton>(keeper, "button")));
        Assert.True(shop.Visible);
        Assert.Equal(1, PlayerDataManager.GetTutCounter(TutorialCounter.TUTORIAL_DART_SECRET_SHOP));
        Assert.Equal("UpgS_Name0", items[0].nameDisplay.Text);
        Assert.Equal("15", Shown(items[0].costDisplay));
        Assert.True(items[1].upgradeButton.Disabled);

        Assert.True(StandIn.Click(items[0].upgradeButton));
        Assert.Equal(1, PlayerDataManager.GetSecretShopLevel(0, 0));
        Assert.Equal(new BigInteger(5), PlayerDataManager.GetSecretCurrency(0));
        Assert.Equal(new BigInteger(0), PlayerDataManager.GetCurrency(0));
        Assert.Equal(1, PlayerDataManager.GetAttribute(AttributeIndex.DARTS_FIRE_EFFECT));
        Assert.Equal("21", Shown(items[0].costDisplay));
        Assert.True(items[0].upgradeButton.Disabled);
    }

    [Fact]
    public void TheGuardSpeaksOrOpensTheShopOnHisBribe()
    {
        StartGame();
        Shared();
        var (_, _, shop, _) = Rooms();
        InfoPanel();
        var guard = Add(Guard(0));
        var bribe = Add(UpgradeNode(0, 0), shop.worldUpgrades[0]);
        PlayerDataManager.AddCurrency(0, 999_999);

        Assert.True(StandIn.Click(guard.guardButton));
        Assert.True(guard.speechBubbleElement.Visible);
        Assert.False(shop.Visible);
        Tree.ProcessFor(3.1);
        Assert.True(guard.resultIcon.Visible);
        Assert.Same(guard.resultTex[0], guard.resultIcon.Texture);

        PlayerDataManager.AddCurrency(0, 1);
        Assert.True(StandIn.Click(guard.guardButton));
        Assert.True(shop.Visible);
        Assert.True(Get<Node2D>(shop, "bodyguardPointer").Visible);

        PressUpgrade(bribe);
        Assert.Equal(1, PlayerDataManager.GetUpgradeLevel(UpgradeIndex.DartsUnlockNext));
        Assert.Equal(new BigInteger(30_000), PlayerDataManager.GetCurrency(0));
        Assert.False(Get<Node2D>(shop, "bodyguardPointer").Visible);
        Tree.ProcessFor(3);
        Assert.True(PlayerDataManager.IsBodyguardSummoned(0));
        Assert.False(shop.Visible);
    }

    [Fact]
    public void GoingPastTheBribedGuardTravelsToTheNextRoom()
    {
        StartGame();
        AudioManager audio = Shared();
        var music = new AudioStream();
        Set(audio, "MUSIC_PACHI", music);
        var settings = new SettingsManager();
        foreach (string name in new[] { "musicLeft", "musicRight" }) Set(settings, name, new TextureButton());
        Set(settings, "musicNameLabel", new Label());
        Field(typeof(SettingsManager), "instance").SetValue(null, settings);
        var steam = new SteamApiBridge();
        var achievements = new AchievementManager();
        Set(achievements, "SteamApiBridge", steam);
        Add(With(achievements, steam));
        PlayerDataManager.UnlockWorld(1);
        var (rooms, ui, _, worlds) = Rooms();
        WorldController.ChangeWorld(WorldController.SCRATCH);
        var timer = Add(new GameTimer());
        timer.Begin();

        var scenes = new ChangeSceneManager();
        foreach (var (name, value) in new (string, object)[] { ("playerDarts", new PlayerDarts()), ("player", new AnimatedSprite2D()),
            ("worldUi", ui), ("pivot", new Node2D()), ("worldArray", worlds), ("gameTimer", timer), ("bgTexArray", Tex(6)),
            ("roomTransitionSegment", new Sprite2D { Material = new ShaderMaterial() }) })
            Set(scenes, name, value);
        Add(scenes);
        var guard = Add(Guard(1));
        var exit = new GenericExitCoordinator();
        var run = new AnimatedSprite2D();
        var crawl = new AnimatedSprite2D();
        foreach (var (name, value) in new (string, object)[] { ("currentWorld", 1), ("BodyguardAndGoButton", guard),
            ("runAnimFrames", new SpriteFrames()), ("runAnimation", run), ("exitAnim", crawl) })
            Set(exit, name, value);
        Add(With(exit, run, crawl));

        PlayerDataManager.AddCurrency(1, 1_000_000);
        Assert.True(PlayerDataManager.AttemptPurchaseUpgrade((int)UpgradeIndex.ScratchUnlockNext));
        Assert.True(StandIn.Click(guard.goButton));
        Assert.False(ui.Visible);
        long frames = PlayerDataManager.GetTimer();
        Ticks(30);
        Assert.Equal(frames, PlayerDataManager.GetTimer());

        run.EmitSignal("animation_finished");
        Assert.True(crawl.Visible);
        crawl.EmitSignal("animation_finished");
        Tree.ProcessFor(8);
        Assert.Equal(2, PlayerDataManager.GetUnlockedWorlds());
        Assert.Equal(WorldController.PACHI, WorldController.CURRENT_WORLD);
        Assert.True(worlds[2].Visible);
        Assert.False(worlds[1].Visible);
        Assert.True(ui.Visible);
        Assert.Same(music, Get<AudioStreamPlayer>(audio, "musicPlayer").Stream);
        Assert.True(steam.GetAchievement("Ach" + ((int)Achievement.UNLOCK_PACHI + 1)));
        Assert.True(steam.GetAchievement("Ach" + ((int)Achievement.UNLOCK_SCRATCH + 1)));
        frames = PlayerDataManager.GetTimer();
        Ticks(30);
        Assert.Equal(frames + 30, PlayerDataManager.GetTimer());
    }

    private ZenithManager Zenith()
    {
        var info = new ZenithUpgradeInfo
        {
            title = new MaxLengthLabel(), desc = new Label(), maxedElement = new Control(), levelElement = new Control(), levelValue = new SpriteNumberControlNode(),
            divElement = new Control(), maxLevelValue = new SpriteNumberControlNode(), costElement = new Control(), costValue = new SpriteNumberControlNode(),
        };
        Add(With(info, info.title, info.desc, info.maxedElement, info.levelElement, info.levelValue, info.divElement, info.maxLevelValue, info.costElement, info.costValue));
        var zenith = new ZenithManager();
        var buttons = Enumerable.Range(0, 21).Select(_ =>
        {
            var b = new ZenithUpgButton { icon = new Sprite2D(), gemContainer = new Sprite2D(), corePivot = new Node2D(), gemPivot = new Node2D() };
            Set(b, "gemDisplay", new Sprite2D());
            return With(b, b.icon, b.gemContainer, b.corePivot, b.gemPivot, Get<Node>(b, "gemDisplay"));
        }).ToArray();
        var magic = new MagicManager();
        Set(magic, "tutorialPointer", new Node2D { Visible = false });
        Set(magic, "buttonGroupToHide", new Control());
        foreach (var (name, value) in new (string, object)[] { ("gemCountDisplay", new SpriteNumberControlNode()), ("costDisplay", new SpriteNumberControlNode()),
            ("purchaseGemButton", new TextureButton()), ("resetButton", new TextureButton()), ("resetButtonLabel", new Label()),
            ("resetCooldownLabel", new Label()), ("upgButtonArray", buttons), ("upgIcons", Tex(40)), ("upgLocks", Tex(2)), ("gemTex", Tex(6)), ("magicManager", magic) })
        {
            Set(zenith, name, value);
            if (value is Node node and not MagicManager) zenith.AddChild(node);
        }
        return Add(With(zenith, With(new Control(), buttons)));
    }

    [Fact]
    public void ZenithGemsBuyUpgradesUntilTheResetAndItsCooldown()
    {
        StartGame();
        Shared();
        var early = Zenith();
        Tree.Process(0.034);
        Assert.False(GodotObject.IsInstanceValid(early));

        PlayerDataManager.CompleteGame();
        PlayerDataManager.SetDataForGame(false);
        var zenith = Zenith();
        var guy = new ZenithFortuneGuy();
        Set(guy, "button", new TextureButton());
        Set(guy, "zenithUi", zenith);
        Add(With(guy, Get<Node>(guy, "button")));
        var buy = Get<BaseButton>(zenith, "purchaseGemButton");
        var reset = Get<BaseButton>(zenith, "resetButton");
        var buttons = Get<ZenithUpgButton[]>(zenith, "upgButtonArray");
        Assert.True(StandIn.Click(Get<BaseButton>(guy, "button")));
        Assert.True(zenith.Visible);
        Assert.True(buttons[20].Disabled);

        Assert.True(StandIn.Click(buy));
        Assert.Equal(1, PlayerDataManager.GetZenithGemCount());
        Assert.Equal("1i", Shown(Get<SpriteNumberControlNode>(zenith, "gemCountDisplay")));
        Assert.Equal("1,000", Shown(Get<SpriteNumberControlNode>(zenith, "costDisplay")));
        Tree.Process(0.034);
        Assert.True(buy.Disabled);

        Assert.True(StandIn.Click(buttons[0]));
        Assert.True(StandIn.Click(buttons[1]));
        Assert.Equal(1, PlayerDataManager.GetZenithUpgradeLevel(0));
        Assert.Equal(0, PlayerDataManager.GetZenithUpgradeLevel(1));
        Assert.Equal(0, PlayerDataManager.GetZenithGemCount());
        Assert.Equal(2, PlayerDataManager.GetAttribute(AttributeIndex.DARTS_TO_THROW));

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
        var hint = new TutorialPointer();
        Set(hint, "tutorialCounter", TutorialCounter.TUTORIAL_COMPANION_DARTS_A);
        Set(hint, "REVEAL_ON_UPGRADE_INDEX", UpgradeIndex.DartsGattlingGoober);
        Add(hint);
        var pet = new ClickableHelper();
        var pivot = new Node2D();
        foreach (var (name, value) in new (string, object)[] { ("TUTORIAL_COUNTER", TutorialCounter.TUTORIAL_COMPANION_DARTS_A),
            ("button", new TextureButton()), ("pivot", pivot), ("heartToLaunchScene", PackedScene.FromFactory(() => new HelperHeart())) })
            Set(pet, name, value);
        Add(With(pet, pivot, Get<Node>(pet, "button")));
        Assert.False(hint.Visible);

        PlayerDataManager.LevelUp((int)UpgradeIndex.DartsGattlingGoober);
        Assert.True(hint.Visible);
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
