/*
 * Drives a scratch-ticket panel with two views: a pre-game overview showing the chosen ticket's
 * logo, title, description key and best win, and a game view showing score and lives. SelectGame
 * always returns to the overview, and the next SetPointsAndLives call switches to the game view.
 * _Ready stores the node in a static instance for other code to reach.
 */
using System.Numerics;
using Godot;

public partial class ScratchUiDisplay : Control
{

    public static string[] ticketNames = ["Crazy Cash Circles", "Money Maze Madness", "High Roller Heist", "Starry Night Delight", "Super Celestial Riches"];

    private static Color LOW_HP_COLOR = new(1,0.3f,0.2f,1);
    private static Color NO_HP_COLOR = new(0.5f,0.2f,0.1f,1);

    [Export] public CanvasItem InitialOverview;
    [Export] public TextureRect[] gameLogo;
    [Export] public Label gameTitle;
    [Export] public Label gameDesc;
    [Export] public Texture2D[] ticketTextureArray;
    [Export] public CanvasItem GameOverview;
    [Export] public SpriteNumberControlNode currentScore;
    [Export] public SpriteNumberControlNode bestScore;
    [Export] public CanvasItem[] livesElements;
    [Export] public Label livesLabel;
    [Export] public SpriteNumberControlNode livesValue;

    public static ScratchUiDisplay instance;

    public override void _Ready()
    {
        instance = this;
    }

    private void convertToGameMode(int gameIndex)
    {
        InitialOverview.Hide();
        GameOverview.Show();
        // Lives widgets appear only for ticket indices 1 and 2; every other index hides them.
        bool showLives = (gameIndex == 1 || gameIndex == 2);
        for (int i = 0; i < livesElements.Length; i++)
        {
            livesElements[i].Visible = showLives;
        }
    }

    public void SelectGame(int gameIndex)
    {
        InitialOverview.Show();
        GameOverview.Hide();

        for (int i = 0; i < gameLogo.Length; i++)
        {
            // gameIndex must be valid for both ticketTextureArray and the five-entry ticketNames.
            gameLogo[i].Texture = ticketTextureArray[gameIndex];
        }
        gameTitle.Text = ticketNames[gameIndex];
        // Index 3 yields the key "SCRATCH_TICKET_Desc3".
        gameDesc.Text = "SCRATCH_TICKET_Desc"+gameIndex;
        bestScore.UpdateValue(CurrencyManager.GetBigIntForDisplay(PlayerDataManager.GetBestTicketWin(gameIndex)));
    }

    public void SetPointsAndLives(int gameIndex, BigInteger points, int lives)
    {
        // Switches only once, since GameOverview stays visible until SelectGame hides it.
        if(!GameOverview.Visible) convertToGameMode(gameIndex);

        currentScore.UpdateValue(CurrencyManager.GetBigIntForDisplay(points));
        // More than one life uses the default color, exactly one uses red, and zero or fewer uses
        // dark brown.
        if(lives > 1) livesLabel.SelfModulate = Utils.DEFAULT_COLOR;
        else if (lives == 1) livesLabel.SelfModulate = LOW_HP_COLOR;
        else livesLabel.SelfModulate = NO_HP_COLOR;
        livesValue.UpdateValue(lives.ToString());
    }


}
