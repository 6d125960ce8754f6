/*
 * Tests for the sushi room that build its node tree by hand, wire each manager's private fields,
 * then drive it with button clicks, mouse drags and timed ticks, checking the results through
 * PlayerDataManager. StartRoom sets up audio and sprite numbers, starts the game and unlocks world
 * 3. It then runs a test's setup, which saves levels, a board or pity, and only then builds the
 * room, so the managers read that saved state when the room appears. The tests cover fuel, merges,
 * the save round trip, minute ribbon payouts, the shakers, the wheel, the janitor reset and the
 * tier font offsets.
 */
using System;
using System.Linq;
using System.Numerics;
using System.Reflection;
using Godot;
using Xunit;
using Vector2 = Godot.Vector2;

namespace Game.Tests;

public class SushiTests : GameTest
{
    /// <summary>
    /// The board's cell container; Drag finds a square's screen position from its global position,
    /// using 17 columns of 47 px squares.
    /// </summary>
    private GridContainer cells;
    /// <summary>
    /// Buttons that the tests click or whose Disabled state they check; each is also handed to its
    /// manager in BuildRoom.
    /// </summary>
    private TextureButton useFuel, changeTier, spin, ghost, confirm;
    private TextureButton[] shakerButtons;
    private Node2D fx, room;
    /// <summary>
    /// The wheel's six win borders; a test reads which one is visible to learn where a spin
    /// stopped.
    /// </summary>
    private TextureRect[] borders;

    /// <summary>
    /// Adds a fresh sprite number node under the parent and returns it, so it can be passed
    /// straight into a Set call.
    /// </summary>
    private SpriteNumberControlNode Num(Node parent) => Add(new SpriteNumberControlNode(), parent);
    /// <summary>
    /// Makes n new nodes of type T under the parent, in creation order, so callers can index them.
    /// </summary>
    private T[] Many<T>(int n, Node parent) where T : Node, new() => Enumerable.Range(0, n).Select(_ => Add(new T(), parent)).ToArray();

    /// <summary>
    /// Factory for one board square: each cell the grid manager makes from this scene gets its
    /// sushi sprite, board texture and tier number as children.
    /// </summary>
    private SushiGridNode Cell()
    {
        var cell = new SushiGridNode();
        return Set(cell, "sushiDisplay", Add(new Sprite2D(), cell), "boardDisplay", Add(new TextureRect(), cell), "sushiTierDisplay", Num(cell));
    }

    private SushiBonusNode BonusCell()
    {
        var node = new SushiBonusNode();
        return Set(node, "iconDisplay", Add(new Sprite2D(), node), "lvlTxtDisplay", Add(new TextureRect(), node),
            "lvlValDisplay", Num(node), "perfecto", Add(new TextureRect(), node));
    }

    /// <summary>
    /// The big sushi effect is given an empty emitter array, so it has no particles to drive.
    /// </summary>
    private BigSushiAnim BigSushi()
    {
        var anim = new BigSushiAnim();
        return Set(anim, "text", Add(new Sprite2D(), anim), "textPivot", Add(new Node2D(), anim), "particleEmitters", new GpuParticles2D[0]);
    }

    /// <summary>The game started with the sushi room unlocked, then the room's nodes as its scene holds them.</summary>
    private void StartRoom(Action setup = null)
    {
        // Each private AudioStream[] field on the audio manager gets a one-slot array before the
        // manager is added.
        var audio = new AudioManager();
        foreach (var field in typeof(AudioManager).GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.FieldType == typeof(AudioStream[])))
            field.SetValue(audio, new AudioStream[1]);
        Add(audio);
        Add(Set(new SpriteNumberManager(), "fontTexArray", Textures(40)));
        StartGame();
        // World 3 is the sushi room; the tests read its currency with GetCurrency(3).
        PlayerDataManager.UnlockWorld(3);
        // Setup runs after the game has started but before BuildRoom, so anything it saves is
        // already in place when the managers load.
        setup?.Invoke();
        BuildRoom();
    }

    /// <summary>
    /// Builds the room's node tree and sets every field by name, each name followed by its value.
    /// The room is added last, after all fields are set, and BuildRoom can run again after the old
    /// room is freed.
    /// </summary>
    private void BuildRoom()
    {
        room = new Node2D();
        var ribbons = Add(new RibbonGainManager(), room);
        Set(ribbons, "numberControlNode", Num(ribbons), "progressBar", Add(new Sprite2D(), ribbons));

        var grid = Add(new SushiGridManager(), room);
        var fuel = Add(new FuelManager(), room);
        var bonus = Add(new SushiBonusManager(), room);
        var mittens = Add(new MoveMittens(), room);
        var tiers = Add(new DisplayTierButton(), room);
        fx = Add(new Node2D(), room);
        // A 17 by 6 grid of 47 px squares at (100, 100); Drag uses the same 17 and 47 to find
        // squares.
        cells = Add(new GridContainer { Position = new Vector2(100, 100), Size = new Vector2(17 * 47, 6 * 47) }, room);
        var moving = Add(new Sprite2D(), room);
        // Two number pools, each with its own parent; the first is given to the grid as the
        // knowledge pool and the second as the secret pool.
        var pools = Many<SpriteNumberPoolNode>(2, room);
        foreach (var pool in pools) Set(pool, "poolParent", Add(new Node2D(), room));
        Set(grid, "nodeParent", cells, "sushiGridNodeScene", PackedScene.FromFactory(Cell), "gridTex", Textures(5), "sushiTex", Textures(70),
            "movingDisplay", moving, "movingDisplaySushi", Add(new Sprite2D(), moving), "movingDisplaySushiFont", Num(moving),
            "ribbonGainManager", ribbons, "sushiBonusManager", bonus, "fuelManager", fuel, "boardFxContainer", fx,
            "perfectoScene", PackedScene.FromFactory(() => new NotifPerfecto()), "nopeScene", PackedScene.FromFactory(() => new NotifNope()),
            "sushiCountDisplay", Num(grid), "numberPoolNodeKnowledge", pools[0], "numberPoolNodeSecret", pools[1],
            "bigSushiScene", PackedScene.FromFactory(BigSushi), "moveMittens", mittens, "displayTierButton", tiers);

        // The fuel and tier buttons are children of the fuel manager and are passed to it as
        // useFuelButton and changeSushiButton.
        useFuel = Add(new TextureButton(), fuel);
        changeTier = Add(new TextureButton(), fuel);
        Set(fuel, "currentFuelDisplay", Num(fuel), "maxFuelDisplay", Num(fuel), "progressBar", Add(new Sprite2D(), fuel),
            "changeSushiButton", changeTier, "sushiButtonDisplay", Add(new Sprite2D(), fuel), "sushiButtonTierValDisplay", Num(fuel),
            "useFuelButton", useFuel, "fuelButtonGoldSet", Textures(4), "sushiGridManager", grid,
            "fullButtonTex", new PlaceholderTexture2D(), "pressButtonTex", new PlaceholderTexture2D());
        Set(bonus, "nodeParent", Add(new GridContainer(), bonus), "sushiBonusNodeScene", PackedScene.FromFactory(BonusCell),
            "sushiGridManager", grid, "bonusFxContainer", Add(new Node2D(), bonus));
        Set(mittens, "button", Add(new TextureButton(), mittens), "display", Add(new Node2D(), mittens));
        Set(tiers, "button", Add(new TextureButton(), tiers), "sushiGridManager", grid, "fuelManager", fuel);

        var shakers = Add(new ShakerManager(), room);
        // Four shaker slots, each a Control holding a button, a sprite and a use-count number. The
        // tests' comments show button 0 as salt, 1 as pepper, 2 as melange and 3 as saffron.
        var vis = Many<Control>(4, shakers);
        shakerButtons = vis.Select(v => Add(new TextureButton(), v)).ToArray();
        Set(shakers, "shakerVis", vis, "shakerButtons", shakerButtons, "shakerDisplay", vis.Select(v => Add(new Sprite2D(), v)).ToArray(),
            "shakerUseCountDisplay", vis.Select(Num).ToArray(), "sushiGridManager", grid, "greenMultiDisplay", Num(shakers));

        var wheel = Add(new WheelManager(), room);
        var helper = Add(new Node2D(), wheel);
        var wheelGroup = Add(new Node2D(), wheel);
        var board = Add(new Control(), wheel);
        // The spin button sits in wheelGroup, beside the spin count number, the close button and
        // the lucky popup.
        spin = Add(new TextureButton(), wheelGroup);
        Set(wheel, "wheelUiVis", Add(new Control(), wheel), "wheelGroup", wheelGroup, "wheelPivot", Add(new Node2D(), wheelGroup),
            "wheelPointer", Add(new Node2D(), wheelGroup), "prizeBoard", board, "prizeBoardConnectionPoint", Add(new Node2D(), board),
            "prizeBoardLabelList", Many<Label>(6, board), "spinButton", spin, "helper", helper, "helperButton", Add(new TextureButton(), helper),
            "boardGroup", Add(new Node2D(), wheel), "fuelManager", fuel, "shakerManager", shakers, "spinCountDisplay", Num(wheelGroup),
            "winBorderArray", borders = Many<TextureRect>(6, board), "closeButton", Add(new TextureButton(), wheelGroup),
            "luckyPopup", Add(new FloatUpAndFadeControl(), wheelGroup));

        // The janitor node holds the ghost button and is given to ResetUi as its ghostContainer.
        var janitor = Add(new Node2D(), room);
        ghost = Add(new TextureButton(), janitor);
        var reset = Add(new ResetUi(), room);
        confirm = Add(new TextureButton(), reset);
        // Seven upgrade rows for the reset screen, each with an icon and a level number.
        var upgradeNodes = Many<ResetUiUpgradeNode>(7, reset);
        foreach (var node in upgradeNodes) Set(node, "iconDisplay", Add(new TextureRect(), node), "lvlDisplay", Num(node));
        Set(reset, "ghostContainer", janitor, "ghostButton", ghost, "sushiGridManager", grid, "fuelManager", fuel,
            "resetBonusMini", Num(janitor), "sizer", Add(new Control(), reset), "closeButton", Add(new TextureButton(), reset),
            "resetUiUpgradeNodes", upgradeNodes, "janitorMultiDisplay", Num(reset), "gainRow", Many<Control>(5, reset), "confirmButton", confirm);

        Add(room);
    }

    /// <summary>A board saved before the room opens: each entry is (grid index, board type, sushi tier).</summary>
    private static void SaveBoard(params (int index, int board, int sushi)[] squares)
    {
        // Makes TOTAL fresh nodes; squares not listed keep SushiGridNode's default board and sushi
        // values.
        var nodes = Enumerable.Range(0, SushiGridManager.TOTAL).Select(_ => new SushiGridNode()).ToArray();
        foreach (var (index, board, sushi) in squares) { nodes[index].boardType = board; nodes[index].sushiType = sushi; }
        PlayerDataManager.SaveSushiGrid(nodes);
    }

    private static void Level(params UpgradeIndex[] upgrades)
    {
        // Each entry is one level-up, so listing an upgrade twice raises it two levels.
        foreach (var upgrade in upgrades) PlayerDataManager.LevelUp((int)upgrade);
    }

    /// <summary>
    /// The saved tier of every square in grid order; the tests treat -1 as an empty square.
    /// </summary>
    private static int[] Sushi() => Enumerable.Range(0, SushiGridManager.TOTAL).Select(PlayerDataManager.GetSushi).ToArray();

    private void Drag(int from, int to)
    {
        // Column i % 17 and row i / 17, each 47 px apart, plus 20 px to land inside the square;
        // square 40 is column 6, row 2, so (302, 114) from the grid's origin.
        Vector2 Cell(int i) => cells.GlobalPosition + new Vector2(i % 17 * 47 + 20, i / 17 * 47 + 20);
        Tree.Root.WarpMouse(Cell(from));
        // Presses at the source square and processes a frame before moving, so the grab is seen
        // before the mouse warps to the target and releases.
        Input.ParseInputEvent(new InputEventMouseButton { ButtonIndex = MouseButton.Left, Pressed = true, Position = Cell(from) });
        Tree.Process(0.016);
        Tree.Root.WarpMouse(Cell(to));
        Input.ParseInputEvent(new InputEventMouseButton { ButtonIndex = MouseButton.Left, Pressed = false, Position = Cell(to) });
        Tree.Process(0.016);
    }

    /// <summary>Ticks as Ticks does, eight to a frame, ending up to seven ticks past the count.</summary>
    private void Run(int ticks)
    {
        // Each step advances 8 x 0.033 + 0.001 = 0.265 s; Run(1830) takes about 229 steps and ends
        // 1830 to 1837 ticks later.
        int end = UpdateCoordinatorNode.instance.frame + ticks;
        while (UpdateCoordinatorNode.instance.frame < end) Tree.Process(8 * 0.033 + 0.001);
    }

    [Fact]
    public void FuelMakesSushiAndAccruesOnTheTicks()
    {
        StartRoom();

        // The first use spends all the starting fuel, leaving one tier-0 sushi and a disabled
        // button.
        Assert.True(StandIn.Click(useFuel));
        Assert.Equal(BigInteger.Zero, PlayerDataManager.GetFuel());
        Assert.Equal(new[] { 0 }, Sushi().Where(s => s >= 0));
        Assert.True(useFuel.Disabled);

        // A minute of ticks makes the minute's rate, 10 fuel, up to the cap of rate x 1.
        Run(1830);
        Assert.Equal(new BigInteger(10), PlayerDataManager.GetFuel());
        Assert.False(useFuel.Disabled);
        // A second minute leaves the fuel at 10, because 10 is already the cap.
        Run(1830);
        Assert.Equal(new BigInteger(10), PlayerDataManager.GetFuel());

        // The tier button does nothing until High Tier Cooking; tier 2 then costs 19, more than 10.
        StandIn.Click(changeTier);
        Assert.False(useFuel.Disabled);
        // After the upgrade the first click raises the tier beyond 10 fuel, and the second click
        // brings it back, so the next sushi is again tier 0.
        PlayerDataManager.LevelUp((int)UpgradeIndex.SushiChangeStart);
        StandIn.Click(changeTier);
        Assert.True(useFuel.Disabled);
        StandIn.Click(changeTier);
        Assert.True(StandIn.Click(useFuel));
        Assert.Equal(new[] { 0, 0 }, Sushi().Where(s => s >= 0));
    }

    [Fact]
    public void TheMouseMergesAndMovesSushiAndTheBoardIsReadBack()
    {
        StartRoom(() =>
        {
            // The four saved squares all have board type 0: tiers 2, 2 and 1, then an empty square
            // at index 3.
            Level(UpgradeIndex.SushiBonusTab, UpgradeIndex.SushiKnowledgeSystem, UpgradeIndex.SushiSushiCombo);
            SaveBoard((0, 0, 2), (1, 0, 2), (2, 0, 1), (3, 0, -1));
        });
        WorldController.CURRENT_WORLD = 3;

        // Two tier-3 sushi make a tier 4; the one to the right, a tier 2, combos to a tier 3.
        Drag(0, 1);
        // Stored tiers are one below the tiers shown, so stored 2 + 2 gives 3, and square 2 combos
        // from 1 up to 2.
        Assert.Equal(new[] { -1, 3, 2, -1 }, Sushi()[..4]);
        Assert.Equal(3, PlayerDataManager.GetBestSushi());
        // The new best tier plays one big sushi effect in the board's effect container.
        Assert.Single(fx.GetChildren().OfType<BigSushiAnim>());
        Assert.Equal(1, PlayerDataManager.GetSushiLevel(3));
        Assert.Equal(1, PlayerDataManager.GetSushiLevel(2));
        // Bonuses 1 to 4 (gold, money, tickets, ribbons x1.1) and the knowledge of levels 1.
        Assert.Equal(1.1, PlayerDataManager.GetAttribute(AttributeIndex.DARTS_PERCENT_GOLD), 9);
        // The base multiplier combines a 1% knowledge bonus with the 1.1 bonus: 1.01 x 1.1 =
        // 1.111.
        Assert.Equal((1 + 0.01) * 1.1, PlayerDataManager.GetAttribute(AttributeIndex.SUSHI_BASE_MUL), 9);
        Assert.Equal(1.01, PlayerDataManager.GetAttribute(AttributeIndex.SUSHI_FUEL_MULTI), 9);

        // The sushi moves to the empty square 3; dropping it on square 40, which has no saved
        // board, and dropping square 2 on itself both leave the board unchanged.
        Drag(1, 3);
        Drag(3, 40);
        Drag(2, 2);
        Assert.Equal(new[] { -1, -1, 2, 3 }, Sushi()[..4]);

        // Saves, frees the room, reloads the data and rebuilds, so the cells shown come from the
        // loaded save.
        PlayerDataManager.SaveGame(false);
        room.Free();
        Add(new GameInitializer());
        PlayerDataManager.SetDataForGame(false);
        BuildRoom();
        var read = cells.GetChildren().Cast<SushiGridNode>().Take(5).Select(c => (c.boardType, c.sushiType));
        Assert.Equal(new[] { (0, -1), (0, -1), (0, 2), (0, 3), (-1, -1) }, read);
    }

    [Fact]
    public void RibbonsArePaidEachMinuteAndSpecialSquaresGiveXpAndRedBows()
    {
        // Tier 4 normal (31), tier 3 double (15 x 2), tier 2 knowledge (7), tier 1 secret (3), best 4 squared.
        StartRoom(() => SaveBoard((0, 0, 4), (1, 1, 3), (2, 2, 2), (3, 4, 1)));

        // 1790 ticks pay nothing; the next 20 cross the minute and pay 31 + 30 + 7 + 3 + 16 = 87.
        Run(1790);
        Assert.Equal(BigInteger.Zero, PlayerDataManager.GetCurrency(3));
        Run(20);
        Assert.Equal(new BigInteger(31 + 30 + 7 + 3 + 16), PlayerDataManager.GetCurrency(3));
        // The knowledge square gives XP to its own stored tier 2, and the secret square pays 2
        // secret currency.
        Assert.Equal(1, PlayerDataManager.GetSushiLevel(2));
        Assert.Equal(0, PlayerDataManager.GetSushiLevel(1));
        Assert.Equal(2, PlayerDataManager.GetSecretCurrency(3));
    }

    [Fact]
    public void ShakersUpgradePerfectAndPayAndReturnOnTheirTimer()
    {
        // A fixed seed makes the saffron multiplier repeat from run to run.
        GD.Seed(7);
        StartRoom(() =>
        {
            Level(UpgradeIndex.SushiSaltShaker, UpgradeIndex.SushiPepperShaker, UpgradeIndex.SushiMelangeShaker,
                UpgradeIndex.SushiSaffronShaker, UpgradeIndex.SushiKnowledgeSystem);
            // Forty tier-0 squares on normal boards, then a tier-6 sushi at square 40.
            SaveBoard(Enumerable.Range(0, 40).Select(i => (i, 0, 0)).Append((40, 0, 6)).ToArray());
        });

        // Melange: two minutes of 40 x 1 + 130 + 6 x 6 ribbons.
        Assert.True(StandIn.Click(shakerButtons[2]));
        // 2 x (40 + 130 + 36) = 412 ribbons.
        Assert.Equal(new BigInteger(2 * 206), PlayerDataManager.GetCurrency(3));

        // Salt: every sushi six tiers below the best goes up a tier, each giving 1 XP to tier 2.
        StandIn.Click(shakerButtons[0]);
        Assert.Equal(Enumerable.Repeat(1, 40), Sushi()[..40]);
        Assert.Equal(4, PlayerDataManager.GetSushiLevel(1));
        Assert.Equal(1.04, PlayerDataManager.GetAttribute(AttributeIndex.SUSHI_FUEL_MULTI), 9);

        // Pepper: a perfecto tier doubles its knowledge bonus.
        StandIn.Click(shakerButtons[1]);
        Assert.True(PlayerDataManager.IsPerfecto(1));
        Assert.NotEmpty(fx.GetChildren().OfType<NotifPerfecto>());
        Assert.Equal(1.08, PlayerDataManager.GetAttribute(AttributeIndex.SUSHI_FUEL_MULTI), 9);

        // Saffron: a new ribbon multiplier from 1 to 3.
        StandIn.Click(shakerButtons[3]);
        Assert.InRange(PlayerDataManager.GetGreenShakeMulti(), 1.01, 3);
        // All four shakers show a count of 2 right after their uses.
        Assert.All(Enumerable.Range(0, 4), i => Assert.Equal(2, PlayerDataManager.GetShakerCount(i)));

        // 8990 ticks end at most 8997 ticks later, short of the timer; 10 more cross it and every
        // count becomes 3.
        Run(8990);
        Assert.Equal(2, PlayerDataManager.GetShakerCount(0));
        Run(10);
        Assert.All(Enumerable.Range(0, 4), i => Assert.Equal(3, PlayerDataManager.GetShakerCount(i)));
    }

    [Fact]
    public void TheWheelSpinsToItsPrizeAndPityGivesTheTopPrize()
    {
        // A fixed seed makes the first spin stop on prize 4.
        GD.Seed(3);
        StartRoom(() =>
        {
            Level(UpgradeIndex.SushiWheelUnlock, UpgradeIndex.SushiSaltShaker);
            // 39 misses are saved, so the first spin brings pity to 40 and the second is forced to
            // the top prize.
            for (int i = 0; i < 39; i++) PlayerDataManager.AddWheelPity();
        });
        StandIn.Click(useFuel);

        BigInteger ribbons = PlayerDataManager.GetCurrency(3);
        Assert.True(StandIn.Click(spin));
        Assert.True(spin.Disabled);
        // Twenty frames of 0.034 s let the spin finish and show its border.
        Tree.ProcessFor(20, 0.034);
        Assert.True(borders[4].Visible);
        Assert.Equal(40, PlayerDataManager.GetWheelPity());
        Assert.False(spin.Disabled);
        Assert.Equal(ribbons + 2, PlayerDataManager.GetCurrency(3));

        // Forty spins without the top prize force it.
        Assert.True(StandIn.Click(spin));
        Tree.ProcessFor(20, 0.034);
        Assert.True(borders[0].Visible);
        Assert.True(PlayerDataManager.GetWheelWin(0));
        Assert.Equal(2.0, PlayerDataManager.GetAttribute(AttributeIndex.DARTS_PERCENT_GOLD), 9);

        // Both spins are used up; 260 half-second frames, or 130 s, bring one back and make the
        // button usable again.
        Assert.Equal(0, PlayerDataManager.GetSpinCount());
        Tree.ProcessFor(260, 0.5);
        Assert.Equal(1, PlayerDataManager.GetSpinCount());
        Assert.True(StandIn.Click(spin));
    }

    [Fact]
    public void TheJanitorResetsUpgradesBoardAndFuelForHisMultiplier()
    {
        StartRoom(() =>
        {
            Level(UpgradeIndex.SushiJanitorUnlock, UpgradeIndex.SushiFuelUp1, UpgradeIndex.SushiFuelUp1, UpgradeIndex.SushiFuelUp2,
                UpgradeIndex.SushiFuelCap1, UpgradeIndex.SushiRibbonsUp1);
            PlayerDataManager.MaybeUpdateBestSushi(9);
            // Squares 1 to 3 are board type 3, holding tiers 5 and 1 and an empty square.
            SaveBoard((0, 0, 9), (1, 3, 5), (2, 3, 1), (3, 3, -1));
        });

        Assert.True(StandIn.Click(ghost));
        Assert.True(StandIn.Click(confirm));
        // With a best of 9 the reset gives a janitor multiplier of 1.5.
        Assert.Equal(1.5, PlayerDataManager.GetJanitorMulti(), 9);
        // Upgrade levels after the reset: FuelUp1 falls from 2 to 1, FuelUp2 and FuelCap1 go to 0,
        // and RibbonsUp1 stays at 1.
        Assert.Equal(new long[] { 1, 0, 0, 1 }, new[] { UpgradeIndex.SushiFuelUp1, UpgradeIndex.SushiFuelUp2, UpgradeIndex.SushiFuelCap1,
            UpgradeIndex.SushiRibbonsUp1 }.Select(PlayerDataManager.GetUpgradeLevel));
        // Square 0 is cleared, and the type-3 squares end at tiers 2, 0 and 0, including the one
        // that was empty.
        Assert.Equal(new[] { -1, 2, 0, 0 }, Sushi()[..4]);
        Assert.Equal(BigInteger.Zero, PlayerDataManager.GetFuel());
        Assert.False(confirm.IsVisibleInTree());

        // Opened again, the same best sushi gives no higher multiplier.
        StandIn.Click(ghost);
        // The best sushi has not risen, so the confirm click does nothing.
        Assert.False(StandIn.Click(confirm));
    }

    [Fact]
    public void AFullBoardHasRoomAgainOnceTheJanitorHasCleared()
    {
        StartRoom(() =>
        {
            Level(UpgradeIndex.SushiJanitorUnlock);
            PlayerDataManager.MaybeUpdateBestSushi(9);
            // Only squares 0 and 1 are saved with a board, both filled, so there is no room for a
            // new sushi and the fuel button starts disabled.
            SaveBoard((0, 0, 9), (1, 0, 5));
        });
        Assert.True(useFuel.Disabled);

        Assert.True(StandIn.Click(ghost));
        Assert.True(StandIn.Click(confirm));
        // After the reset, a minute of ticks refills the fuel and the button places a sushi again.
        Run(1830);
        Assert.True(StandIn.Click(useFuel));
    }

    [Theory]
    [InlineData(new[] { -1, 0, 8 }, 0)]
    [InlineData(new[] { 9, 13 }, 1)]
    [InlineData(new[] { 14, 18 }, 2)]
    [InlineData(new[] { 19, 28 }, 3)]
    [InlineData(new[] { 29, 69 }, 4)]
    public void TierFontsStepAtTiers10_15_20And30(int[] tiers, int offset)
    {
        // Stored tiers are one below the tiers shown, so stored 9 is tier 10 and gets offset 1;
        // stored 29 is tier 30 and gets offset 4.
        Assert.All(tiers, tier => Assert.Equal(offset, SushiUtils.GetFontIndexOffset(tier)));
    }
}
