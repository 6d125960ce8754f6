/*
 * Drives the end of a run through a hand-built main scene: the run timer that counts per tick,
 * pauses while the hero walks between rooms and survives a save; leaving the gacha room past its
 * bodyguard into the final room; the final fight and its portal; a lethal run that times out and
 * returns to the menu; and the title card and next save that each kind of finished run gets. Main
 * wires the timer, world UI, lethal-mode UI and scene-change managers, and stores shop, worldUI
 * and lethalUi for the assertions. EndScene fills end, enemy and hero the same way. Each test
 * calls StartGame and sets up save data first, then Autoloads, then the scene, and only then
 * starts play with IntroManager.StartGameNoIntro or a scene exit.
 */
using System;
using System.Linq;
using Godot;
using Xunit;

namespace Game.Tests;

public class EndGameTests : GameTest
{
    protected override int OwnLevels => 1;

    /// <summary>
    /// Six rooms, indexed 0 to 5, shared by Main, which hands them to the world and scene-change
    /// managers, and by Guard, which puts a bodyguard into one of them. Index 4 is where the
    /// bodyguard goes, and index 5 is the room the final scene lands in, as the single-child
    /// assertion checks.
    /// </summary>
    private readonly Node2D[] worlds = Enumerable.Range(0, 6).Select(_ => new Node2D()).ToArray();
    /// <summary>
    /// The Control that holds WorldUI and its room buttons; tests watch its Visible flag to know
    /// when the walk into a new room has finished.
    /// </summary>
    private readonly Control worldUi = new Control();
    private UpgradeManager shop;
    private WorldUI worldUI;
    private LethalModeUi lethalUi;
    private EndManager end;
    private EndEnemy enemy;
    private PlayerController hero;

    /// <summary>
    /// Gives a node count empty Sprite2D children; Main uses it for the shop button (two) and for
    /// each of the five room buttons (four).
    /// </summary>
    private static T WithSprites<T>(T node, int count) where T : Node =>
        With(node, Enumerable.Range(0, count).Select(_ => (Node)new Sprite2D()).ToArray());

    /// <summary>The nodes that outlive the main scene: sound and achievements.</summary>
    private SteamApiBridge steam;

    /// <summary>
    /// Adds the sound and achievement nodes, and fills steam, which the tests read achievements
    /// from; every test calls it before building its scene.
    /// </summary>
    private void Autoloads()
    {
        Add(new AudioManager());
        // The bridge is added and stored in steam inside the argument, so the achievement manager
        // and the tests hold the same instance.
        Add(Set(new AchievementManager(), "SteamApiBridge", steam = Add(new SteamApiBridge())));
    }

    /// <summary>The main scene's parts that the timer, the walk between rooms and lethal mode go through.</summary>
    private Node2D Main(Func<Node> endGameScene = null)
    {
        // Builds the main scene's managers under one Node2D; the caller still has to add the
        // result to the tree. endGameScene is the factory the scene-change manager instantiates
        // for the final room, and null falls back to an empty Node2D.
        Node2D main = new Node2D();
        Add(Set(new SharedGameResources(), "currencyIconList", Textures(5)), main);
        Add(Set(new SpriteNumberManager(), "fontTexArray", Textures(48)), main);
        shop = Add(Fill(Set(new UpgradeManager(), "bgTexArray", Textures(5))), main);
        // WorldUI goes under the worldUi Control rather than under main, with five room buttons of
        // four sprites each and five shop-button textures.
        worldUI = Add(Fill(Set(new WorldUI(), "shopButton", WithSprites(new TextureButton(), 2), "upgradeManager", shop,
            "worldButtons", Enumerable.Range(0, 5).Select(_ => WithSprites((BaseButton)new TextureButton(), 4)).ToArray(),
            "shopButtonList", Textures(5))), worldUi);
        // The room buttons are set on WorldUI and also made its children, so they sit in the tree
        // under it.
        foreach (BaseButton button in worldUI.worldButtons) worldUI.AddChild(button);
        // worldUi joins main only after WorldUI and its buttons are already inside it.
        Add(worldUi, main);
        foreach (Node2D world in worlds) Add(world, main);
        Add(Fill(Set(new WorldController(), "worlds", worlds, "playerGearForWorld", new PlayerGear[0], "worldUI", worldUI)), main);
        Control initTextGroup = new Control();
        // The init-timer number node is made a child of initTextGroup, and both go to
        // LethalModeUi; Countdown reads a different node, timerReal, from the same UI.
        lethalUi = Add(Fill(Set(new LethalModeUi(), "initTextGroup", initTextGroup,
            "timerInit", Add(new SpriteNumberControlNode(), initTextGroup))), main);
        GameTimer timer = Add(Set(new GameTimer(), "lethalModeUi", lethalUi), main);
        // One PlayerDarts and one player sprite are shared by IntroManager and ChangeSceneManager.
        PlayerDarts darts = Set(new PlayerDarts(), "playerAnim", new AnimatedSprite2D(), "dartAnchor", new Node2D());
        AnimatedSprite2D player = new AnimatedSprite2D();
        Add(Set(new IntroManager(), "playerDarts", darts, "player", player, "worldUi", worldUi, "gameTimer", timer), main);
        // The scene-change manager gets all six rooms, six background textures, a transition
        // sprite with a shader material, the shared timer, and the final-room factory wrapped as a
        // PackedScene.
        Add(Fill(Set(new ChangeSceneManager(), "playerDarts", darts, "player", player, "worldUi", worldUi, "worldArray", worlds,
            "roomTransitionSegment", new Sprite2D { Material = new ShaderMaterial() }, "bgTexArray", Textures(6),
            "gameTimer", timer, "endGameScene", PackedScene.FromFactory(endGameScene ?? (() => new Node2D())))), main);
        return main;
    }

    /// <summary>
    /// Text currently shown by the lethal countdown's timerReal number node.
    /// </summary>
    private string Countdown => Get<string>(Get<SpriteNumberControlNode>(lethalUi, "timerReal"), "currentString");

    private bool CountdownShown => Get<SpriteNumberControlNode>(lethalUi, "timerReal").Visible;

    [Fact]
    public void TheTimerCountsTicksStopsForTheWalkAndIsSaved()
    {
        // SetDataForGame(true) starts a lethal run, the mode whose countdown the assertions read.
        StartGame();
        PlayerDataManager.SetDataForGame(true);
        Autoloads();
        Add(Main());
        IntroManager.StartGameNoIntro();
        // After 160 ticks the saved timer reads 160 and the countdown shows 0:14:54.
        Ticks(160);
        Assert.Equal(160, PlayerDataManager.GetTimer());
        Assert.True(CountdownShown);
        Assert.Equal("0:14:54", Countdown);

        // During the walk out of a room, the timer stays at 160 through 30 ticks and the countdown
        // is hidden.
        ChangeSceneManager.StartExit();
        Ticks(30);
        Assert.Equal(160, PlayerDataManager.GetTimer());
        Assert.False(CountdownShown);
        // CompleteExit(1) enters room 1; the loop steps until worldUi turns visible again, which
        // marks the end of the walk.
        ChangeSceneManager.CompleteExit(1);
        while (!worldUi.Visible) Tree.Process(0.034);
        Assert.Equal(160, PlayerDataManager.GetTimer());
        Assert.Equal(1, WorldController.CURRENT_WORLD);

        // Counting resumes in the new room: 100 more ticks give 260.
        Ticks(100);
        Assert.Equal(260, PlayerDataManager.GetTimer());
        Assert.True(CountdownShown);
        Assert.Equal("0:49:51", Countdown);
        // Saving, adding a fresh GameInitializer and loading the lethal data again gives back 260,
        // so the timer is part of the save.
        PlayerDataManager.SaveGame(false);
        Add(new GameInitializer());
        PlayerDataManager.SetDataForGame(true);
        Assert.Equal(260, PlayerDataManager.GetTimer());
    }

    /// <summary>A room's bodyguard and the exit run that it lets through, as the room's scene holds them.</summary>
    private Bodyguard Guard(int world)
    {
        // Builds the room's bodyguard under a pivot holding its sprite, with a factory for the
        // warning board it shows. The exit coordinator in the same room is pointed at that guard
        // and plays the crawl animation as its child.
        Node2D pivot = With(new Node2D(), new AnimatedSprite2D());
        Bodyguard guard = Add(Fill(With(Set(new Bodyguard(), "worldIndex", world, "pivot", pivot,
            "warningBoardScene", PackedScene.FromFactory(() => Fill(new WarningBoard()))), pivot)), worlds[world]);
        AnimatedSprite2D crawl = new AnimatedSprite2D { SpriteFrames = Frames() };
        Add(Fill(With(Set(new GenericExitCoordinator(), "currentWorld", world, "BodyguardAndGoButton", guard,
            "runAnimFrames", Frames(), "exitAnim", crawl), crawl)), worlds[world]);
        return guard;
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void GoInTheGachaRoomEntersTheFinalRoomAndCompletesTheRun(bool lethal)
    {
        // Runs once for a normal run and once for a lethal run.
        StartGame();
        PlayerDataManager.SetDataForGame(lethal);
        // Room 4 is unlocked and the GachaUnlockNext upgrade is bought, the state from which the
        // gacha room's exit is taken.
        PlayerDataManager.UnlockWorld(4);
        PlayerDataManager.LevelUp((int)UpgradeIndex.GachaUnlockNext);
        Autoloads();
        Add(Main());
        Bodyguard guard = Guard(4);
        IntroManager.StartGameNoIntro();
        // Clicking room button 4 walks into the gacha room, where 160 ticks then run on the timer.
        Assert.True(StandIn.Click(worldUI.worldButtons[4]));
        Ticks(160);

        // The go button opens a WarningBoard as a child of the guard; its confirm button starts
        // the exit, and ProcessFor(8) lets the walk finish.
        Assert.True(StandIn.Click(guard.goButton));
        Assert.True(StandIn.Click(Get<TextureButton>(guard.GetChildren().OfType<WarningBoard>().Single(), "confirmButton")));
        Tree.ProcessFor(8);

        // The final-room factory's single node is now the only child of room 5, and no world is
        // current (-1). The sixth-room achievement is looked up as Ach followed by its enum value
        // plus one.
        Assert.Single(worlds[5].GetChildren());
        Assert.Equal(-1, WorldController.CURRENT_WORLD);
        Assert.True(steam.GetAchievement($"Ach{(int)Achievement.UNLOCK_THE_SIXTH_ROOM + 1}"));
        // Both saves are read back; the finished one is the lethal save in lethal mode and the
        // main save otherwise. A normal finish raises the main save's NGPlus to 1, while a lethal
        // one leaves it at 0. The finished save has its unlocked rooms and frame timer reset to 0.
        PlayerData main = SaveLoad.LoadMainPlayerData(), lethalSave = SaveLoad.MaybeLoadLethalModeData();
        PlayerData completed = lethal ? lethalSave : main;
        Assert.Equal(lethal ? 0 : 1, main.NGPlus);
        Assert.Equal(0, completed.unlockedWorlds);
        Assert.Equal(0, completed.frameTimer);
        Assert.Equal(lethal, lethalSave != null && lethalSave.isLethalMode);
        // The live timer keeps the run's 160 ticks even though the save was reset.
        Assert.Equal(160, PlayerDataManager.GetTimer());
        if (lethal) Assert.False(CountdownShown);
        // A later save does not write the old room unlocks back over the reset main save.
        PlayerDataManager.SaveGame(false);
        Assert.Equal(0, SaveLoad.LoadMainPlayerData().unlockedWorlds);
    }

    /// <summary>The final room's scene: its manager, one enemy and the hero.</summary>
    private Node EndScene()
    {
        // The final room holds the portal at (800, 400), one enemy at (500, 400) and the hero at
        // (200, 400), all sharing one EndManager; it stores end, enemy and hero for the tests.
        Node2D scene = new Node2D();
        end = Add(Fill(Set(new EndManager(), "activePortal", new Node2D { Position = new Vector2(800, 400) })), scene);
        enemy = Add(Set(new EndEnemy { SpriteFrames = Frames("walk", "end"), Position = new Vector2(500, 400) }, "endManager", end), scene);
        hero = Add(Fill(Set(new PlayerController { SpriteFrames = Frames("run", "attack", "attackWait"), Position = new Vector2(200, 400) },
            "endManager", end)), scene);
        // The portal is handed to the manager and also made a child of the scene, so it enters the
        // tree together with the scene.
        return With(scene, Get<Node>(end, "activePortal"));
    }

    /// <summary>
    /// Feeds a left-button press at a point through Godot's input, which is how the final room's
    /// clicks reach the hero.
    /// </summary>
    private static void ClickAt(Vector2 position) =>
        Input.ParseInputEvent(new InputEventMouseButton { ButtonIndex = MouseButton.Left, Pressed = true, Position = position });

    [Fact]
    public void TheFinalFightOpensThePortalAndShowsTheRunsTime()
    {
        // An English translation with $0 lets the assertions read the run time inside the
        // END_IN_JUST_TIME text.
        Translation english = new Translation();
        english.AddMessage("END_IN_JUST_TIME", "in just $0");
        TranslationServer.AddTranslation(english);
        StartGame();
        Autoloads();
        Add(Main(EndScene));
        IntroManager.StartGameNoIntro();
        // The 1830 ticks of play before the exit to room 5 are the run time the label is expected
        // to show as 0:01:01.
        Ticks(1830);
        ChangeSceneManager.StartExit();
        Ticks(30);
        ChangeSceneManager.CompleteExit(5);
        Assert.Equal("in just 0:01:01", Get<Label>(end, "timeTakenDisplay").Text);

        // Clicking the enemy sends the hero to fight; the loop steps at 60 frames a second for up
        // to 30 simulated seconds, until the enemy reports end.
        ClickAt(enemy.Position);
        for (int i = 0; i < 60 * 30 && !enemy.end; i++) Tree.Process(1.0 / 60);
        Assert.Empty(end.enemyList);
        // With the enemy list empty, the portal and the return-to-menu button show.
        Assert.True(Get<Node2D>(end, "activePortal").Visible && Get<TextureButton>(end, "returnToMenu").Visible);

        // Clicking the portal walks the hero into it, and the hero node is freed on arrival. One
        // more second lets the secret popup appear and the portal shrink below a tenth of its
        // width, while the time label keeps its value.
        ClickAt(new Vector2(800, 400));
        for (int i = 0; i < 60 * 10 && GodotObject.IsInstanceValid(hero); i++) Tree.Process(1.0 / 60);
        Tree.ProcessFor(1);
        Assert.False(GodotObject.IsInstanceValid(hero));
        Assert.True(Get<FloatUpAndFadeControl>(end, "secretPopup").Visible);
        Assert.True(Get<Node2D>(end, "activePortal").Scale.X < 0.1f);
        Assert.Equal("in just 0:01:01", Get<Label>(end, "timeTakenDisplay").Text);
    }

    [Fact]
    public void WhenLethalTimeRunsOutTheRunIsLostAndTheMenuReturns()
    {
        // A finished main game at NG+ setup level 0 goes in the main save, and a started lethal
        // run sits 60 ticks short of 27000 in the lethal save.
        PlayerData completedMain = new PlayerData(), lethalRun = new PlayerData();
        SaveExtraSetup.SetupNewGamePlus(completedMain, 0);
        SaveLoad.WritePlayerData(true, completedMain);
        SaveExtraSetup.SetupLethalMode(lethalRun);
        lethalRun.startedGame = true;
        lethalRun.frameTimer = 27000 - 60;
        SaveLoad.WritePlayerData(false, lethalRun);
        StartGame();
        Autoloads();
        Node2D main = null;
        // The menu loads scenes/main.tscn, and this registration builds Main in its place. It
        // keeps the built node in main so the test can check later that it was freed.
        ResourceLoader.Register("scenes/main.tscn", PackedScene.FromFactory(() => main = Main()));
        try
        {
            // A minimal main menu: the boss sprite under its pivot, three menu buttons each inside
            // its own Sprite2D under the menu, and a chain controller with no chains or boards.
            Node2D bigModePivot = new Node2D();
            BaseButton[] menuButtons = Enumerable.Range(0, 3).Select(_ => (BaseButton)new TextureButton()).ToArray();
            MainMenuManager menu = Add(Fill(Set(new MainMenuManager(), "bigModePivot", bigModePivot,
                "boss", Add(Fill(new BoilermanAnim()), bigModePivot), "mainMenuButton", menuButtons,
                "roomTransitionSegment", new Sprite2D { Material = new ShaderMaterial() },
                "chainController", Add(Fill(Set(new ChainController(), "chainGroupArray", new ChainGroup[0], "boardArray", new Sprite2D[0]))))));
            foreach (BaseButton button in menuButtons) Add(new Sprite2D(), menu).AddChild(button);
            Add(Fill(Set(new SettingsManager(), "languageButtonScene", PackedScene.FromFactory(() => With(new TextureButton(), new Label())))));
            Node2D playerDisplay = Add(new Node2D());
            Add(Set(new PlayerVis(), "playerDisplay", playerDisplay));
            Tree.ProcessFor(4);

            // Menu button 1 starts the lethal run, and the loop waits at most 300 steps for the
            // timer to move off its loaded 26940. The figures below take that move as one tick:
            // 26941 + 58 = 26999 shows 0:00:00, with the countdown faded to an alpha of 1/300.
            Assert.True(StandIn.Click(menuButtons[1]));
            for (int i = 0; i < 300 && PlayerDataManager.GetTimer() == 27000 - 60; i++) Tree.Process(0.034);
            Assert.False(MainMenuManager.ON_MAIN_MENU);
            Assert.True(PlayerDataManager.IsLethalMode());
            // The shop is opened so the test can check that running out of time closes it.
            shop.Show();
            Ticks(58);
            Assert.Equal("0:00:00", Countdown);
            Assert.Equal(1 / 300f, Get<SpriteNumberControlNode>(lethalUi, "timerReal").Modulate.A, 4);
            Assert.True(shop.Visible);
            // The 27000th tick ends the run: shop and room UI hide, and the lethal save is
            // replaced by a fresh lethal game that is not started and has a zero timer.
            Ticks(1);
            Assert.False(shop.Visible || worldUi.Visible);
            PlayerData fresh = SaveLoad.MaybeLoadLethalModeData();
            Assert.True(fresh.isLethalMode && !fresh.startedGame);
            Assert.Equal(0, fresh.frameTimer);

            // After ten more seconds the game is back on the main menu, with the player display
            // hidden and the main scene freed.
            Tree.ProcessFor(10);
            Assert.False(playerDisplay.Visible);
            Assert.True(MainMenuManager.ON_MAIN_MENU);
            Assert.False(GodotObject.IsInstanceValid(main));
        }
        finally
        {
            // The finally clears the registration even when an assertion fails.
            ResourceLoader.Register("scenes/main.tscn", null);
        }
    }

    [Theory]
    [InlineData(0, false)]
    [InlineData(1, false)]
    [InlineData(6, false)]
    [InlineData(0, true)]
    public void TheFinalRoomsTitleCardAndTheNextSaveFollowTheRun(long ngPlus, bool lethal)
    {
        // Each case writes the run's save first: a lethal run, an NG+ run from SetupNewGamePlus
        // with ngPlus - 1, or a plain new save for ngPlus 0. The save goes into the lethal slot
        // when lethal and into the main slot otherwise.
        PlayerData run = new PlayerData();
        if (lethal) SaveExtraSetup.SetupLethalMode(run);
        else if (ngPlus > 0) SaveExtraSetup.SetupNewGamePlus(run, ngPlus - 1);
        SaveLoad.WritePlayerData(!lethal, run);
        StartGame();
        PlayerDataManager.SetDataForGame(lethal);
        Autoloads();
        Add(Main(EndScene));
        // Exiting straight to room 5 starts the final room without the intro; ProcessFor(8) lets
        // it finish and write the next save.
        ChangeSceneManager.StartExit();
        ChangeSceneManager.CompleteExit(5);
        Tree.ProcessFor(8);

        Texture2D[] ngPlusCards = Get<Texture2D[]>(end, "ngPlusTitleCardArray");
        // The expected card is the gold card for a lethal run, the NG+ card at index ngPlus
        // clamped to the array's last entry, or none for a first run. For ngPlus 6, the clamp
        // picks the last card whenever the array has six or fewer entries.
        Texture2D card = lethal ? Get<Texture2D>(end, "goldTitleCard") : ngPlus > 0 ? ngPlusCards[Math.Min(ngPlus, ngPlusCards.Length - 1)] : null;
        Assert.Same(card, Get<TextureRect>(end, "fortuneMillTitleCard").Texture);
        // In normal mode the next save raises NGPlus by one (0 to 1, 6 to 7), and in lethal mode
        // it stays at 0. The save is also marked complete, with every tutorial counter at 1, or at
        // 0 when lethal.
        PlayerData next = lethal ? SaveLoad.MaybeLoadLethalModeData() : SaveLoad.LoadMainPlayerData();
        Assert.Equal(lethal ? 0 : ngPlus + 1, next.NGPlus);
        Assert.True(next.completedGame && next.isLethalMode == lethal);
        Assert.All(next.tutorialCounters, counter => Assert.Equal(lethal ? 0 : 1, counter));
        // Only NG+ runs earn the complete-NG+ achievement.
        if (ngPlus > 0) Assert.True(steam.GetAchievement($"Ach{(int)Achievement.COMPLETE_NG_PLUS + 1}"));
    }

    [Fact]
    public void ThePortalOpensWhenTheLastEnemyFallsAndTheHeroWalksOnlyInsideTheRoom()
    {
        StartGame();
        Autoloads();
        // A second enemy at (300, 400) is added to the same manager, so the portal needs two
        // kills.
        Node scene = Add(EndScene());
        EndEnemy second = Add(Set(new EndEnemy { SpriteFrames = Frames("walk", "end"), Position = new Vector2(300, 400) }, "endManager", end), scene);
        // Clicks at x 60 and x 910 give the hero no target. A click at (900, 300) is accepted,
        // with its y moved to the room's row at 400.
        ClickAt(new Vector2(60, 400));
        ClickAt(new Vector2(910, 400));
        Assert.False(hero.hasTargetPosition);
        ClickAt(new Vector2(900, 300));
        Assert.Equal(new Vector2(900, 400), hero.targetPosition);

        // 19 damage leaves the enemy standing and one more finishes it, so it takes 20 in all.
        enemy.TakeDamage(19);
        Assert.False(enemy.end);
        enemy.TakeDamage(1);
        // The portal counter then reads 1 enemy left and the portal stays hidden; clicking on the
        // fallen enemy no longer picks it as a target.
        Assert.Equal("1", Get<string>(Get<SpriteNumberControlNode>(end, "portalNumber"), "currentString"));
        Assert.False(Get<Node2D>(end, "activePortal").Visible);
        ClickAt(enemy.Position);
        Assert.Null(hero.targetEnemy);
        // The last kill shows the portal.
        second.TakeDamage(20);
        Assert.True(Get<Node2D>(end, "activePortal").Visible);
    }

    [Fact]
    public void ClickingTheGroundWhileTheHeroWaitsToStrikeAgainDropsTheFight()
    {
        StartGame();
        Autoloads();
        Add(EndScene());
        // An hp of 1000 keeps the enemy alive, so the hero ends up waiting between strikes; the
        // loop steps up to 30 seconds of 60 fps frames until that happens.
        Set(enemy, "hp", 1000);
        ClickAt(enemy.Position);
        for (int i = 0; i < 60 * 30 && !hero.isWaiting; i++) Tree.Process(1.0 / 60);
        Assert.True(hero.isWaiting);

        // One frame after a ground click, the hero stops waiting and heads for the clicked point
        // instead.
        ClickAt(new Vector2(300, 400));
        Tree.Process(1.0 / 60);
        Assert.False(hero.isWaiting);
        Assert.True(hero.hasTargetPosition);
    }
}
