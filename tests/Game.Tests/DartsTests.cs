/*
 * Plays the darts room through its own nodes. BuildRoom builds the scene by hand, fills private
 * fields with Set, adds each node under one room node and then enters the room. The tests then
 * throw with the DartThrow action, move the mouse, click buttons and advance time with Ticks or
 * Wait, and finally read PlayerDataManager and the UI. GD.Seed(7) fixes the random rolls, so
 * results such as the trial's score of 9 repeat on every run. Two tests skip the room and call
 * DartCalc after StartGame alone.
 */
using System;
using System.Linq;
using System.Numerics;
using Godot;
using Xunit;
using Vector2 = Godot.Vector2;

namespace Game.Tests;

public class DartsTests : GameTest
{
    // The darts room as its scene holds it: the player at (537, 480) throws up and right at a
    // board whose face is the plane x = 837.5, 200 px high around y = 334.
    PlayerDarts darts;
    /// <summary>
    /// These fields hold the nodes that tests later move, click or read; only BuildRoom assigns
    /// them, so they stay null in the tests that never call it.
    /// </summary>
    Node2D boardNode;
    GoldRestingPoolNode resting;
    StuckDartPoolNode stuck;
    MagicManager magic;
    GooberWizard wizard;
    TextureButton ribbonPress;
    ShadowRealmManager shadow;
    TrialModeManager trial;
    Node2D shards;
    Control restedMarks;
    Node2D room;

    /// <summary>
    /// A placeholder texture has only a size, 16 by 16 unless given; the board's 25 by 200 target
    /// and the 4 by 2 dividers use other sizes.
    /// </summary>
    static Texture2D Tex(float w = 16, float h = 16) => new PlaceholderTexture2D { Size = new Vector2(w, h) };
    /// <summary>
    /// Builds n nodes of type T, each made by N under parent.
    /// </summary>
    T[] Ns<T>(int n, Node parent = null) where T : Node, new() => Many(n, () => N<T>(parent));

    static AnimatedSprite2D Anim(params string[] names) => new AnimatedSprite2D { SpriteFrames = Frames(names) };

    /// <summary>
    /// Every pool gets the room node as its poolParent, but only a pool given a positive count gets
    /// an itemTexture array of that many 16 px textures. The pool is returned so that calls can be
    /// chained.
    /// </summary>
    T Pool<T>(T pool, int textures) where T : Node
    {
        if (textures > 0) Set(pool, "itemTexture", Textures(textures, 16));
        Set(pool, "poolParent", room);
        return Add(pool, room);
    }

    SpriteNumberControlNode Number() => N<SpriteNumberControlNode>();

    void BuildRoom()
    {
        // The seed is set after StartGame, so rolls drawn from Godot's global generator repeat
        // from run to run.
        StartGame();
        GD.Seed(7);
        Add(new SpriteNumberManager { fontTexArray = Textures(48, 16) });
        Add(new AudioManager());
        room = Add(new Node2D());
        // There are four number pools: the first two give the resting gold its gold and platinum
        // numbers, the third goes to the shadow realm and the fourth to the trials.
        var numbers = Enumerable.Range(0, 4).Select(_ => Pool(new SpriteNumberPoolNode(), 0)).ToArray();
        var falling = Pool(new FallingDartPoolNode(), 10);
        var fading = Pool(new FadingDartPoolNode(), 10);
        // The stuck pool is given the falling pool before it is added, just as the gold pool below
        // is given the resting pool.
        stuck = new StuckDartPoolNode();
        Set(stuck, "fallingDartPoolNode", falling);
        Pool(stuck, 10);
        resting = new GoldRestingPoolNode { numberPoolNode = numbers[0], numberPoolNodePlat = numbers[1] };
        Pool(resting, 7);
        var gold = new GoldFallingPoolNode();
        Set(gold, "goldRestNode", resting);
        Pool(gold, 7);
        var sparkles = new SparklePoolNode { itemTexture = Tex(), material = new ShaderMaterial() };
        Pool(sparkles, 0);

        var bottle = new DartBottle();
        shards = N<Node2D>();
        Set(bottle, "bottleTexArray", Textures(6, 16));
        Set(bottle, "bottle", N<Sprite2D>());
        Set(bottle, "shardContainer", shards);
        Add(bottle, room);

        var rested = new WellRestedManager();
        Set(rested, "wellRestedMarkTex", Tex());
        Set(rested, "wellRestedMarkContainer", restedMarks = N<Control>());
        Add(rested, room);

        // The factory builds the win popup with the skull as its only child, leaving the popup's
        // other three nodes out of its tree.
        shadow = new ShadowRealmManager
        {
            activationButton = N<TextureButton>(room), buttonUiSkeleLabel = Number(), buttonUiMuliLabel = Number(),
            buttonTimerUi = Ns<Control>(1), buttonTimerLabel = N<Label>(), shadowRealmUi = N<Control>(),
            timeLeftDisplay = N<Label>(), levelDisplay = N<Label>(), dpsDisplay = N<Label>(), dmgBlock = N<TextureRect>(),
            displayCurrentHp = Number(), displayMaxHp = Number(), skullTarget = Anim("0", "1", "2", "3", "4", "5"),
            destroySkullTarget = N<Sprite2D>(), regularTarget = N<Node2D>(), stuckDartPoolNode = stuck,
            winPopup = PackedScene.FromFactory(() =>
            {
                var popup = new ShadowRealmWinPopupManager { skull = new Sprite2D(), textContainer = new Node2D(), textContainerSubtitle = new Node2D(), multiLabel = new SpriteNumberControlNode() };
                popup.AddChild(popup.skull);
                return popup;
            }),
        };
        // buttonUi lists the activation button, and it is set after the initializer because an
        // object initializer cannot read the object it is building.
        shadow.buttonUi = new Control[] { shadow.activationButton };
        Add(shadow, room);

        // The magic panel starts hidden, and the wizard test expects a click on the wizard to show
        // it.
        magic = new MagicManager { Visible = false };
        // Nine slot nodes become magic's first children, and each is given one MagicUpgButton;
        // that is why the wizard test finds the first upgrade button at
        // magic.GetChild(0).GetChild(0).
        Node2D[] slots = Ns<Node2D>(9, magic);
        var magicMouse = new ClickableHelper();
        wizard = new GooberWizard { anim = Anim(), button = N<TextureButton>(room), magicUiManager = magic };
        Set(magicMouse, "button", wizard.button);
        Set(magicMouse, "pivot", N<Node2D>());
        Add(magicMouse, room);
        // There are eight locks and lock labels for the nine slots, and polygonArray is empty.
        foreach (var (field, value) in new (string, object)[]
        {
            ("buttonGroupToHide", N<Control>()), ("magicNotifContainer", N<Node2D>(room)), ("magicMouse", magicMouse),
            ("totalLevelDisplay", N<Label>()), ("pointsDisplay", N<Label>()), ("darkSlot", Ns<Sprite2D>(9)),
            ("litSlot", Ns<Sprite2D>(9)), ("buttons", slots.Select(s => N<MagicUpgButton>(s)).ToArray()),
            ("slotNode", slots), ("levelDisplay", Ns<Label>(9)), ("upgradeIcons", Ns<Sprite2D>(9)),
            ("locks", Ns<Sprite2D>(8)), ("lockTextDisplayArray", Ns<Label>(8)), ("xpDisplay", N<Label>()),
            ("xpBar", N<Sprite2D>()), ("xpHat", N<Sprite2D>()), ("upgradeNameDisplayArray", Ns<Label>(9)),
            ("closeButton", N<TextureButton>()), ("polygonArray", new CollisionPolygon2D[0]),
            ("infoboxTitle", N<Label>()), ("infoboxDesc", N<Label>()), ("tutorialPointer", new Node2D { Visible = false }),
            ("magicXpDisplayScene", PackedScene.FromFactory(() =>
            {
                var popup = new FloatUpAndFadeControl();
                popup.AddChild(new TextureRect());
                popup.AddChild(new SpriteNumberControlNode());
                return popup;
            })),
            ("magicLevelDisplayScene", PackedScene.FromFactory(() => new MagicRankUpFx())),
        }) Set(magic, field, value);
        Add(magic, room);
        // The wizard's animation becomes its child before the wizard joins the room.
        wizard.AddChild(wizard.anim);
        Add(wizard, room);
        var ribbon = new RibbonController();
        ribbonPress = N<TextureButton>(room);
        Set(ribbon, "magicManager", magic);
        Set(ribbon, "ribbon", N<Node2D>());
        Set(ribbon, "ribbonPressArea", ribbonPress);
        Add(ribbon, room);

        // The dart pool is wired to every pool and manager that a landing dart can reach, and all
        // of them were built above it.
        var dartPool = new DartPoolNode();
        foreach (var (field, value) in new (string, object)[]
        {
            ("stuckDartPoolNode", stuck), ("fadingDartPoolNode", fading), ("shadowNumberPoolNode", numbers[2]),
            ("trialsNumberPoolNode", numbers[3]), ("goldPoolNode", gold), ("sparklePoolNode", sparkles),
            ("shadowRealmManager", shadow), ("magicManager", magic), ("dartBottle", bottle),
        }) Set(dartPool, field, value);
        Pool(dartPool, 10);

        trial = new TrialModeManager
        {
            activationButton = N<TextureButton>(room), buttonUiMuliLabel = Number(), buttonTimerUi = Ns<Control>(1),
            buttonTimerLabel = N<Label>(), trialModeUi = N<Control>(), endUi = N<Control>(room), throwsLeftContainer = N<HBoxContainer>(),
            throwsLeftReadyTextures = Textures(10, 16), throwsLeftEmptyTextures = Textures(10, 16), currentScoreDisplay = N<Label>(),
            currentBestDisplay = N<Label>(), endScreenFinalScore = N<Label>(), endScreenText = N<MaxLengthLabel>(),
            endMultiDisplay = Number(), stuckDartPoolNode = stuck, dartPoolNode = dartPool, goldFallingPoolNode = gold,
        };
        trial.buttonUi = new Control[] { trial.activationButton };
        // The complete button sits inside the end screen, which is itself a child of the room.
        trial.completeButton = N<TextureButton>((Node)trial.endUi);
        Add(trial, room);

        // The board node sits at (850, 334) and holds a 25 by 200 target, so its face starts 12.5
        // px left of centre, at x = 837.5, and runs from y = 234 to y = 434. Tests move this node
        // to move the whole board.
        boardNode = N<Node2D>(room);
        boardNode.Position = new Vector2(850, 334);
        var board = new DartManager();
        // One factory serves both the board-block scene and the divider scene, so each instance is
        // a bare Sprite2D.
        PackedScene sprite = PackedScene.FromFactory(() => new Sprite2D());
        foreach (var (field, value) in new (string, object)[]
        {
            ("blockTexArray", Textures(3, 16)), ("divTexArray", new[] { Tex(4, 2), Tex(4, 2) }),
            ("targetContainer", Add(new Sprite2D { Texture = Tex(25, 200) }, boardNode)), ("targetContainerNodeReal", boardNode),
            ("dartBoardScene", sprite), ("dartDividerScene", sprite), ("dartPoolNode", dartPool),
            ("stuckDartPool", stuck), ("modeButtonGroup", N<Control>()),
        }) Set(board, field, value);
        Add(board, room);

        var gunnerAnim = Anim("gold");
        // The gunner stands where the player does, at (537, 480).
        var gunner = new GatlingGoober
        {
            dartPoolNode = dartPool, anim = gunnerAnim, dartSpawnPtA = new Node2D(), dartSpawnPtB = new Node2D(),
            dartFireRateDisplay = new Label(), button = new TextureButton(), Position = new Vector2(537, 480),
        };
        gunner.AddChild(gunnerAnim);
        Add(gunner, room);

        darts = new PlayerDarts();
        var anchor = N<Node2D>();
        foreach (var (field, value) in new (string, object)[]
        {
            ("playerAnim", Anim("dart_aim", "dartA", "dartB", "dartC")), ("dartAnchor", anchor),
            ("dartSpawnPt", N<Node2D>(anchor)), ("dartArm", N<Sprite2D>()), ("dartWorld", board),
            ("playerRoot", new Node2D { Position = new Vector2(537, 480) }),
        }) Set(darts, field, value);
        Add(darts, room);
        Add(new DartTexDB
        {
            dartTexArray = Textures(100, 16), dartArmArray = Textures(10, 16), dartPoolNode = dartPool, stuckDartPoolNode = stuck,
            fadingDartPoolNode = fading, fallingDartPoolNode = falling, trialModeManager = trial,
        }, room);

        // What WorldController does when the darts room is shown.
        EnterRoom(WorldController.DARTS);
        // One tick lets the room's nodes run once before any test acts.
        Ticks(1);
    }

    void EnterRoom(int world)
    {
        // CURRENT_WORLD is set first; then the player is switched on only for the darts room and
        // reset only there.
        WorldController.CURRENT_WORLD = world;
        darts.setActiveStatus(world == WorldController.DARTS);
        if (world == WorldController.DARTS) darts.Reset();
    }

    /// <summary>Like Ticks, but in slow frames of 8 ticks, as after a stall.</summary>
    void Wait(int ticks)
    {
        // Frames of 8 ticks (8 x 0.033 s) run while more than 8 ticks remain, and single ticks
        // finish the wait. For 20 ticks that is two slow frames and then Ticks(4); a wait of 8
        // ticks or fewer uses Ticks alone.
        int end = UpdateCoordinatorNode.instance.frame + ticks;
        while (UpdateCoordinatorNode.instance.frame < end - 8) Tree.Process(8 * 0.033);
        Ticks(end - UpdateCoordinatorNode.instance.frame);
    }

    /// <summary>
    /// The throw is a pressed DartThrow action event fed to the input system.
    /// </summary>
    static void Throw() => Input.ParseInputEvent(new InputEventAction { Action = "DartThrow", Pressed = true });

    void ThrowAndWait(int ticks = 100)
    {
        Throw();
        Ticks(ticks);
    }

    /// <summary>The mouse passes along the floor over the resting gold, one tick a step.</summary>
    void Sweep()
    {
        // The mouse takes 25 steps, from x = 360 to x = 840 in 20 px steps, at the floor height y
        // = 510, with one tick per step; it is then parked at the origin.
        for (int x = 360; x < 856; x += 20)
        {
            Tree.Root.WarpMouse(new Vector2(x, 510));
            Ticks(1);
        }
        Tree.Root.WarpMouse(Vector2.Zero);
    }

    [Fact]
    public void AThrownDartHitsTheBoardAndItsGoldComesToRest()
    {
        BuildRoom();

        Ticks(100);
        // Without a throw, 100 ticks leave no gold on the ground.
        Assert.False(resting.HasGoldOnGround());
        ThrowAndWait();

        Assert.True(resting.HasGoldOnGround());
        // The hit leaves the bottle at zero and pays nothing yet, because gold resting on the
        // ground is only paid once it is swept.
        Assert.Equal(0, PlayerDataManager.GetBottle());
        Assert.Equal(BigInteger.Zero, PlayerDataManager.GetCurrency(0));
        Level(UpgradeIndex.DartsFlightsOfFancy);
        // Exactly one dart stays stuck, counted across all of the stuck pool's pools.
        Assert.Equal(1, Get<FixedObjectPool[]>(stuck, "poolDataArray").Sum(pool => pool.count));
    }

    static void Level(UpgradeIndex upgrade, int times = 1)
    {
        for (int i = 0; i < times; i++) PlayerDataManager.LevelUp((int)upgrade);
    }

    /// <summary>What a sprite-number label of font 0 shows, read back from its glyphs' places.</summary>
    static string Shown(SpriteNumberControlNode label) => string.Concat(label.rectNodes.Where(r => r.Visible)
        .Select(r => (int)r.RegionRect.Position.X).Select(x => x < 180 ? (char)('0' + x / 18) : ".KMBTE,"[Array.IndexOf(new[] { 180, 189, 210, 234, 253, 276, 294 }, x)]));

    [Fact]
    public void AMissHitsTheBottle()
    {
        BuildRoom();
        // Lifted 2000 px above the screen, the board cannot be hit, so the dart lands on the
        // bottle, which counts once and leaves shards.
        boardNode.Position = new Vector2(850, -2000);

        ThrowAndWait();

        Assert.Equal(1, PlayerDataManager.GetBottle());
        Assert.NotEmpty(shards.GetChildren());
        Assert.False(resting.HasGoldOnGround());
    }

    [Theory]
    [InlineData(UpgradeIndex.DartsAutoThrow)]
    [InlineData(UpgradeIndex.DartsGattlingGoober)]
    public void AutoThrowAndTheGunnerThrowWithoutAClick(UpgradeIndex helper)
    {
        // Each helper, on its own, throws within 100 ticks of being bought, whereas the same 100
        // ticks without it left the ground empty.
        BuildRoom();
        Ticks(100);
        Assert.False(resting.HasGoldOnGround());

        Level(helper);
        Ticks(100);

        Assert.True(resting.HasGoldOnGround());
    }

    [Fact]
    public void SweepingTheRestingGoldAndPlatinumPaysThem()
    {
        BuildRoom();
        ThrowAndWait();
        // Trial mode and the secret shop are unlocked, and one tick passes before the trial button
        // is clicked, so the second throw, made during a trial, leaves the platinum that the sweep
        // pays as secret currency.
        Level(UpgradeIndex.DartsTrialMode);
        Level(UpgradeIndex.DartsSecretShop);
        Ticks(1);
        StandIn.Click(trial.activationButton);
        ThrowAndWait();

        Sweep();

        Assert.False(resting.HasGoldOnGround());
        Assert.Equal(new BigInteger(1), PlayerDataManager.GetCurrency(0));
        Assert.Equal(new BigInteger(1), PlayerDataManager.GetSecretCurrency(0));
    }

    [Theory]
    [InlineData(WorldController.DARTS, 0)]
    [InlineData(WorldController.SCRATCH, 144 - 129)]
    public void AwayFromDartsCoinsPastTheFirst129PayThemselves(int world, int paid)
    {
        BuildRoom();
        EnterRoom(world);
        Level(UpgradeIndex.DartsGattlingGoober);
        // The gunner, with 65 levels of faster machinery, throws on its own for 900 ticks (6 x 140
        // + 60). In the darts room nothing is paid; away from it, the expected 144 - 129 = 15 is
        // the payment when 144 coins land and only the first 129 may rest.
        Level(UpgradeIndex.DartsEvenFasterMachinery, 65);

        Ticks(6 * 140 + 60);

        Assert.Equal(new BigInteger(paid), PlayerDataManager.GetCurrency(0));
    }

    [Fact]
    public void TheWizardsMagicIsBoughtWithPointsRankedUpByXpAndReset()
    {
        BuildRoom();
        Level(UpgradeIndex.DartsMagicGoober);
        Ticks(1);
        Assert.True(StandIn.Click(wizard.button));
        Assert.True(magic.Visible);

        // The first slot's button is held for one Process call of 0.034 s and then released, as a
        // press would be.
        var fireDarts = (MagicUpgButton)magic.GetChild(0).GetChild(0);
        fireDarts.ButtonPressed = true;
        Tree.Process(0.034);
        fireDarts.ButtonPressed = false;
        Assert.Equal(1, PlayerDataManager.GetMagicUpgLevel(MagicUpgIndex.MagicFireDarts));
        Assert.Equal(0, PlayerDataManager.GetMagicPoints());
        Assert.True(fireDarts.Disabled);

        // Throws go on, up to 100 of them, until the rank reaches 2, which brings one new point.
        for (int i = 0; i < 100 && PlayerDataManager.GetMagicRank() == 1; i++) ThrowAndWait(75);
        Assert.Equal(2, PlayerDataManager.GetMagicRank());
        Assert.Equal(1, PlayerDataManager.GetMagicPoints());

        // The ribbon resets magic: the level goes back to 0, the spent point comes back alongside
        // the new one for a total of 2, and the fire-effect attribute falls back to 0.
        StandIn.Click(ribbonPress);
        Assert.Equal(0, PlayerDataManager.GetMagicUpgLevel(MagicUpgIndex.MagicFireDarts));
        Assert.Equal(2, PlayerDataManager.GetMagicPoints());
        Assert.Equal(0, PlayerDataManager.GetAttribute(AttributeIndex.DARTS_FIRE_EFFECT));
    }

    [Fact]
    public void TheShadowRealmTakesHitsAsDamageAKillAddsASkeletonThenItCoolsDown()
    {
        BuildRoom();
        Level(UpgradeIndex.DartsShadowRealm);
        Level(UpgradeIndex.DartsWellRested, 10);
        Level(UpgradeIndex.DartsMultiThrow, 4);
        Level(UpgradeIndex.DartsQuickThrow, 3);
        for (int i = 0; i < 40; i++) PlayerDataManager.AddWellRestedMark();
        Ticks(1);
        Assert.True(StandIn.Click(shadow.activationButton));
        Assert.Equal(DartModeControl.MODE_SR, DartModeControl.currentMode);
        Assert.False(trial.activationButton.Visible);
        Assert.Equal("1,000", Shown(shadow.displayCurrentHp));

        ThrowAndWait(30);
        // One throw takes 5 x 41 = 205 hit points, leaving 795, which shows without the thousands
        // comma that 1,000 had.
        Assert.Equal((1000 - 5 * 41).ToString(), Shown(shadow.displayCurrentHp));
        // Nine more throws finish the skull, which gives one skeleton at a 1.5 multiplier and
        // returns the mode to regular.
        for (int i = 0; i < 9; i++) ThrowAndWait(30);

        Assert.Equal(1, PlayerDataManager.GetSkeletons());
        Assert.Equal(1.5, PlayerDataManager.GetSkeletonMulti());
        Assert.Equal(DartModeControl.MODE_REG, DartModeControl.currentMode);
        Assert.True(shadow.activationButton.Disabled);
        // The cooldown shows 600 and lasts 30 x 600 ticks, which at 30 ticks a second is ten
        // minutes; 10 ticks before its end the button is still disabled.
        Assert.Equal("600", shadow.buttonTimerLabel.Text);
        Wait(30 * 600 - 10);
        Assert.True(shadow.activationButton.Disabled);
        Wait(10);
        Assert.False(shadow.activationButton.Disabled);
    }

    [Fact]
    public void WellRestedMarksComeEveryFiveMinutesAndBoostTheNextShadowRealm()
    {
        BuildRoom();
        Level(UpgradeIndex.DartsWellRested, 10);
        Level(UpgradeIndex.DartsShadowRealm);

        // Five minutes at 30 ticks a second is 9,000 ticks. One tick short of that there is no
        // mark, and the 9,000th tick brings the first one, shown by the first mark node only.
        Wait(30 * 300 - 1);
        Assert.Equal(0, PlayerDataManager.GetWellRestedMarks());
        Ticks(1);
        Assert.Equal(1, PlayerDataManager.GetWellRestedMarks());
        Assert.True(((CanvasItem)restedMarks.GetChild(0)).Visible);
        Assert.False(((CanvasItem)restedMarks.GetChild(1)).Visible);

        // Opening the shadow realm uses up the stored mark and hides its node again.
        StandIn.Click(shadow.activationButton);
        Assert.Equal(0, PlayerDataManager.GetWellRestedMarks());
        Assert.False(((CanvasItem)restedMarks.GetChild(0)).Visible);
    }

    /// <summary>
    /// With the board in place, nine throws score 9 and win a 1.09 trial multiplier; with the board
    /// lifted out of reach, nothing scores, the trial fails and the multiplier stays at 1.0.
    /// </summary>
    [Theory]
    [InlineData(334, "9", "TRIAL_TEXT_WIN", 1.09)]
    [InlineData(-2000, "0", "TRIAL_TEXT_FAIL", 1.0)]
    public void ATrialOfNineThrowsKeepsAHigherMultiplierThenCoolsDownForFiveMinutes(int boardY, string score, string text, double multi)
    {
        BuildRoom();
        boardNode.Position = new Vector2(850, boardY);
        Level(UpgradeIndex.DartsTrialMode);
        Ticks(1);
        Assert.True(StandIn.Click(trial.activationButton));
        Assert.Equal(DartModeControl.MODE_TR, DartModeControl.currentMode);

        // The throw is pressed ten times, one more than the trial's nine throws, with 75 ticks
        // after each press.
        for (int i = 0; i < 10; i++) ThrowAndWait(75);

        Assert.Equal(score, trial.currentScoreDisplay.Text);
        Assert.Equal(text, trial.endScreenText.Text);
        // The multiplier is compared to 9 decimal places; the end screen shows it with two
        // decimals, as "1.09" or "1.00".
        Assert.Equal(multi, PlayerDataManager.GetTrialMulti(), 9);
        Assert.Equal(multi.ToString("0.00"), Shown(trial.endMultiDisplay));
        // Gold rests on the floor only when a throw scored.
        Assert.Equal(score != "0", resting.HasGoldOnGround());
        Assert.True(StandIn.Click(trial.completeButton));
        Assert.Equal(DartModeControl.MODE_REG, DartModeControl.currentMode);
        Assert.True(trial.activationButton.Disabled);
        // The trial cooldown is five minutes, 9,000 ticks, which is half the shadow realm's.
        Wait(30 * 300 - 10);
        Assert.True(trial.activationButton.Disabled);
        Wait(10);
        Assert.False(trial.activationButton.Disabled);
    }

    [Fact]
    public void AHitIsWorthItsUpgradesAndMultipliersRoundedUpToAtLeastOneGold()
    {
        StartGame();
        // The score is rounded up and is never below one: 0.25 gives 1, and 1.5 cubed, 3.375,
        // gives 4.
        Assert.Equal(new BigInteger(1), DartCalc.GetScore(0.25));
        Assert.Equal(new BigInteger(4), DartCalc.GetScore(Math.Pow(1.5, 3)));

        Level(UpgradeIndex.DartsMegaNuggets, 2);
        Level(UpgradeIndex.DartsFlightsOfFancy, 3);
        Level(UpgradeIndex.DartsYeOldeShopBonus);
        PlayerDataManager.AddSkeleton();
        PlayerDataManager.AddSkeleton();
        PlayerDataManager.MaybeUpdateTrialMulti(1.5);
        // 3 base gold x2 (hit) x2.5 (flight 3) x1.06 (6 shop levels) x2 (skeletons) x1.5 (trial)
        Assert.Equal(new BigInteger(48), DartCalc.GetScore(2));
    }

    [Fact]
    public void ADartsDamageAddsArcaneThenScalesByRankStudiesPoisonAndMarks()
    {
        StartGame();
        var realm = new ShadowRealmManager();
        // With no upgrades, poison or marks, a hit deals 1.
        Assert.Equal(1, DartCalc.GetDmg(realm, 0));

        Level(UpgradeIndex.DartsDamageStudies, 50);
        Level(UpgradeIndex.DartsWellRested, 5);
        realm.AddPoison(50);
        realm.activeMarks = 2;
        // (1 + 3) x1.5 (rank 1 x 0.5) x1.5 (poison) x2 (two marks of 0.5)
        Assert.Equal(18, DartCalc.GetDmg(realm, 3));
    }

    [Fact]
    public void OnlyOneDartModeRunsAtATime()
    {
        BuildRoom();

        // Activating a mode while another one runs is ignored: the shadow realm keeps running and
        // the trial UI stays hidden. After DeactivateModes, the reverse order leaves the trial in
        // charge.
        DartModeControl.ActivateShadowMode();
        DartModeControl.ActivateTrialMode();
        Assert.Equal(DartModeControl.MODE_SR, DartModeControl.currentMode);
        Assert.False(trial.trialModeUi.Visible);

        DartModeControl.DeactivateModes();
        Assert.False(shadow.shadowRealmUi.Visible);
        DartModeControl.ActivateTrialMode();
        DartModeControl.ActivateShadowMode();
        Assert.Equal(DartModeControl.MODE_TR, DartModeControl.currentMode);
        Assert.False(shadow.shadowRealmUi.Visible);
    }

    [Fact]
    public void EachSuperBullseyeAddsASmallerRingInsideTheBoard()
    {
        BuildRoom();
        Level(UpgradeIndex.DartsSuperBullseye, 2);

        // RingAt picks a point on the face at x = 837.5, a given fraction of the board's 100 px
        // half-height away from its centre at y = 334. A fraction of 0.1 lands in the inner ring
        // 2, -0.3 in ring 1, 0.9 on the board but outside both rings, and 1.1 off the board.
        long RingAt(float fraction) => DartManager.instance.GetBullseyeHit(new Vector2(837.5f, 334 + 100 * fraction), 0);
        Assert.Equal(2, RingAt(0.1f));
        Assert.Equal(1, RingAt(-0.3f));
        Assert.Equal(0, RingAt(0.9f));
        Assert.Equal(-1, RingAt(1.1f));
    }
}
