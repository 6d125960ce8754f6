/*
 * Builds the scratch room from its nodes, buys tickets with button clicks, scratches them with
 * synthetic mouse presses and checks payouts, ticket XP and levels, stock and restock, jackpots,
 * the accountant, auto scratch and the pure calculation functions. OpenRoom fills the shared
 * fields, and each ticket scene the room instantiates runs TicketScene, which replaces controller,
 * so controller always refers to the newest ticket's controller. ScratchTicket uses that
 * controller's tile lists to press every spot until the ticket is over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Godot;
using Xunit;
using Vector2 = Godot.Vector2;

namespace Game.Tests;

public class ScratchTests : GameTest
{
    private ScratchWorld world;
    private Node2D ticketContainer;
    private BaseButton[] ticketButtons;
    private ScratchTicketButtonDisplay[] displays;
    private ScratchController controller;

    private static PackedScene Scene(Func<Node> make) => PackedScene.FromFactory(make);

    /// <summary>A ticket scene: the game mode, its controller (groups, mask viewport) and the ticket's rules.</summary>
    private ScratchGameMode TicketScene(int type)
    {
        var mode = new ScratchGameMode();
        // Overwritten on every instantiation, which is how the tests reach the ticket just bought.
        controller = new ScratchController();
        var viewport = new SubViewport();
        var hidden = new CanvasGroup { Material = new ShaderMaterial() };
        hidden.AddChild(new Sprite2D());
        var background = new NinePatchRect { Material = new ShaderMaterial() };
        var mask = Fill(new ScratchActiveElementsDraw());
        var brush = Fill(new ScratchBrushDraw());
        var prev = new Sprite2D();
        foreach (Node n in new Node[] { mask, prev, brush }) viewport.AddChild(n);
        foreach (Node n in new Node[] { background, hidden, viewport }) controller.AddChild(n);
        Fill(controller, "subViewport", viewport, "activeElementsMask", mask, "drawMask", brush, "prevDraw", prev,
            "background", background, "hiddenGroup", hidden, "scratchGameMode", mode);
        // Ticket types 1 and 2 need hit and block popup scenes; 0 and 3 have their own classes,
        // and any other type gets ticket E.
        GameTicketInterface ticket = type switch
        {
            0 => new GameTicketA(),
            1 => Fill(new GameTicketB(), "hitPopupScene", Scene(() => Fill(new HitPopup())), "blockPopupScene", Scene(() => new Node2D())),
            2 => Fill(new GameTicketC(), "hitPopupScene", Scene(() => Fill(new HitPopup())), "blockPopupScene", Scene(() => new Node2D())),
            3 => new GameTicketD(),
            _ => new GameTicketE(),
        };
        mode.AddChild(controller);
        mode.AddChild(Fill(ticket));
        // Only type 2 uses unique row shapes, only type 3 multi-tile elements with a tall texture,
        // and only type 4 activates every element.
        return Fill(mode, "ticketType", type, "scratchController", controller, "gameTicket", ticket, "TILE_SIZE", 64,
            "MARGIN_TOP", 40, "MARGIN_SIDE", 20, "MARGIN_BOTTOM", 20, "uniqueRowShapes", type == 2, "multiTile", type == 3,
            "activateAll", type == 4, "regElement", type == 3 ? new Texture2D[] { new PlaceholderTexture2D { Size = new Vector2(60, 290) } } : null);
    }

    /// <summary>The scratch room as its scene holds it, after the given upgrades were bought.</summary>
    private void OpenRoom(params UpgradeIndex[] upgrades)
    {
        StartGame();
        foreach (UpgradeIndex upgrade in upgrades) PlayerDataManager.LevelUp((int)upgrade);
        Add(Fill(new SpriteNumberManager()));
        Add(Fill(new AudioManager()));
        Add(new SlowCurrencyAdder());
        Add(new TicketCompleteManager());
        Add(Fill(new ScratchUiDisplay()));
        world = new ScratchWorld();
        ticketContainer = new Node2D();
        ticketButtons = new BaseButton[5];
        displays = new ScratchTicketButtonDisplay[5];
        // Buttons and displays are indexed 0–4, matching the ticket types and the ticketIndex each
        // display gets.
        for (int i = 0; i < 5; i++)
        {
            world.AddChild(ticketButtons[i] = new TextureButton());
            world.AddChild(displays[i] = Fill(new ScratchTicketButtonDisplay(), "ticketIndex", i, "parentButton", ticketButtons[i],
                "levelUpScene", Scene(() => new ScratchLevelUpFx())));
        }
        var accountant = Fill(new AccountantUiManager());
        var abacus = Fill(new AbbacusUiManager());
        foreach (Node n in new Node[] { ticketContainer, accountant, abacus }) world.AddChild(n);
        // Each factory calls TicketScene(i) when the room instantiates it, not here.
        var ticketScenes = Enumerable.Range(0, 5).Select(i => Scene(() => TicketScene(i))).ToArray();
        Add(Fill(world, "ticketButtons", ticketButtons, "ticketButtonDisplays", displays, "ticketContainer", ticketContainer,
            "ticketScenes", ticketScenes, "frogAccountantUi", accountant, "frogAbbacusUi", abacus,
            "miniCurrencyScene", Scene(() => Fill(new MiniCurrencyPopup())), "bigWinScene", Scene(() => Fill(new BigWinAnim())),
            "jackpotWinScene", Scene(() => Fill(new JackpotAnim()))));
    }

    private void Press(Vector2 at)
    {
        // A press followed by a release at the same point, sent as real input events.
        foreach (bool pressed in new[] { true, false })
            Input.ParseInputEvent(new InputEventMouseButton { ButtonIndex = MouseButton.Left, Pressed = pressed, Position = at });
    }

    /// <summary>Presses the mouse on each tile (once to pick it, then on each of its spots) until the ticket ends.</summary>
    private void ScratchTicket()
    {
        Tree.ProcessFor(0.1);
        // Snapshots every tile's centres from the remaining, hidden and current lists before
        // pressing, since scratching changes those lists.
        var tiles = controller.remainingElementPosList.Concat(controller.notVisibleElementPosList)
            .Concat(Get<List<ScratchController.ElementData>>(controller, "currentElement"))
            .Where(e => e != null).Where(e => e != null).Select(e => e.centers.ToList()).ToList();
        // Up to 10 passes, ending early only between passes once the game is over.
        for (int pass = 0; pass < 10 && !controller.gameOver; pass++)
            foreach (List<Vector2> spots in tiles)
                foreach (Vector2 spot in spots.Prepend(spots[0])) Press(controller.GlobalPosition + spot);
        Assert.True(controller.gameOver);
        // Six seconds let the end-of-ticket payout and removal finish, so the ticket container is
        // empty afterwards.
        Tree.ProcessFor(6);
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    [InlineData(2)]
    [InlineData(3)]
    [InlineData(4)]
    public void ATicketIsBoughtScratchedAndPaid(int ticket)
    {
        GD.Seed(1);
        OpenRoom(UpgradeIndex.ScratchAbbacus, UpgradeIndex.ScratchUnlockGreenTicket, UpgradeIndex.ScratchUnlockPurpleTicket,
            UpgradeIndex.ScratchUnlockBlueTicket, UpgradeIndex.ScratchUnlockGreyTicket);

        // Tickets start with a stock of 4, so one purchase leaves 3.
        Assert.True(StandIn.Click(ticketButtons[ticket]));
        Assert.Equal(3, PlayerDataManager.GetTicketStock(ticket));
        ScratchTicket();

        BigInteger win = PlayerDataManager.GetBestTicketWin(ticket);
        Assert.True(win > 0);
        Assert.Equal(win, PlayerDataManager.GetCurrency(1));
        long level = PlayerDataManager.GetTicketLevel(ticket);
        BigInteger xp = PlayerDataManager.GetTicketXp(ticket);
        // Adds back the XP of every level crossed, so the win must equal the total XP ever earned.
        for (int l = 0; l < level; l++) xp += TicketCompleteManager.GetRequiredExp(ticket, l);
        Assert.Equal(win, xp);
        Assert.Equal(0, ticketContainer.GetChildCount());
    }

    [Fact]
    public void GoldBackedTilesPaySecretCurrency()
    {
        GD.Seed(3);
        OpenRoom(UpgradeIndex.ScratchSecretFrogShop);
        StandIn.Click(ticketButtons[0]);
        // Gold tiles are counted on the new ticket before scratching; each pays 100 of secret
        // currency 1.
        int gold = Get<List<bool>>(ticketContainer.GetChild(0), "goldBackingList").Count(g => g);
        ScratchTicket();

        Assert.NotEqual(0, gold);
        Assert.Equal(100 * gold, PlayerDataManager.GetSecretCurrency(1));
    }

    [Fact]
    public void TheBrushSliderSetsTheScratchSize()
    {
        OpenRoom();
        var adjustor = new ScratchAdjustor();
        var slider = new HSlider();
        adjustor.AddChild(slider);
        Add(Fill(adjustor, "slider", slider));
        // The slider shows the saved default as a percentage.
        Assert.Equal(100 * ScratchAdjustor.DEFAULT_SIZE_VAL, slider.Value, 6);
        StandIn.Click(ticketButtons[0]);
        Tree.ProcessFor(0.1);
        Vector2 tile = controller.GlobalPosition + controller.remainingElementPosList[0].centers[0];

        // The first press picks the tile, and a second press at the default size still reveals
        // nothing; at 100 % the next press reveals and saves a scratch size of 1.
        Press(tile);
        Press(tile);
        Assert.Equal(0, controller.revealGroup.GetChildCount());
        slider.Value = 100;
        Press(tile);
        Assert.Equal(1, PlayerDataManager.GetScratchSize());
        Assert.NotEqual(0, controller.revealGroup.GetChildCount());
    }

    [Fact]
    public void ALockedOrSoldOutTicketCannotBeBoughtUntilItsRestock()
    {
        OpenRoom();
        // A locked ticket refuses the click and keeps its stock of 4, and unlocking it shows its
        // button.
        Assert.False(StandIn.Click(ticketButtons[1]));
        Assert.Equal(4, PlayerDataManager.GetTicketStock(1));
        PlayerDataManager.LevelUp((int)UpgradeIndex.ScratchUnlockGreenTicket);
        Assert.True(ticketButtons[1].Visible);

        // Three uses leave one ticket; buying and scratching it leaves none, and a further click
        // opens no ticket.
        for (int i = 0; i < 3; i++) PlayerDataManager.UseTicketStock(0);
        StandIn.Click(ticketButtons[0]);
        ScratchTicket();
        StandIn.Click(ticketButtons[0]);
        Assert.Equal(0, ticketContainer.GetChildCount());
        // Stock is still 0 at 34 s and back to 4 by 36 s; buying again leaves 3.
        Tree.ProcessFor(34);
        Assert.Equal(0, PlayerDataManager.GetTicketStock(0));
        Tree.ProcessFor(2);
        Assert.Equal(4, PlayerDataManager.GetTicketStock(0));
        StandIn.Click(ticketButtons[0]);
        Tree.ProcessFor(0.1); // the new ticket's controller awaits a drawn frame in _Ready
        Assert.Equal(3, PlayerDataManager.GetTicketStock(0));
        Assert.Equal(1, ticketContainer.GetChildCount());
    }

    [Fact]
    public void ThreeJackpotSymbolsWinTheTicketsJackpot()
    {
        OpenRoom(UpgradeIndex.ScratchJackpot);
        var display = Add(Fill(new JackpotDisplayManager()));
        var squares = Get<JackpotDisplaySquare[]>(display, "jackpotSquareArray");
        // Before any jackpot, ticket 0 shows its locked texture and ticket 1 the unknown one.
        Assert.Same(Get<Texture2D[]>(display, "ticketLockedTex")[0], squares[0].Texture);
        Assert.Same(Get<Texture2D>(display, "unknownTicketTex"), squares[1].Texture);
        // The jackpot tutorial counter is set to 11; the test relies on it, and the win moves it
        // to 12.
        PlayerDataManager.UpdateTutCounter(TutorialCounter.TUTORIAL_JACKPOT, 11);

        StandIn.Click(ticketButtons[0]);
        ScratchTicket();

        Assert.True(PlayerDataManager.HasGotJackpot(0));
        Assert.Same(Get<Texture2D[]>(display, "ticketAchievedTex")[0], squares[0].Texture);
        Assert.Single(ticketContainer.GetChildren().OfType<JackpotAnim>());
        Assert.Equal(12, PlayerDataManager.GetTutCounter(TutorialCounter.TUTORIAL_JACKPOT));
    }

    [Fact]
    public void TheScratchRoomsJackpotListenersAnswerTheirOwnTickets()
    {
        OpenRoom(UpgradeIndex.ScratchAccountant);
        var accountant = Get<AccountantUiManager>(world, "frogAccountantUi");
        var goldFrames = new SpriteFrames();
        var checker = Add(Fill(new ScratchJackpotChecker(), "accountantUiManager", accountant, "frogAccountantGoldAnim", goldFrames));
        var frog = Get<AnimatedSprite2D>(checker, "frogAccountant");
        Add(new CostReductionManager());
        PlayerDataManager.MaybeUpdateBestTicketWin(0, 100);

        // Jackpot 0 leaves the frog's frames and cost reduction 1 at 1.0 and raises the
        // distribution money to 1; jackpot 1 switches to gold frames and makes it 2; jackpot 4
        // halves every cost reduction.
        PlayerDataManager.AwardJackpot(0);
        Assert.NotSame(goldFrames, frog.SpriteFrames);
        Assert.Equal(1.0, CostReductionManager.costReductionArray[1]);
        Assert.Equal(BigInteger.One, Get<BigInteger>(accountant, "distributionMoney"));
        PlayerDataManager.AwardJackpot(1);
        Assert.Same(goldFrames, frog.SpriteFrames);
        Assert.Equal(new BigInteger(2), Get<BigInteger>(accountant, "distributionMoney"));
        PlayerDataManager.AwardJackpot(4);
        Assert.All(CostReductionManager.costReductionArray, c => Assert.Equal(0.5, c));
    }

    [Fact]
    public void TheAccountantPaysAShareOfTheUnlockedTicketsBestWins()
    {
        OpenRoom(UpgradeIndex.ScratchAccountant);
        Assert.True(Get<CanvasItem>(world, "frogAccountantButton").Visible);
        // Only ticket 0 is unlocked, so the locked ticket 2's million is ignored: nothing arrives
        // by 29.9 s and 250, 1 % of 25000, by 32.9 s.
        PlayerDataManager.MaybeUpdateBestTicketWin(0, 25000);
        PlayerDataManager.MaybeUpdateBestTicketWin(2, 1000000);

        Tree.ProcessFor(29.9);
        Assert.Equal(BigInteger.Zero, PlayerDataManager.GetCurrency(1));
        Tree.ProcessFor(3);
        Assert.Equal(new BigInteger(250), PlayerDataManager.GetCurrency(1));
    }

    [Fact]
    public void AutoScratchUsesStockAndPaysFromTheBestWin()
    {
        OpenRoom(UpgradeIndex.ScratchAbbacus);
        var toggleUi = new AutoScratchToggleUi();
        var toggle = new TextureButton();
        toggleUi.AddChild(toggle);
        Add(Fill(toggleUi, "toggleButton", toggle));
        Add(Fill(new AutoScratch(), "ticketButtonDisplays", displays, "rewardPopupScene", Scene(() =>
        {
            var popup = new FloatUpAndFadeControl();
            popup.AddChild(new TextureRect());
            popup.AddChild(Fill(new SpriteNumberControlNode()));
            return popup;
        })));
        PlayerDataManager.MaybeUpdateBestTicketWin(0, 1000);
        PlayerDataManager.MaybeUpdateBestTicketWin(1, 1000);

        // Nothing is used in 40 ticks before the toggle; after 31 × 11 ticks with it on, ticket 0
        // has used one and locked ticket 1 none.
        Ticks(40);
        Assert.Equal(4, PlayerDataManager.GetTicketStock(0));
        StandIn.Click(toggle);
        Ticks(31 * 11);

        Assert.True(PlayerDataManager.GetAutoScratchOn());
        Assert.Equal(3, PlayerDataManager.GetTicketStock(0));
        Assert.Equal(4, PlayerDataManager.GetTicketStock(1));
        BigInteger money = PlayerDataManager.GetCurrency(1);
        // The payout from a best win of 1000 falls between 100 and 500 and also counts as ticket
        // 0's XP.
        Assert.InRange(money, 100, 500);
        Assert.Equal(money, PlayerDataManager.GetTicketXp(0));
    }

    [Fact]
    public void TicketXpCrossesSeveralLevelsOnceTheAbacusIsOwned()
    {
        OpenRoom();
        // Without the abacus the XP is dropped.
        TicketCompleteManager.instance.MaybeAddExp(0, 10000);
        Assert.Equal(BigInteger.Zero, PlayerDataManager.GetTicketXp(0));

        PlayerDataManager.LevelUp((int)UpgradeIndex.ScratchAbbacus);
        Assert.True(Get<CanvasItem>(world, "frogAbbacusButton").Visible);
        // With it, 27505 XP crosses level 0 (10000) and level 1 (17500), keeping 5 and playing two
        // level-up effects; level 2 needs 30625, each step here 1.75 times the last.
        TicketCompleteManager.instance.MaybeAddExp(0, 10000 + 17500 + 5);
        Assert.Equal(2, PlayerDataManager.GetTicketLevel(0));
        Assert.Equal(new BigInteger(5), PlayerDataManager.GetTicketXp(0));
        Assert.Equal(2, Get<Node>(displays[0], "levelUpFxContainer").GetChildCount());
        Assert.Equal(new BigInteger(30625), TicketCompleteManager.GetRequiredExp(0, 2));
    }

    [Fact]
    public void ScratchCalcAppliesTheTicketAndRoomMultipliers()
    {
        StartGame();
        // 9.2 gives 10 and −5 gives 0; level 5 on ticket 2 gives 150, and ticket −1 gets no ticket
        // multiplier.
        Assert.Equal(new BigInteger(10), ScratchCalc.GetScore(0, 9.2));
        Assert.Equal(BigInteger.Zero, ScratchCalc.GetScore(0, -5));
        PlayerDataManager.UpdateTicketLevelXp(2, 5, 0);
        Assert.Equal(new BigInteger(150), ScratchCalc.GetScore(2, 100));
        Assert.Equal(new BigInteger(100), ScratchCalc.GetScore(-1, 100));
        // The total level bonus adds 5 % here: 105 for ticket 0 and 100 × 1.5 × 1.05 = 157.5,
        // giving 158, for ticket 2.
        PlayerDataManager.LevelUp((int)UpgradeIndex.ScratchTotalLevelBonus);
        Assert.Equal(new BigInteger(105), ScratchCalc.GetScore(0, 100));
        Assert.Equal(new BigInteger(158), ScratchCalc.GetScore(2, 100));
        Assert.Equal(1f / 35, ScratchCalc.GetJackpotChance(0));
        Assert.Equal(1f / 75, ScratchCalc.GetJackpotChance(4));
        Assert.Equal(new BigInteger(100), ScratchCalc.GetSecretVal());
    }

    [Fact]
    public void TicketSlotsAndChanceCurvesFollowTheirLevels()
    {
        Assert.Equal(4, Utils.TicketSlotFunction(5, 1000));
        // Level 20 with 0 gives a random count, checked over 200 draws to stay within 2–19.
        Assert.All(Enumerable.Range(0, 200).Select(_ => Utils.TicketSlotFunction(20, 0)), s => Assert.InRange(s, 2, 19));
        Assert.Equal(0.05, GameTicketA.GetMultiChance(15), 9);
        Assert.Equal(0.5, GameTicketB.GetBlockChance(25), 9);
        Assert.Equal(0.7, GameTicketC.GemChanceForRow(0, 20), 9);
        Assert.Equal(0.1, GameTicketC.GemChanceForRow(6, 20), 9);
        Assert.Equal(1e7, GameTicketA.GetPrizeVal(20));
        Assert.Equal(8, GameTicketA.GetMultiVal(9));
        Assert.Equal(2e12, GameTicketD.GetPrizeVal(35));
    }
}
