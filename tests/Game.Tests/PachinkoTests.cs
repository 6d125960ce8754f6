/*
 * Drives the pachinko room through its game loop and checks launches, the lever, pin levels,
 * ticket payouts, poker hands, dice bonus boards, the knock, the portal and Bubba, plus the pure
 * scoring functions. Build wires every room node together, levels the requested upgrades, runs
 * BeforeRoom, then adds the root and processes one short frame, so any state the nodes must see
 * when they become ready has to be set through BeforeRoom. Tests then step the loop with Ticks or
 * Until and read results through PlayerDataManager, InPool, Tickets and Saved. Tests that depend
 * on random deals, dice or bounces seed GD first so the run repeats.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Godot;
using Xunit;
using Vector2 = Godot.Vector2;

namespace Game.Tests;

public class PachinkoTests : GameTest
{
    /// <summary>
    /// Placeholder square texture, so nodes that need a texture get one with no image data behind
    /// it.
    /// </summary>
    private static Texture2D Tex(int size = 16) => new PlaceholderTexture2D { Size = new Vector2(size, size) };

    /// <summary>
    /// Reads the count entry of one ball type in the pool's private poolDataArray; the tests treat
    /// it as the balls of that type on the board, 1 right after a launch and 0 once the ball has
    /// landed.
    /// </summary>
    private static int InPool(BallPoolNode pool, int type = 0) => Get<ObjectPool[]>(pool, "poolDataArray")[type].count;

    /// <summary>
    /// Currency index 2, which the landing, portal and Bubba tests wait on as proof that a ball has
    /// paid out.
    /// </summary>
    private static BigInteger Tickets => PlayerDataManager.GetCurrency(2);

    /// <summary>
    /// Handles to the nodes the tests press or read; the M2 fields belong to the red bonus board,
    /// and DiceDisplays is indexed by dice type, as the multiplier test reads it.
    /// </summary>
    private sealed class Room
    {
        public PachinkoData Data, M2Data;
        public PachinkoPinManager Pins;
        public BallPoolNode Pool, M2Pool;
        public SpawnButton Button;
        public SpawnLever Lever;
        public PortalMoveManager Portal;
        public BallSpawnerMain Spawner;
        public BallSpawner M2Spawner;
        public PachinkoController Controller;
        public CardController Cards;
        public MiniGameController Mini;
        public LeftPanelManager Panel;
        public Node2D CardHolder, DiceHolder;
        public Label HandLabel, BestHandLabel;
        public LeftPanelDisplay[] DiceDisplays;
        public Node2D[] PortalDisplays;
    }

    /// <summary>
    /// The string keys must match the display's field names exactly, including multiplierDislpay,
    /// or the child control is not assigned.
    /// </summary>
    private static LeftPanelDisplay PanelDisplay(Node parent) =>
        N<LeftPanelDisplay>(parent, "visControl", N<Control>(parent), "iconDisplay", N<TextureRect>(parent),
            "multiplierDislpay", N<SpriteNumberControlNode>(parent));

    /// <summary>
    /// Runs after the upgrades are levelled and before the root enters the tree, letting a test
    /// seed saved state, such as the lever state, that the room reads when it becomes ready.
    /// </summary>
    private Action BeforeRoom;

    /// <summary>The pachinko room as its scene holds it (the main board, the red bonus board, the
    /// poker pirate, the dice and the left panel), readied in a game that owns the upgrades.</summary>
    private Room Build(params UpgradeIndex[] upgrades)
    {
        Add(new AudioManager());
        Add(N<SpriteNumberManager>(null, "fontTexArray", Textures(48, 16)));
        StartGame();
        PlayerDataManager.UnlockWorld(2);
        var r = new Room();
        var root = new Node2D();
        Node2D Holder() => N<Node2D>(root);

        // Main board: its data, pin manager, setup and ball pool share r.Data and r.Pins, so pin
        // levels and bucket layout agree between setup and landing.
        r.Data = N<PachinkoData>(root);
        r.Pins = N<PachinkoPinManager>(root, "pinTexArray", Textures(20, 16), "pinLvUpArray", Textures(20, 16), "levelUpContainer", Holder());
        var setup = N<PachinkoSetup>(root, "isMainBoard", true, "data", r.Data, "pinManager", r.Pins, "pinTex", Tex(),
            "bucketMainTex", Textures(6, 16), "bucketSideTex", Textures(2, 16), "bucketContainer", Holder());
        r.Pool = N<BallPoolNode>(root, "poolParent", Holder(), "pachinkoData", r.Data, "ballTexture", Textures(10, 16),
            "bounceDuration", 10f, "pinManager", r.Pins);

        // Red bonus board: its own data and setup with bucketReduction 2, and a pool for game
        // index 1 that hands its balls to the vacuum pool when knocked.
        r.M2Data = N<PachinkoData>(root);
        var m2Setup = N<PachinkoSetup>(root, "bucketReduction", 2, "data", r.M2Data, "pinTex", Tex(),
            "bucketMainTex", Textures(6, 16), "bucketSideTex", Textures(2, 16), "bucketContainer", Holder());
        var vacuum = N<BallVacuumPoolNode>(root, "poolParent", Holder(), "gameIndex", 1, "ballTexture", Textures(10, 16));
        r.M2Pool = N<BallPoolNode>(root, "poolParent", Holder(), "pachinkoData", r.M2Data, "ballTexture", Textures(10, 16),
            "bounceDuration", 10f, "gameIndex", 1, "ballVacuumPoolNode", vacuum);
        r.M2Spawner = N<BallSpawner>(root, "ballPoolNode", r.M2Pool, "counterDisplay", N<SpriteNumberControlNode>(root));
        // Pool factory for the other boards; bucket -1 keeps the board's own buckets, any other
        // value overrides the bucket every ball lands in.
        BallPoolNode Pool(PachinkoData data, int game, int bucket = -1) => N<BallPoolNode>(root, "poolParent", Holder(),
            "pachinkoData", data, "ballTexture", Textures(10, 16), "bounceDuration", 10f, "gameIndex", game, "overrideBucket", bucket);
        BallSpawner Spawner(BallPoolNode pool, int offset = 0) => N<BallSpawner>(root, "ballPoolNode", pool, "portalOffset", offset);
        // Game index 2 board: 12 rows with maximumLeft 0.
        var m4Pool = Pool(N<PachinkoData>(root, "rows", 12, "maximumLeft", 0), 2);
        // Five game index 3 boards of 3 rows each, where pool i forces bucket i and balls off the
        // rail are destroyed.
        var m3Pools = Enumerable.Range(0, 5).Select(i => Pool(N<PachinkoData>(root, "rows", 3, "destroyOffRail", true), 3, i)).ToArray();

        var frames = new SpriteFrames();
        // Each button animation gets two frames; press is then made non-looping so it ends instead
        // of repeating.
        foreach (string anim in new[] { "idle_on", "idle_off", "press" }) { frames.AddAnimation(anim); frames.AddFrame(anim, Tex()); frames.AddFrame(anim, Tex()); }
        frames.SetAnimationLoop("press", false);
        r.Button = N<SpawnButton>(root, "buttonDisplay", N<AnimatedSprite2D>(root), "buttonButton", N<TextureButton>(root));
        Get<AnimatedSprite2D>(r.Button, "buttonDisplay").SpriteFrames = frames;
        r.Lever = N<SpawnLever>(root, "leverTopTex", Textures(3, 16), "pivot", Holder(), "leverTopSprite", N<Sprite2D>(root),
            "leverButton", N<TextureButton>(root));
        r.PortalDisplays = new[] { Holder(), Holder() };
        r.Portal = N<PortalMoveManager>(root, "portalButton", N<TextureButton>(root), "portalMoveVis", Holder(),
            "nodeHolder", Holder(), "bar", N<Sprite2D>(root), "nodeTex", Tex(), "mainBoardData", r.Data,
            "portalDisplayArray", r.PortalDisplays);
        r.Spawner = N<BallSpawnerMain>(root, "ballPoolNode", r.Pool, "ballCountDisplay", N<SpriteNumberControlNode>(root),
            "progressBar", N<Sprite2D>(root), "spawnLever", r.Lever, "spawnButton", r.Button, "pinManager", r.Pins,
            "portalMoveManager", r.Portal);

        // Created bare with new because Bubba, the dice and the mini games need it as a field
        // before its own references exist; Set fills it below and it joins the root before the
        // pools receive it.
        r.Controller = new PachinkoController();
        var bubba = N<BubbaBallManager>(root, "controller", r.Controller, "mainBoardData", r.Data, "mainBoardPool", r.Pool,
            "spriteHolderAndStart", Holder(), "ballContainer", Holder(), "bubbaAnim", N<AnimatedSprite2D>(root),
            "piledBalls", new[] { N<Sprite2D>(root), N<Sprite2D>(root), N<Sprite2D>(root) });
        N<PachinkoLevelUpManager>(root, "pokerPirateDisplay", Holder(), "bubbaDisplay", Holder(), "bubbaBallManager", bubba,
            "mainBoardData", r.Data, "mainBoardSetup", setup, "mainBallPool", r.Pool, "ballSpawnerMain", r.Spawner,
            "portalMoveManager", r.Portal);

        r.DiceDisplays = new[] { PanelDisplay(root), PanelDisplay(root), PanelDisplay(root) };
        r.Panel = N<LeftPanelManager>(root, "diceDisplay", r.DiceDisplays, "cardDisplay", PanelDisplay(root),
            "cardDisplayHandLabel", r.BestHandLabel = N<Label>(root));
        r.CardHolder = Holder();
        r.Cards = N<CardController>(root, "cardBacks", Textures(2, 16), "cardFronts", Textures(52, 16), "cardHolder", r.CardHolder,
            "handHolder", Holder(), "pachinkoData", r.Data, "handLabel", r.HandLabel = N<Label>(root),
            "movingCardScene", PackedScene.FromFactory(() => N<CardToHand>(null, "cardFront", new Sprite2D(), "cardBack", new Sprite2D())),
            "leftPanelManager", r.Panel, "ballSpawnerMain", r.Spawner, "handWinContainer", N<FloatUpAndFadeControl>(root),
            "handWinNumDisplay", N<SpriteNumberControlNode>(root));
        r.DiceHolder = Holder();
        var dice = N<DiceController>(root, "diceTextures", Textures(6, 16), "diceFonts", Textures(3, 16), "pachinkoData", r.Data,
            "controller", r.Controller, "diceHolder", r.DiceHolder, "diceContainerScene", PackedScene.FromFactory(() =>
            {
                var d = new DiceContainer { diceButton = new TextureButton(), diceDisplay = new Sprite2D(), diceNumDisplay = new Sprite2D(), trashButton = new TextureButton() };
                foreach (Node child in new Node[] { d.diceButton, d.diceDisplay, d.diceNumDisplay, d.trashButton }) d.AddChild(child);
                return d;
            }));
        SpriteNumberControlNode[] Displays() => new[] { N<SpriteNumberControlNode>(root), N<SpriteNumberControlNode>(root), N<SpriteNumberControlNode>(root) };
        SpriteNumberPoolNode[] NumberPools() => Enumerable.Range(0, 3).Select(_ => N<SpriteNumberPoolNode>(root, "poolParent", Holder())).ToArray();
        r.Mini = N<MiniGameController>(root, "controller", r.Controller, "M2data", r.M2Data, "M2setup", m2Setup,
            "M2ballPoolNode", r.M2Pool, "M2litTexture", Tex(), "m2Spawner", r.M2Spawner, "pointDisplayArray", Displays(),
            "m4BallPoolNode", m4Pool, "m4Spawner", Spawner(m4Pool), "m4ExtraSpawner", Spawner(m4Pool, 2), "m4ExtraPortal", new[] { Holder() },
            "m3BallPoolNodeList", m3Pools, "m3SpawnerList", m3Pools.Select(p => Spawner(p)).ToArray(),
            "m3ActiveElements", m3Pools.Select(_ => Holder()).ToArray(), "m3PortalTopElements", m3Pools.Select(_ => Holder()).ToArray(),
            "multiDisplayArray", Displays(), "numberPoolArray", NumberPools(), "secretNumberPool", NumberPools());

        // Four boards, and only the first starts shown.
        var boards = new[] { N<Board>(root, "isShown", true), N<Board>(root), N<Board>(root), N<Board>(root) };
        Set(r.Controller, "cardController", r.Cards);
        Set(r.Controller, "diceController", dice);
        Set(r.Controller, "miniGameController", r.Mini);
        // Pool order is main board, red bonus board, game index 2 board, then only the first game
        // index 3 pool.
        Set(r.Controller, "ballPoolNodeList", new[] { r.Pool, r.M2Pool, m4Pool, m3Pools[0] });
        Set(r.Controller, "boards", boards);
        Set(r.Controller, "mainNumberPoolNode", N<SpriteNumberPoolNode>(root, "poolParent", Holder()));
        Set(r.Controller, "leftPanelManager", r.Panel);
        Set(r.Controller, "mainBoardData", r.Data);
        root.AddChild(r.Controller);
        // Every pool and the vacuum pool get the finished controller before the root is added.
        foreach (BallPoolNode pool in m3Pools.Append(m4Pool).Append(r.Pool).Append(r.M2Pool)) Set(pool, "controller", r.Controller);
        Set(vacuum, "controller", r.Controller);

        // Order matters: upgrades first, then the test hook, then the root enters the tree so
        // ready code sees both, and one 0.001 s process runs first-frame logic.
        foreach (UpgradeIndex upgrade in upgrades) PlayerDataManager.LevelUp((int)upgrade);
        BeforeRoom?.Invoke();
        Add(root);
        Tree.Process(0.001);
        return r;
    }

    /// <summary>Steps the loop until the condition holds, at most the given ticks.</summary>
    private void Until(Func<bool> done, int maxTicks = 20000)
    {
        // The condition is checked before each tick, so a condition already true costs no tick;
        // after maxTicks ticks the loop stops without checking once more and the assertion fails.
        bool ok = false;
        for (int i = 0; i < maxTicks && !(ok = done()); i++) Ticks(1);
        Assert.True(ok);
    }

    [Fact]
    public void TheButtonTheLeverAndTheBarLaunchAndGenerateBalls()
    {
        // A new game starts with 10 balls, so each launch below is traced by the stock dropping
        // one at a time: 9, 8, 7.
        Room r = Build();
        Assert.False(r.Lever.Visible);

        StandIn.Click(Get<BaseButton>(r.Button, "buttonButton"));
        Ticks(1);
        Assert.Equal(1, InPool(r.Pool));
        Assert.Equal(new BigInteger(9), PlayerDataManager.GetPachiBallCount());

        // The lever stays hidden until its upgrade; one click plus 16 ticks then launches one
        // ball.
        PlayerDataManager.LevelUp((int)UpgradeIndex.PachinkoAutoLever);
        Assert.True(r.Lever.Visible);
        StandIn.Click(Get<BaseButton>(r.Lever, "leverButton"));
        Ticks(16);
        Assert.Equal(new BigInteger(8), PlayerDataManager.GetPachiBallCount());

        // With the super upgrade a second click moves the lever to state 2, which launches again
        // within 7 ticks.
        PlayerDataManager.LevelUp((int)UpgradeIndex.PachinkoSuperAutoLever);
        StandIn.Click(Get<BaseButton>(r.Lever, "leverButton"));
        Assert.Equal(2, PlayerDataManager.GetLeverState());
        Ticks(7);
        Assert.Equal(new BigInteger(7), PlayerDataManager.GetPachiBallCount());

        var display = Get<AnimatedSprite2D>(r.Button, "buttonDisplay");
        // Waits until the stock is empty and the button shows idle_off; the next lever click wraps
        // state 2 back to 0.
        Until(() => PlayerDataManager.GetPachiBallCount() == 0 && display.Animation == "idle_off");
        StandIn.Click(Get<BaseButton>(r.Lever, "leverButton"));
        Assert.Equal(0, PlayerDataManager.GetLeverState());
        // A press with no balls does not register, and the test then waits for one ball to
        // regenerate and the button to return to idle_on.
        StandIn.Click(Get<BaseButton>(r.Button, "buttonButton"));
        Assert.False(r.Button.pressed);
        Until(() => PlayerDataManager.GetPachiBallCount() == 1);
        Assert.Equal("idle_on", display.Animation.ToString());
    }

    [Fact]
    public void TheSavedLeverStateComesBackWithTheLeverUpgrades()
    {
        // Lever state 1 is saved before the room readies, so the lever must restore it: visible,
        // state 1, pivot turned a quarter pi, and launching one ball within 16 ticks on its own.
        BeforeRoom = () => PlayerDataManager.SetLeverState(1);
        Room r = Build(UpgradeIndex.PachinkoAutoLever, UpgradeIndex.PachinkoSuperAutoLever);
        Assert.True(r.Lever.Visible);
        Assert.Equal(1, r.Lever.currentLeverState);
        Assert.Equal(Mathf.Pi / 4, Get<Node2D>(r.Lever, "pivot").Rotation, 5);
        Ticks(16);
        Assert.Equal(new BigInteger(9), PlayerDataManager.GetPachiBallCount());
        // Another press moves the lever to state 2, which launches the next ball within 7 ticks.
        Press(r.Lever, "leverButton");
        Ticks(7);
        Assert.Equal(new BigInteger(8), PlayerDataManager.GetPachiBallCount());
    }

    /// <summary>
    /// Reads the static activeData field by reflection to check per-pin XP that has no public
    /// getter.
    /// </summary>
    private static PlayerData Saved => (PlayerData)Field(typeof(PlayerDataManager), "activeData").GetValue(null);

    /// <summary>
    /// Fails the test when the click reports that it did not go through.
    /// </summary>
    private static void Press(Node owner, string button) => Assert.True(StandIn.Click(Get<BaseButton>(owner, button)));

    [Fact]
    public void ALandedBallLevelsItsPinsPaysTicketsAndSpawnsADie()
    {
        // The two rarity upgrades unlock ball type 2, and adding 90 to the starting 10 gives
        // exactly the 100 it costs, so one type 2 ball launches and the stock ends at 0.
        Room r = Build(UpgradeIndex.PachinkoPegLvlUnlock, UpgradeIndex.PachinkoBallRarity0, UpgradeIndex.PachinkoBallRarity1,
            UpgradeIndex.PachinkoRedDiceUnlock);
        PlayerDataManager.AdjustPachiBallCount(90);
        // Pin 0 sits one XP short of its level, so the single hit from the ball must raise it to
        // level 1 and reset its XP to 0.
        PlayerDataManager.AddPachiPinXP(0, 249);
        PlayerDataManager.UpdateTutCounter(TutorialCounter.TUTORIAL_DICE_SHOW, 9);

        Press(r.Button, "buttonButton");
        Ticks(1);
        Assert.Equal(1, InPool(r.Pool, 2));
        Assert.Equal(BigInteger.Zero, PlayerDataManager.GetPachiBallCount());
        Until(() => InPool(r.Pool, 2) == 0);

        Assert.Equal(1, PlayerDataManager.GetPachiPinLevelArray()[0]);
        BigInteger[] xp = Saved.pachiPinXp;
        // Pins are summed as groups 1–2, 3–5 and 6–9, and each group must hold exactly one XP, one
        // hit per group below the top pin.
        Assert.Equal(new BigInteger[] { 0, 1, 1, 1 }, new[] { xp[0], xp[1] + xp[2], xp[3] + xp[4] + xp[5], xp[6] + xp[7] + xp[8] + xp[9] });
        // The payout must be one of these three amounts, depending on where the ball lands.
        Assert.Contains(Tickets, new BigInteger[] { 101, 172, 292 });
        DiceContainer die = Assert.IsType<DiceContainer>(Assert.Single(r.DiceHolder.GetChildren()));
        // The spawned die keeps its bucket reserved, so no other die can take that bucket.
        Assert.False(BucketReservation.isBucketAvailable(die.bucket));
    }

    [Fact]
    public void APokerHandIsRankedKeptAndPaidInSecondsOfBalls()
    {
        // Seed 9 fixes the deal; each new card is pressed once, tracked in the set, until the
        // controller pauses new cards with a full hand.
        GD.Seed(9);
        Room r = Build(UpgradeIndex.PachinkoPokerPirateUnlock, UpgradeIndex.PachinkoPokerTrack, UpgradeIndex.PachinkoAutoLever);
        PlayerDataManager.AdjustPachiBallCount(100000);
        Press(r.Lever, "leverButton");
        var pressed = new HashSet<Node>();
        Until(() =>
        {
            foreach (Node card in r.CardHolder.GetChildren())
                if (pressed.Add(card)) Press(card, "pressButton");
            return r.Cards.pauseNewCards;
        });
        Press(r.Lever, "leverButton");
        // The hand label shows POKER_HAND_Name followed by the hand's number, which indexes the
        // award table below.
        int hand = int.Parse(r.HandLabel.Text.Replace("POKER_HAND_Name", ""));

        BigInteger before = 0;
        // before is overwritten on every paused tick, so it holds the stock from the last tick
        // before the payout.
        Until(() => { if (r.Cards.pauseNewCards) before = PlayerDataManager.GetPachiBallCount(); return !r.Cards.pauseNewCards; });
        // The award in seconds is divided by 15 and truncated; an award of 90 seconds would give 6
        // balls.
        BigInteger gain = new((int)(CardScore.handAwardSeconds[hand] / 15));
        Assert.Equal(before + gain, PlayerDataManager.GetPachiBallCount());
        // The win popup must show the same amount, formatted by CurrencyManager.
        Assert.Equal(CurrencyManager.GetBigIntForDisplay(gain), Get<string>(Get<SpriteNumberControlNode>(r.Cards, "handWinNumDisplay"), "currentString"));
        // The hand becomes the best hand, the left panel shows its name, and five cards are left
        // for the next deal.
        Assert.Equal(hand, PlayerDataManager.GetBestHand());
        Assert.Equal(r.HandLabel.Text, r.BestHandLabel.Text);
        Assert.Equal(5, r.Cards.cardsLeftToDeal);
    }

    private void StartRedGame(Room r)
    {
        // Tutorial counters are preset so a die appears and the red roll is allowed; the first
        // press starts the roll and the second, 5 ticks later, starts the bonus game.
        PlayerDataManager.UpdateTutCounter(TutorialCounter.TUTORIAL_DICE_SHOW, 9);
        PlayerDataManager.UpdateTutCounter(TutorialCounter.TUTORIAL_DICE_ROLL_RED, 1);
        Press(r.Button, "buttonButton");
        Until(() => r.DiceHolder.GetChildCount() > 0);
        var die = (DiceContainer)r.DiceHolder.GetChild(0);
        Press(die, "diceButton");
        Ticks(5);
        Press(die, "diceButton");
    }

    [Fact]
    public void KnockVacuumsTheBonusBallsBackToThePortal()
    {
        // Seed 4 makes the first die red, and the test waits until bonus balls are in play.
        GD.Seed(4);
        Room r = Build(UpgradeIndex.PachinkoRedDiceUnlock);
        StartRedGame(r);
        Until(() => InPool(r.M2Pool) > 0);
        long stock = r.M2Spawner.ballCount;

        // Press and release of the Knock action: on the next tick the pool is paused and empty,
        // and once it resumes the spawner's stock has grown by one.
        Input.ParseInputEvent(new InputEventAction { Action = "Knock", Pressed = true });
        Input.ParseInputEvent(new InputEventAction { Action = "Knock", Pressed = false });
        Ticks(1);
        Assert.True(r.M2Pool.paused);
        Assert.Equal(0, InPool(r.M2Pool));
        Until(() => !r.M2Pool.paused);
        Assert.Equal(stock + 1, r.M2Spawner.ballCount);
    }

    [Fact]
    public void DraggingThePortalMovesWhereBallsDrop()
    {
        Room r = Build(UpgradeIndex.PachinkoPegLvlUnlock, UpgradeIndex.PachinkoPortalMove);
        var portalButton = Get<BaseButton>(r.Portal, "portalButton");
        // Holding the portal button, warping the mouse to three spacing widths and releasing snaps
        // the portal to position 1, whose display sits half a spacing width in.
        portalButton.ButtonPressed = true;
        Tree.Process(0.001);
        Tree.Root.WarpMouse(new Vector2(r.Data.spacingWidth * 3, 0));
        Tree.Process(0.001);
        portalButton.ButtonPressed = false;
        Tree.Process(0.001);
        Assert.Equal(1, r.Portal.portalPosition);
        Assert.Equal(r.Data.spacingWidth / 2, r.PortalDisplays[0].Position.X);

        // A ball dropped from there gives no XP to pins 0 and 1 and three XP in all, against four
        // in the landing test.
        Press(r.Button, "buttonButton");
        Until(() => r.Pool.IsDone() && Tickets > 0);
        BigInteger[] xp = Saved.pachiPinXp;
        Assert.Equal(BigInteger.Zero, xp[0] + xp[1]);
        Assert.Equal(new BigInteger(3), xp.Aggregate(BigInteger.Zero, (a, b) => a + b));
    }

    [Fact]
    public void BubbaLaunchesFreeBallsOntoTheBoard()
    {
        // Unlocking world 1 after the room is ready lets Bubba throw balls; tickets rise while the
        // stock stays at the starting 10, so those balls cost nothing.
        GD.Seed(5);
        Room r = Build(UpgradeIndex.PachinkoBubbaUnlock);
        PlayerDataManager.UnlockWorld(1);
        Until(() => Tickets > 0);
        Assert.Equal(new BigInteger(10), PlayerDataManager.GetPachiBallCount());
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    [InlineData(2)]
    public void EachDiceColourPlaysItsBonusBoardAndKeepsItsMultiplier(int type)
    {
        GD.Seed(7);
        Room r = Build(UpgradeIndex.PachinkoRedDiceUnlock, UpgradeIndex.PachinkoBlueDiceUnlock, UpgradeIndex.PachinkoGreenDiceUnlock,
            UpgradeIndex.PachinkoPokerPirateUnlock, UpgradeIndex.PachinkoAutoLever, UpgradeIndex.PachinkoSecretShop);
        // The tutorial roll counters lie in colour order, so adding type picks the red, blue or
        // green one.
        PlayerDataManager.UpdateTutCounter(TutorialCounter.TUTORIAL_DICE_ROLL_RED + type, 1);
        PlayerDataManager.AdjustPachiBallCount(100000);
        Press(r.Lever, "leverButton");
        DiceContainer rolling = null;
        Until(() =>
        {
            // Every live card is pressed, and each fresh die is rolled and kept if it has the
            // wanted colour or trashed otherwise; assigning rolling inside the return makes it
            // true.
            foreach (Node card in r.CardHolder.GetChildren().Where(c => !c.IsQueuedForDeletion())) Press(card, "pressButton");
            foreach (DiceContainer die in r.DiceHolder.GetChildren().OfType<DiceContainer>().Where(d => !d.fade))
            {
                Press(die, "diceButton");
                if (die.diceType == type) return (rolling = die) != null;
                Press(die, "trashButton");
            }
            return false;
        });
        // Rolls for 300 frames of 0.034 s; from the fourth frame on the face shown, taken from the
        // sprite's region at 16 px per face, stays within 1 to 6 + 2 × type, so red 1–6, blue 1–8
        // and green 1–10.
        for (int i = 0; i < 300; i++)
        {
            Tree.Process(0.034);
            if (i > 2) Assert.InRange(rolling.diceNumDisplay.RegionRect.Position.X / 16, 1, 6 + 2 * type);
        }
        // Pressing the rolled die starts bonus game type + 1 and stops the main game.
        Press(rolling, "diceButton");
        Assert.False(r.Controller.isMainGameActive());
        Assert.Equal(type + 1, r.Mini.activeGameIndex);

        // After the bonus game ends (index below 0), its points set the saved multiplier shown on
        // that colour's panel display.
        Until(() => r.Mini.activeGameIndex < 0);
        double points = r.Mini.currentPoints;
        Assert.True(points > 0);
        Assert.Equal(PachiCalc.GetMultiFromPoints(points), PlayerDataManager.GetMiniGameMulti(type));
        Assert.Equal(NumberFormat.ThreeDigits(PlayerDataManager.GetMiniGameMulti(type)),
            Get<string>(r.DiceDisplays[type].multiplierDislpay, "currentString"));
        // The secret payout grows with the square of type + 1; for green, points × 9 go to
        // GetSecretVal.
        Assert.Equal(PachiCalc.GetSecretVal(points * (type + 1) * (type + 1)), PlayerDataManager.GetSecretCurrency(2));
        // Four seconds later the main game is active again.
        Tree.ProcessFor(4);
        Assert.True(r.Controller.isMainGameActive());
    }

    [Theory]
    [InlineData(2, 5, 0, 4)]
    [InlineData(3, 99, 1, 89)]
    [InlineData(3, 250, 2, 150)]
    [InlineData(1, 0, -1, 0)]
    public void ALaunchTakesTheBestBallTypeTheStockAffords(int unlocked, int stock, int type, int left)
    {
        // unlocked counts ball types, starting from type 0 alone; stock - 10 offsets the 10 balls
        // a new game starts with, so the stock equals the stock column.
        Room r = Build(new[] { UpgradeIndex.PachinkoBallRarity0, UpgradeIndex.PachinkoBallRarity1 }.Take(unlocked - 1).ToArray());
        PlayerDataManager.AdjustPachiBallCount(stock - 10);
        StandIn.Click(Get<BaseButton>(r.Button, "buttonButton"));
        Ticks(1);
        // Exactly one ball of the chosen type launches and none of any other; rows show costs of
        // 1, 10 and 100 balls, for example 99 balls with three types buys type 1 and leaves 89,
        // and 0 balls launches nothing.
        Assert.Equal(Enumerable.Range(0, 10).Select(t => t == type ? 1 : 0), Enumerable.Range(0, 10).Select(t => InPool(r.Pool, t)));
        Assert.Equal(new BigInteger(left), PlayerDataManager.GetPachiBallCount());
    }

    [Theory]
    [InlineData(CardScore.PokerHands.STRAIGHT_FLUSH, 0, 0, 1, 0, 2, 0, 4, 0, 3, 0)]
    [InlineData(CardScore.PokerHands.ROYAL_FLUSH, 0, 0, 12, 0, 11, 0, 10, 0, 9, 0)]
    [InlineData(CardScore.PokerHands.STRAIGHT, 0, 0, 12, 0, 10, 0, 11, 0, 9, 4)]
    [InlineData(CardScore.PokerHands.STRAIGHT, 2, 0, 4, 1, 6, 0, 5, 0, 3, 4)]
    [InlineData(CardScore.PokerHands.TWO_PAIR, 0, 0, 12, 0, 0, 4, 11, 0, 11, 4)]
    [InlineData(CardScore.PokerHands.FULL_HOUSE, 0, 0, 11, 1, 0, 4, 11, 0, 11, 4)]
    [InlineData(CardScore.PokerHands.FULL_HOUSE, 8, 0, 8, 3, 3, 2, 8, 1, 3, 1)]
    [InlineData(CardScore.PokerHands.FOUR_OF_A_KIND, 8, 0, 8, 1, 1, 0, 8, 2, 8, 3)]
    [InlineData(CardScore.PokerHands.FLUSH, 1, 1, 4, 1, 8, 1, 10, 1, 12, 1)]
    [InlineData(CardScore.PokerHands.THREE_OF_A_KIND, 6, 0, 12, 1, 6, 2, 1, 0, 6, 3)]
    [InlineData(CardScore.PokerHands.ONE_PAIR, 3, 0, 8, 1, 3, 2, 10, 0, 12, 3)]
    [InlineData(CardScore.PokerHands.HIGH_CARD, 0, 0, 1, 1, 2, 2, 3, 0, 12, 3)]
    public void CardScoreRanksTheHand(CardScore.PokerHands expected, params int[] cards)
    {
        // Ten numbers per row give a card value and a suit value for each of five cards, not in
        // order, so the scorer has to sort before ranking.
        CardToHand[] hand = Enumerable.Range(0, 5).Select(i => (CardToHand)TestCard.of((TestHand.Card)cards[2 * i], (TestHand.Suit)cards[2 * i + 1])).ToArray();
        Assert.Equal(expected, CardScore.SortAndCalculateHandScore(hand));
    }

    [Fact]
    public void TheTicketScoreAndTheBonusGameMultiplier()
    {
        StartGame();
        // Each better best hand is accepted and a worse one refused; with a flush saved the score
        // doubles from 19 to 38.
        Assert.Equal(BigInteger.One, PachiCalc.GetScore(0, 0, 0));
        Assert.Equal(new BigInteger(19), PachiCalc.GetScore(1, 10, 1));
        Assert.True(PlayerDataManager.MaybeUpdateBestHand(CardScore.PokerHands.FLUSH));
        Assert.False(PlayerDataManager.MaybeUpdateBestHand(CardScore.PokerHands.ONE_PAIR));
        Assert.Equal(new BigInteger(38), PachiCalc.GetScore(1, 10, 1));
        // A bonus score of 100 saves a multiplier of 1.74 for game 2 and a lower score is refused;
        // 38 × 1.74 = 66.12 gives 66.
        Assert.True(PlayerDataManager.MaybeUpdateMiniGameScores(2, 100));
        Assert.False(PlayerDataManager.MaybeUpdateMiniGameScores(2, 10));
        Assert.Equal(1.74, PlayerDataManager.GetMiniGameMulti(2));
        Assert.Equal(new BigInteger(66), PachiCalc.GetScore(1, 10, 1));

        // Zero points keep the multiplier at 1 and ten points give 1.19.
        Assert.Equal(new[] { 1, 1.19 }, new double[] { 0, 10 }.Select(PachiCalc.GetMultiFromPoints));
    }
}
