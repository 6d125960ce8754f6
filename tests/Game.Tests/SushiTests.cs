using System;
using System.Linq;
using System.Numerics;
using System.Reflection;
using Godot;
using Xunit;
using Vector2 = Godot.Vector2;

namespace Game.Tests;

public class SushiTests : GameTest, IDisposable
{
    private SushiGridManager grid;
    private FuelManager fuel;
    private GridContainer cells;
    private TextureButton useFuel, changeTier, spin, ghost, confirm;
    private TextureButton[] shakerButtons;
    private Node2D fx;
    private WheelManager wheel;

    private static T Set<T>(T target, params object[] pairs)
    {
        for (int i = 0; i < pairs.Length; i += 2)
        {
            Type type = target.GetType();
            FieldInfo field = null;
            while (field == null) { field = type.GetField((string)pairs[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic); type = type.BaseType; }
            field.SetValue(target, pairs[i + 1]);
        }
        return target;
    }

    private static Texture2D[] Texs(int n) => Enumerable.Range(0, n).Select(_ => (Texture2D)new PlaceholderTexture2D()).ToArray();
    private SpriteNumberControlNode Num(Node parent) => Add(new SpriteNumberControlNode(), parent);
    private T[] Many<T>(int n, Node parent) where T : Node, new() => Enumerable.Range(0, n).Select(_ => Add(new T(), parent)).ToArray();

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

    private BigSushiAnim BigSushi()
    {
        var anim = new BigSushiAnim();
        return Set(anim, "text", Add(new Sprite2D(), anim), "textPivot", Add(new Node2D(), anim), "particleEmitters", new GpuParticles2D[0]);
    }

    /// <summary>The game started with the sushi room unlocked, then the room's nodes as its scene holds them.</summary>
    private void StartRoom(bool newGame = true)
    {
        if (newGame)
        {
            Add(new AudioManager());
            Add(Set(new SpriteNumberManager(), "fontTexArray", Texs(40)));
            StartGame();
            PlayerDataManager.UnlockWorld(3);
        }
        var room = new Node2D();
        var ribbons = Add(new RibbonGainManager(), room);
        Set(ribbons, "numberControlNode", Num(ribbons), "progressBar", Add(new Sprite2D(), ribbons));

        grid = Add(new SushiGridManager(), room);
        fuel = Add(new FuelManager(), room);
        var bonus = Add(new SushiBonusManager(), room);
        var mittens = Add(new MoveMittens(), room);
        var tiers = Add(new DisplayTierButton(), room);
        fx = Add(new Node2D(), room);
        cells = Add(new GridContainer { Position = new Vector2(100, 100), Size = new Vector2(17 * 47, 6 * 47) }, room);
        var moving = Add(new Sprite2D(), room);
        var pools = Many<SpriteNumberPoolNode>(2, room);
        foreach (var pool in pools) Set(pool, "poolParent", Add(new Node2D(), room));
        Set(grid, "nodeParent", cells, "sushiGridNodeScene", PackedScene.FromFactory(Cell), "gridTex", Texs(5), "sushiTex", Texs(70),
            "movingDisplay", moving, "movingDisplaySushi", Add(new Sprite2D(), moving), "movingDisplaySushiFont", Num(moving),
            "ribbonGainManager", ribbons, "sushiBonusManager", bonus, "fuelManager", fuel, "boardFxContainer", fx,
            "perfectoScene", PackedScene.FromFactory(() => new NotifPerfecto()), "nopeScene", PackedScene.FromFactory(() => new NotifNope()),
            "sushiCountDisplay", Num(grid), "numberPoolNodeKnowledge", pools[0], "numberPoolNodeSecret", pools[1],
            "bigSushiScene", PackedScene.FromFactory(BigSushi), "moveMittens", mittens, "displayTierButton", tiers);

        useFuel = Add(new TextureButton(), fuel);
        changeTier = Add(new TextureButton(), fuel);
        Set(fuel, "currentFuelDisplay", Num(fuel), "maxFuelDisplay", Num(fuel), "progressBar", Add(new Sprite2D(), fuel),
            "changeSushiButton", changeTier, "sushiButtonDisplay", Add(new Sprite2D(), fuel), "sushiButtonTierValDisplay", Num(fuel),
            "useFuelButton", useFuel, "fuelButtonGoldSet", Texs(4), "sushiGridManager", grid,
            "fullButtonTex", new PlaceholderTexture2D(), "pressButtonTex", new PlaceholderTexture2D());
        Set(bonus, "nodeParent", Add(new GridContainer(), bonus), "sushiBonusNodeScene", PackedScene.FromFactory(BonusCell),
            "sushiGridManager", grid, "bonusFxContainer", Add(new Node2D(), bonus));
        Set(mittens, "button", Add(new TextureButton(), mittens), "display", Add(new Node2D(), mittens));
        Set(tiers, "button", Add(new TextureButton(), tiers), "sushiGridManager", grid, "fuelManager", fuel);

        var shakers = Add(new ShakerManager(), room);
        var vis = Many<Control>(4, shakers);
        shakerButtons = vis.Select(v => Add(new TextureButton(), v)).ToArray();
        Set(shakers, "shakerVis", vis, "shakerButtons", shakerButtons, "shakerDisplay", vis.Select(v => Add(new Sprite2D(), v)).ToArray(),
            "shakerUseCountDisplay", vis.Select(Num).ToArray(), "sushiGridManager", grid, "greenMultiDisplay", Num(shakers));

        wheel = Add(new WheelManager(), room);
        var helper = Add(new Node2D(), wheel);
        var wheelGroup = Add(new Node2D(), wheel);
        var board = Add(new Control(), wheel);
        spin = Add(new TextureButton(), wheelGroup);
        Set(wheel, "wheelUiVis", Add(new Control(), wheel), "wheelGroup", wheelGroup, "wheelPivot", Add(new Node2D(), wheelGroup),
            "wheelPointer", Add(new Node2D(), wheelGroup), "prizeBoard", board, "prizeBoardConnectionPoint", Add(new Node2D(), board),
            "prizeBoardLabelList", Many<Label>(6, board), "spinButton", spin, "helper", helper, "helperButton", Add(new TextureButton(), helper),
            "boardGroup", Add(new Node2D(), wheel), "fuelManager", fuel, "shakerManager", shakers, "spinCountDisplay", Num(wheelGroup),
            "winBorderArray", Many<TextureRect>(6, board), "closeButton", Add(new TextureButton(), wheelGroup),
            "luckyPopup", Add(new FloatUpAndFadeControl(), wheelGroup));

        var janitor = Add(new Node2D(), room);
        ghost = Add(new TextureButton(), janitor);
        var reset = Add(new ResetUi(), room);
        confirm = Add(new TextureButton(), reset);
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
        var nodes = Enumerable.Range(0, SushiGridManager.TOTAL).Select(_ => new SushiGridNode()).ToArray();
        foreach (var (index, board, sushi) in squares) { nodes[index].boardType = board; nodes[index].sushiType = sushi; }
        PlayerDataManager.SaveSushiGrid(nodes);
    }

    private static int[] Sushi() => Enumerable.Range(0, SushiGridManager.TOTAL).Select(PlayerDataManager.GetSushi).ToArray();

    private void Drag(int from, int to)
    {
        Vector2 Cell(int i) => cells.GlobalPosition + new Vector2(i % 17 * 47 + 20, i / 17 * 47 + 20);
        Tree.Root.WarpMouse(Cell(from));
        Input.ParseInputEvent(new InputEventMouseButton { ButtonIndex = MouseButton.Left, Pressed = true, Position = Cell(from) });
        Tree.Process(0.016);
        Tree.Root.WarpMouse(Cell(to));
        Input.ParseInputEvent(new InputEventMouseButton { ButtonIndex = MouseButton.Left, Pressed = false, Position = Cell(to) });
        Tree.Process(0.016);
    }

    /// <summary>Ticks as Ticks does, eight to a frame, ending up to seven ticks past the count.</summary>
    private void Run(int ticks)
    {
        int end = UpdateCoordinatorNode.instance.frame + ticks;
        while (UpdateCoordinatorNode.instance.frame < end) Tree.Process(8 * 0.033 + 0.001);
    }

    void IDisposable.Dispose()
    {
        WorldController.CURRENT_WORLD = -1;
        Dispose();
    }

    [Fact]
    public void FuelMakesSushiAndAccruesOnTheTicks()
    {
        StartRoom();

        Assert.True(StandIn.Click(useFuel));
        Assert.Equal(BigInteger.Zero, PlayerDataManager.GetFuel());
        Assert.Equal(new[] { 0 }, Sushi().Where(s => s >= 0));
        Assert.True(useFuel.Disabled);

        // A minute of ticks makes the minute's rate, 10 fuel, up to the cap of rate x 1.
        Run(1830);
        Assert.Equal(new BigInteger(10), PlayerDataManager.GetFuel());
        Assert.False(useFuel.Disabled);
        Run(1830);
        Assert.Equal(new BigInteger(10), PlayerDataManager.GetFuel());

        // The tier button does nothing until High Tier Cooking; tier 2 then costs 19, more than 10.
        StandIn.Click(changeTier);
        Assert.False(useFuel.Disabled);
        PlayerDataManager.LevelUp((int)UpgradeIndex.SushiChangeStart);
        StandIn.Click(changeTier);
        Assert.True(useFuel.Disabled);
        StandIn.Click(changeTier);
        Assert.True(StandIn.Click(useFuel));
        Assert.Equal(new[] { 0, 0 }, Sushi().Where(s => s >= 0));
    }
}
