/*
 * Drives the menu scene and the main game scene through whole player flows, then checks save
 * files, static state and node visibility. The constructor registers BuildGame as the factory for
 * the main scene path, so the game nodes and the fields game, playerDarts, guard and coordinator
 * exist only once the menu loads that scene. Save writes a slot before BuildMenu so the menu reads
 * it at start. Tests then click through StandIn.Click, step time with Tree.ProcessFor or Ticks,
 * and read private members with Get. Disposal unregisters the factory and puts the audio volumes
 * back before the base clean-up.
 */
using System;
using System.IO;
using System.Numerics;
using System.Reflection;
using Godot;
using Xunit;

namespace Game.Tests;

/// <summary>
/// The menu scene (MainMenuManager, BoilermanAnim, SettingsManager...) and the main game scene,
/// which the menu loads from "scenes/main.tscn": the test registers a factory for it.
/// </summary>
public class MenuTests : GameTest, IDisposable
{
    /// <summary>
    /// With 0, Make returns null for every non-engine type at depth 0, so Fill creates only engine
    /// nodes and leaves the game's own node members to the Scene pairs each builder passes.
    /// </summary>
    protected override int OwnLevels => 0;

    /// <summary>
    /// Registered with BuildGame in the constructor and with null in Dispose.
    /// </summary>
    const string MainScenePath = "scenes/main.tscn";

    AudioManager audio;
    BoilermanAnim boss;
    Node2D bigModePivot, menuWorld;
    BaseButton[] menuButtons;
    Label primaryTitle;
    Control lethalLock;
    SettingsManager settings;
    BaseButton toMenuButton, quitButton, yesButton, clearMini, clearConfirm;
    Node2D clearSmallUi;
    HSlider[] sliders;

    /// <summary>
    /// Set only inside BuildGame, so they stay null until the menu loads the main scene; the
    /// new-game test relies on game still being null right after the first click.
    /// </summary>
    Node2D game;
    PlayerDarts playerDarts;
    Bodyguard guard;
    DartsIntroExitCoordinator coordinator;

    /// <summary>
    /// The base constructor runs first, so the factory is registered on the fresh temp folder, tree
    /// and cleared statics.
    /// </summary>
    public MenuTests() => ResourceLoader.Register(MainScenePath, PackedScene.FromFactory(BuildGame));

    /// <summary>
    /// Because MenuTests names IDisposable again, xUnit's call lands here rather than directly on
    /// the base Dispose, which is called last.
    /// </summary>
    void IDisposable.Dispose()
    {
        ResourceLoader.Register(MainScenePath, null);
        // audio is unset in tests that never build the menu, and invalid once freed.
        if (GodotObject.IsInstanceValid(audio))
        {
            // Indices 0 to 2 go back to 1 through the static setter, since static state outlives
            // the test.
            for (int i = 0; i < 3; i++) AudioManager.SetVolume(i, 1);
            // In the prefs test, audio lives under the second SceneTree, whose root the base
            // Dispose does not clear.
            if (audio.GetTree() != Tree) foreach (Node child in audio.GetTree().Root.GetChildren()) child.Free();
        }
        Dispose();
    }

    /// <summary>
    /// regular picks the main slot; otherwise the lethal slot is reset first, so its changes start
    /// from its reset values. The write goes back to the same slot flag.
    /// </summary>
    static void Save(bool regular, Action<PlayerData> change)
    {
        PlayerData data = regular ? SaveLoad.LoadMainPlayerData() : SaveLoad.ResetAndReturnLethalMode();
        change(data);
        SaveLoad.WritePlayerData(regular, data);
    }

    /// <summary>The menu scene at the game's start, stepped past its loading screen.</summary>
    void BuildMenu()
    {
        // GameInitializer is added first so the saves are loaded before the menu nodes read them.
        Add(new GameInitializer());
        Add(new UpdateCoordinatorNode());
        audio = Add(new AudioManager());
        Add(Fill(Scene(new AchievementManager(), "SteamApiBridge", new SteamApiBridge())));
        settings = Add(BuildSettings());

        // Scene makes both arm sprites children of the boss, since they have no parent yet.
        boss = Fill(Scene(new BoilermanAnim(), "frontArm", new[] { new AnimatedSprite2D(), new AnimatedSprite2D() }));
        // The hierarchy is menuWorld, then bigModePivot, then the boss and menuRoot. The return
        // test checks that the boss is back under bigModePivot, and the continue tests check that
        // the game lands under menuWorld.
        menuWorld = new Node2D();
        bigModePivot = Add(new Node2D(), menuWorld);
        bigModePivot.AddChild(boss);
        Node2D menuRoot = Add(new Node2D(), bigModePivot);
        menuButtons = new BaseButton[3];
        // Each button sits under its own Sprite2D; the tests use index 0 to start, 1 for the
        // lethal-mode start and 2 to open settings.
        for (int i = 0; i < 3; i++) menuButtons[i] = Add(new BaseButton(), Add(new Sprite2D(), menuRoot));
        // Scene adds as children only the parentless nodes: menuWorld (carrying the pivot and
        // buttons), the title, the lock and the filled sub-managers. Texture arrays are not nodes
        // and the buttons already have parents, so both are skipped.
        Add(Fill(Scene(new MainMenuManager(), "boss", boss, "bigModePivot", bigModePivot, "menuWorld", menuWorld,
            "mainMenuButton", menuButtons, "primaryGameModeTitle", primaryTitle = new Label(), "lethalModeLock", lethalLock = new Control(),
            "boardTexArray", Textures(3), "boardLitTexArray", Textures(3), "titleCardTex", Textures(4),
            "crossoverWindow", Fill(new CrossoverManager()), "loadingSpinner", Fill(new LoadingScreen()),
            "chainController", Fill(Scene(new ChainController(), "menuRootNode", menuRoot, "chainGroupArray", new ChainGroup[0],
                "boardArray", new Sprite2D[0], "boardButtons", new BaseButton[0])),
            "roomTransitionSegment", new Sprite2D { Material = new ShaderMaterial() })));
        // 3.7 seconds steps past the loading screen.
        Tree.ProcessFor(3.7);
    }

    /// <summary>
    /// Called again in the prefs test on a new tree, so the button and slider fields then point at
    /// the new panel.
    /// </summary>
    SettingsManager BuildSettings()
    {
        var exitGroup = new Control();
        var confirmGroup = new Control();
        clearSmallUi = new Node2D();
        var clearBigUi = new Node2D();
        return Fill(Scene(new SettingsManager(),
            "exitButtonGroup", exitGroup, "mainMenuButton", toMenuButton = Add(new BaseButton(), exitGroup),
            "quitButton", quitButton = Add(new BaseButton(), exitGroup),
            "confirmButtonGroup", confirmGroup, "yesButton", yesButton = Add(new BaseButton(), confirmGroup),
            "noButton", Add(new BaseButton(), confirmGroup),
            "clearDataSmallUi", clearSmallUi, "clearDataMiniButton", clearMini = Add(new BaseButton(), clearSmallUi),
            "clearDataBigUi", clearBigUi, "clearDataConfirmButton", clearConfirm = Add(new BaseButton(), clearBigUi),
            "clearDataCancelButton", Add(new BaseButton(), clearBigUi),
            "audioSliderArray", sliders = new[] { new HSlider(), new HSlider(), new HSlider() },
            "languageThemeArray", new[] { new Theme(), new Theme(), new Theme(), new Theme() },
            "languageButtonScene", PackedScene.FromFactory(() =>
            {
                // Each language button is built with a Label child; the prefs test clicks the
                // second one.
                var button = new BaseButton();
                button.AddChild(new Label());
                return button;
            })));
    }

    /// <summary>The main game scene, as far as the start and the darts room's intro need it.</summary>
    Node BuildGame()
    {
        // Runs when the menu loads the scene, not when the test calls anything.
        game = new Node2D();
        game.AddChild(Fill(Scene(new SharedGameResources(), "currencyIconList", Textures(5))));
        game.AddChild(Fill(Scene(new SpriteNumberManager(), "fontTexArray", Textures(30))));
        GameTimer timer = Add(new GameTimer(), game);
        playerDarts = Fill(new PlayerDarts());
        // Scene makes the still parentless playerDarts a child of IntroManager.
        game.AddChild(Fill(Scene(new IntroManager(), "playerDarts", playerDarts, "gameTimer", timer)));
        var guardPivot = new Node2D();
        guardPivot.AddChild(new AnimatedSprite2D());
        guard = Fill(Scene(new Bodyguard(), "pivot", guardPivot, "resultTex", Textures(2),
            "costValue", new SpriteNumberControlNode(), "millionDisplay", new SpriteNumberControlNode()));
        // The guard, with its pivot child, becomes a child of the coordinator.
        game.AddChild(coordinator = Fill(Scene(new DartsIntroExitCoordinator(), "BodyguardAndGoButton", guard)));
        return game;
    }

    /// <summary>Start on a started game: the game slides in, the timer runs from the end of the slide.</summary>
    void Continue()
    {
        // 5.4 seconds covers the slide; the first test splits it into 5 and 0.4 to see the timer
        // still at 0 mid-slide.
        Assert.True(StandIn.Click(menuButtons[0]));
        Tree.ProcessFor(5.4);
    }

    [Fact]
    public void ContinueEntersTheSavedGameWithoutTheIntroAndStartsTheTimer()
    {
        Save(true, d => d.startedGame = true);
        BuildMenu();

        StandIn.Click(menuButtons[0]);
        Tree.ProcessFor(5);
        Assert.Equal(0, PlayerDataManager.GetTimer());
        Tree.ProcessFor(0.4);

        Assert.Same(menuWorld, game.GetParent());
        Assert.False(MainMenuManager.ON_MAIN_MENU);
        Assert.False(bigModePivot.Visible);
        Assert.True(playerDarts.Visible);
        long frames = PlayerDataManager.GetTimer();
        Assert.True(frames > 0);
        // One timer frame per loop tick: 30 ticks add exactly 30.
        Ticks(30);
        Assert.Equal(frames + 30, PlayerDataManager.GetTimer());
    }

    [Fact]
    public void NewGameRunsTheIntroUntilTheDartIsPickedUp()
    {
        BuildMenu();
        StandIn.Click(menuButtons[0]);
        // Starting a new game first runs the boss's stroll, so the main scene is not loaded yet.
        Assert.Null(game);

        // The walk-off button shows when the stroll ends; it zooms in and starts the intro.
        Get<AnimatedSprite2D>(boss, "theGuyStroll").EmitSignal("animation_finished");
        Assert.True(StandIn.Click(Get<TextureButton>(boss, "moveButton")));
        // 3.4 seconds here plus 7.6 below make the 11 seconds the NG+ test steps in one go.
        Tree.ProcessFor(3.4);
        Assert.True(IntroManager.INTRO_MODE);
        Assert.False(playerDarts.Visible);
        Assert.False(guard.Visible);
        Tree.ProcessFor(7.6);

        AnimatedSprite2D dartBegin = Get<AnimatedSprite2D>(coordinator, "dartBegin");
        Assert.True(dartBegin.Visible && dartBegin.IsPlaying());
        dartBegin.EmitSignal("animation_finished");
        Assert.True(StandIn.Click(guard.goButton));
        Tree.ProcessFor(0.8);

        AnimatedSprite2D dartPickup = Get<AnimatedSprite2D>(coordinator, "dartPickup");
        Assert.True(dartPickup.Visible && dartPickup.IsPlaying());
        // The game counts as started only when the pickup animation ends.
        Assert.False(PlayerDataManager.IsGameStarted());
        dartPickup.EmitSignal("animation_finished");

        Assert.False(IntroManager.INTRO_MODE);
        Assert.False(MainMenuManager.ON_MAIN_MENU);
        Assert.True(playerDarts.Visible);
        Assert.True(SaveLoad.LoadMainPlayerData().startedGame);
        Ticks(30);
        // Exactly 30 shows the timer began at 0 when the intro ended.
        Assert.Equal(30, PlayerDataManager.GetTimer());
    }

    [Theory]
    [InlineData(false, false, "MAIN_MENU_NEW_GAME")]
    [InlineData(true, false, "MAIN_MENU_CONTINUE_GAME")]
    [InlineData(false, true, "MAIN_MENU_NG_PLUS")]
    [InlineData(true, true, "MAIN_MENU_CONTINUE_GAME")]
    public void TheMenuOffersContinueThenNewGamePlusThenANewGame(bool started, bool completed, string title)
    {
        // Rows: nothing saved gives a new game; any started game shows Continue, even when
        // completed; completed but not started offers NG+. The lethal lock shows until the game is
        // completed.
        Save(true, d => { d.startedGame = started; d.completedGame = completed; d.NGPlus = completed ? 2 : 0; });
        BuildMenu();

        Assert.Equal(title, primaryTitle.Text);
        Assert.Equal(!completed, lethalLock.Visible);
    }

    [Fact]
    public void NewGamePlusStartsTheIntroWithTheCarriedCount()
    {
        // The NG+ count of 2 carries into the intro, and the slot stays the regular one.
        Save(true, d => { d.completedGame = true; d.NGPlus = 2; });
        BuildMenu();

        StandIn.Click(menuButtons[0]);
        Get<AnimatedSprite2D>(boss, "theGuyStroll").EmitSignal("animation_finished");
        StandIn.Click(Get<TextureButton>(boss, "moveButton"));
        Tree.ProcessFor(11);

        Assert.True(IntroManager.INTRO_MODE);
        Assert.True(Get<AnimatedSprite2D>(coordinator, "dartBegin").IsPlaying());
        Assert.Equal(2, PlayerDataManager.GetNewGamePlus());
        Assert.False(PlayerDataManager.IsLethalMode());
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void LethalModeStartsOnlyOnceTheMainGameIsCompleteAndTakesItsOwnSlot(bool completed)
    {
        // upgradeLevels[1] = 5 is saved only in the main slot.
        Save(true, d => { d.completedGame = completed; d.upgradeLevels[1] = 5; });
        BuildMenu();
        // -1 marks the attribute so the test can tell whether the lethal start rewrote it.
        PlayerDataManager.attributeLevels[2] = -1;

        StandIn.Click(menuButtons[1]);

        Assert.Equal(completed, File.Exists(UserPath("LM.sav")));
        Assert.Equal(completed, PlayerDataManager.IsCurrentSaveLethalMode());
        // When locked, no lethal file is made and the marker stays at -1; when completed, the
        // lethal slot brings the defaults back.
        Assert.Equal(completed ? AttributeDefaults.value[2] : -1, PlayerDataManager.attributeLevels[2]);
        if (!completed) return;
        Assert.True(PlayerDataManager.IsLethalMode());
        StandIn.Click(menuButtons[0]);
        Assert.False(PlayerDataManager.IsLethalMode());
        // Back on the main slot, attribute 2 is its default plus the 5 saved upgrade levels.
        Assert.Equal(AttributeDefaults.value[2] + 5, PlayerDataManager.attributeLevels[2]);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ReturningToTheMenuFreesTheGameAndClearsItsStaticState(bool fromTheEndRoom)
    {
        Save(true, d => d.startedGame = true);
        BuildMenu();
        Continue();
        Node2D firstGame = game;
        // Non-start values, so the checks below can see the reset.
        SetManager.CURRENT_SET = 3;
        DartModeControl.currentMode = DartModeControl.MODE_SR;
        WorldController.CURRENT_WORLD = WorldController.DARTS;
        PlayerDataManager.AddCurrency(0, 1234);

        if (fromTheEndRoom)
        {
            EndManager end = Fill(Scene(new EndManager(), "particlesArray", new GpuParticles2D[0]));
            game.AddChild(end);
            // Passing null to EnemyDestroyed brings up the end room's return button.
            end.EnemyDestroyed(null);
            Assert.True(StandIn.Click(Get<TextureButton>(end, "returnToMenu")));
        }
        else
        {
            // The Menu action opens the exit group; Yes saves the 1234 before anything is
            // processed.
            Input.ParseInputEvent(new InputEventAction { Action = "Menu", Pressed = true });
            Assert.True(StandIn.Click(toMenuButton));
            Assert.True(StandIn.Click(yesButton));
            Assert.Equal(new BigInteger(1234), SaveLoad.LoadMainPlayerData().currencyArray[0]);
        }
        // The game is still alive after 1 second and gone after 2.1.
        Tree.ProcessFor(1);
        Assert.True(GodotObject.IsInstanceValid(firstGame));
        Tree.ProcessFor(1.1);

        Assert.False(GodotObject.IsInstanceValid(firstGame));
        Assert.Equal(0, SetManager.CURRENT_SET);
        Assert.Equal(DartModeControl.MODE_REG, DartModeControl.currentMode);
        Assert.Equal(-1, WorldController.CURRENT_WORLD);
        Assert.True(MainMenuManager.ON_MAIN_MENU);
        Assert.Same(bigModePivot, boss.GetParent());

        // The second Continue makes a new game through the factory.
        Continue();
        Assert.NotSame(firstGame, game);
        Assert.Same(menuWorld, game.GetParent());
        Assert.False(MainMenuManager.ON_MAIN_MENU);
    }

    [Fact]
    public void TheDisplayButtonsSetTheWindowModeAndKeepItInTheOverrideFile()
    {
        BuildMenu();
        StandIn.Click(menuButtons[2]);
        var config = new ConfigFile();

        Assert.True(StandIn.Click(Get<BaseButton>(settings, "fullscreenButton")));
        Assert.Equal(DisplayServer.WindowMode.Fullscreen, DisplayServer.WindowGetMode());
        config.Load("user://window_override.cfg");
        Assert.Equal((int)DisplayServer.WindowMode.Fullscreen, (int)config.GetValue("display", "window/size/mode"));

        Assert.True(StandIn.Click(Get<BaseButton>(settings, "windowButton")));
        Assert.Equal(DisplayServer.WindowMode.Windowed, DisplayServer.WindowGetMode());
        config.Load("user://window_override.cfg");
        Assert.Equal((int)DisplayServer.WindowMode.Windowed, (int)config.GetValue("display", "window/size/mode"));
        // A click on the mode already set returns false.
        Assert.False(StandIn.Click(Get<BaseButton>(settings, "windowButton")));

        Assert.True(StandIn.Click(Get<BaseButton>(settings, "fullscreenButton")));
        // A new SceneTree reads the override file back at start.
        new SceneTree();
        Assert.Equal(DisplayServer.WindowMode.Fullscreen, DisplayServer.WindowGetMode());
    }

    [Theory]
    [InlineData(2, 2)]
    [InlineData(5, 4)]
    public void TheMusicArrowsStayWithinTheUnlockedRooms(int unlockedWorlds, int lastMusic)
    {
        Save(true, d => d.unlockedWorlds = unlockedWorlds);
        BuildMenu();
        StandIn.Click(menuButtons[2]);
        BaseButton left = Get<BaseButton>(settings, "musicLeft"), right = Get<BaseButton>(settings, "musicRight");
        Label name = Get<Label>(settings, "musicNameLabel");

        // Left fails on the first track. Right stops at lastMusic: 2 unlocked worlds give 2
        // presses, 5 give 4.
        Assert.False(StandIn.Click(left));
        int presses = 0;
        while (StandIn.Click(right)) presses++;

        Assert.Equal(lastMusic, presses);
        Assert.Equal("MUSIC_Name" + lastMusic, name.Text);
        Assert.True(StandIn.Click(left));
        Assert.Equal("MUSIC_Name" + (lastMusic - 1), name.Text);
    }

    [Fact]
    public void ClosingTheSettingsWritesThePrefsAndTheNextStartReadsThemBack()
    {
        Save(true, d => d.unlockedWorlds = 2);
        BuildMenu();
        StandIn.Click(menuButtons[2]);
        // Child 1 of the AudioManager is the music player.
        AudioStreamPlayer music = audio.GetChild<AudioStreamPlayer>(1);
        sliders[0].Value = 50;
        sliders[1].Value = 40;
        // 0.2 is consistent with 50% of 40%, the first two slider values.
        Assert.Equal(0.2f, music.VolumeLinear, 1e-6);
        StandIn.Click(Get<BaseButton>(settings, "musicRight"));
        Assert.True(StandIn.Click(Get<Control>(settings, "languageButtonContainer").GetChild<BaseButton>(1)));
        Assert.Equal("de", TranslationServer.GetLocale());
        // Nothing is written until the panel closes.
        Assert.False(File.Exists(UserPath("prefs.sav")));

        Assert.True(StandIn.Click(Get<TextureButton>(settings, "closeButton")));
        Assert.True(File.Exists(UserPath("prefs.sav")));

        // The next start: a new engine run with a new settings panel.
        foreach (Node child in Tree.Root.GetChildren()) child.Free();
        // Clears the SettingsManager instance and currentMusic too, so the new panel starts as on
        // a fresh run.
        ClearStatics();
        SceneTree next = new SceneTree();
        next.Root.AddChild(audio = new AudioManager());
        next.Root.AddChild(settings = BuildSettings());
        // 1.1 seconds lets the new panel read the prefs.
        next.ProcessFor(1.1);

        Assert.Equal(50, sliders[0].Value);
        Assert.Equal(40, sliders[1].Value);
        Assert.Equal(0.2f, audio.GetChild<AudioStreamPlayer>(1).VolumeLinear, 1e-6);
        Assert.Equal("de", TranslationServer.GetLocale());
        // The single right press from before comes back as track 1.
        Assert.Equal("MUSIC_Name1", Get<Label>(settings, "musicNameLabel").Text);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void QuittingSavesTheGameThenQuits(bool byClosingTheWindow)
    {
        BuildMenu();
        PlayerDataManager.AddCurrency(0, 77);
        sliders[2].Value = 40;

        if (byClosingTheWindow) Tree.RequestClose();
        else
        {
            StandIn.Click(menuButtons[2]);
            Assert.True(StandIn.Click(quitButton));
            // The quit button only asks; Yes quits.
            Assert.False(Tree.QuitRequested);
            Assert.True(StandIn.Click(yesButton));
        }

        Assert.True(Tree.QuitRequested);
        Assert.Equal(new BigInteger(77), SaveLoad.LoadMainPlayerData().currencyArray[0]);
        // The window's close button drops the unsaved settings.
        Assert.Equal(!byClosingTheWindow, File.Exists(UserPath("prefs.sav")));
    }

    [Fact]
    public void ClearingAllDataTakesTenConfirmsInARow()
    {
        Save(true, d => { d.startedGame = true; d.currencyArray[0] = 500; });
        Save(false, d => { d.startedGame = true; d.currencyArray[1] = 9; });
        BuildMenu();
        Assert.Equal("MAIN_MENU_CONTINUE_GAME", primaryTitle.Text);
        StandIn.Click(menuButtons[2]);
        Assert.True(clearSmallUi.Visible);

        StandIn.Click(clearMini);
        // Nine confirms are each accepted without clearing anything.
        for (int i = 0; i < 9; i++) Assert.True(StandIn.Click(clearConfirm));
        StandIn.Click(Get<BaseButton>(settings, "clearDataCancelButton"));
        // Cancel resets the count and hides the confirm button, so its click fails.
        Assert.False(StandIn.Click(clearConfirm));
        StandIn.Click(clearMini);
        for (int i = 0; i < 9; i++) StandIn.Click(clearConfirm);
        Assert.True(SaveLoad.LoadMainPlayerData().startedGame);
        Assert.Equal(new BigInteger(9), SaveLoad.MaybeLoadLethalModeData().currencyArray[1]);
        Assert.Equal("MAIN_MENU_CONTINUE_GAME", primaryTitle.Text);

        // The tenth confirm in a row clears both slots, hides the small clear UI and turns the
        // title back to a new game.
        StandIn.Click(clearConfirm);

        PlayerData main = SaveLoad.LoadMainPlayerData(), lethal = SaveLoad.MaybeLoadLethalModeData();
        Assert.False(main.startedGame);
        Assert.Equal(BigInteger.Zero, main.currencyArray[0]);
        Assert.False(lethal.startedGame);
        Assert.Equal(BigInteger.Zero, lethal.currencyArray[1]);
        Assert.Equal("MAIN_MENU_NEW_GAME", primaryTitle.Text);
        Assert.False(clearSmallUi.Visible);
        Assert.False(PlayerDataManager.IsGameStarted());
    }
}
