/*
 * Switches the scene between intro and gameplay by hiding or showing the player, the darts and the
 * world UI. The static instance is set in _Ready, so CompleteIntro and StartGameNoIntro need that
 * node to have been readied first.
 */
using Godot;

public partial class IntroManager : Node {
    static internal bool INTRO_MODE = false;

    static IntroManager instance;

    [Export]
    PlayerDarts playerDarts;
    [Export]
    AnimatedSprite2D player;
    [Export]
    Control worldUi;
    [Export]
    GameTimer gameTimer;

    public override void _Ready() {
        instance = this;
        // Applies whatever mode the static flag holds when the scene loads.
        ChanceIntroStatus(INTRO_MODE);
    }

    public void ChanceIntroStatus(bool isIntro) {
        playerDarts.setActiveStatus(!isIntro);
        player.Visible = !isIntro;
        // Darts are reset on every switch, entering or leaving the intro.
        playerDarts.Reset();
        playerDarts.Visible = !isIntro;
        worldUi.Visible = !isIntro;
    }

    public static void CompleteIntro() {
        INTRO_MODE = false;
        instance.ChanceIntroStatus(INTRO_MODE);
        // The game is marked as started and the menu flag is cleared before saving, so the save
        // records both, and the timer starts only after that.
        PlayerDataManager.MarkGameStarted();
        MainMenuManager.ON_MAIN_MENU = false;
        
        PlayerDataManager.SaveGame(false);
        instance.gameTimer.Begin();
        
    }

    public static void StartGameNoIntro() {
        INTRO_MODE = false;
        instance.gameTimer.Begin();
    }
}
