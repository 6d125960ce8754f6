/*
 * Runs the end-of-game results screen: it drops in the results board, counts down remaining
 * enemies, then opens an exit portal. Enemies report their destruction through EnemyDestroyed; the
 * last one activates the portal and shows the return-to-menu button. Clicks are tested with
 * CheckPortalClick, and PortalActivated starts the shrink animation that _Process drives each
 * frame.
 */
using Godot;
using System.Collections.Generic;

public partial class EndManager : Node
{
    [Export] TextureRect fortuneMillTitleCard;
    [Export] Texture2D goldTitleCard;
    [Export] Texture2D[] ngPlusTitleCardArray;

    [Export] SpriteNumberControlNode portalNumber;
    [Export] Node2D inactivePortalGroup;
    [Export] Node2D activePortal;

    [Export] Label timeTakenDisplay;

    [Export] TextureButton returnToMenu;
    [Export] Label returnToMenuLabel;
    float returnToMenuAnimTimer = 0;

    [Export] TextureButton LavaButton;
    [Export] Label lavaLabel;

    [Export] GpuParticles2D[] particlesArray;

    const float BOARD_INTRO_DURATION = 1.6f, BOARD_START_Y = -276, BOARD_GOAL_Y = -36;
    /// <summary>
    /// Starts negative, so the board only begins its 1.6 s drop after about 5.75 s (4.15 s of wait
    /// plus the intro length), finishing about 7.35 s in.
    /// </summary>
    float boardIntroTimer = -(BOARD_INTRO_DURATION + 4.15f);
    [Export] Node2D resultsBoard;

    float portalExitTimer = 0;
    const float PORTAL_EXIT_DURATION = 0.72f;

    [Export] FloatUpAndFadeControl secretPopup;
    bool secretShown = false;

    public List<EndEnemy> enemyList = new List<EndEnemy>();

    public override void _Ready()
    {
        activePortal.Hide();
        inactivePortalGroup.Show();
        timeTakenDisplay.Text = Utils.TranslationReplace("END_IN_JUST_TIME", Utils.FramesToTimeString(PlayerDataManager.GetTimer(), ":", true));
        returnToMenu.Pressed += () => { MainMenuManager.ReturnToMenu(); };
        returnToMenu.Hide();
        returnToMenu.Position = new Vector2(964, 0);

        LavaButton.Pressed += () => { lavaLabel.Visible = !lavaLabel.Visible; };

        resultsBoard.Position = new Vector2(resultsBoard.Position.X, BOARD_START_Y);

        // Lethal mode takes priority over New Game Plus, and the NG+ index is clamped, so NG+ 5
        // with three textures shows the last one (index 2).
        if ( PlayerDataManager.IsLethalMode() ) fortuneMillTitleCard.Texture = goldTitleCard;
        else if ( PlayerDataManager.GetNewGamePlus() > 0 )
        {
            fortuneMillTitleCard.Texture = ngPlusTitleCardArray[Utils.clampI((int)PlayerDataManager.GetNewGamePlus(), 0, ngPlusTitleCardArray.Length - 1)];
        }
    }

    public override void _Process(double delta)
    {
        // Slides the button in from x 964 to x 709 over about one second of visible time.
        if ( returnToMenu.Visible && returnToMenuAnimTimer < 1 )
        {
            returnToMenuAnimTimer += (float)delta;
            returnToMenu.Position = new Vector2(Utils.smoothstep(964, 709, returnToMenuAnimTimer), 0);
        }
        if (returnToMenuLabel.Visible)
        {
            returnToMenuLabel.SelfModulate = returnToMenu.IsHovered() ? Utils.DEFAULT_COLOR : Utils.LIGHT_INACTIVE_COLOR;
        }

        if ( boardIntroTimer < BOARD_INTRO_DURATION )
        {
            boardIntroTimer += (float)delta;
            float boardT = boardIntroTimer / BOARD_INTRO_DURATION;
            resultsBoard.Position = new Vector2(resultsBoard.Position.X, Utils.easeOutBack(BOARD_START_Y, BOARD_GOAL_Y, boardT));
            // This branch stops running once the timer passes the duration, so the particles
            // restart only on that one frame.
            if (boardT >= 1)
            {
                foreach (GpuParticles2D i in particlesArray) i.Restart();
            }
        }

        // Counts down from 0.72 s, so exitT runs from 1 down to 0 and the portal shrinks.
        if ( portalExitTimer > 0 )
        {
            portalExitTimer -= (float)delta;
            float exitT = portalExitTimer / PORTAL_EXIT_DURATION;
            float exitScale = Utils.easeOutBack(0, 1.1f, exitT);
            // Squaring exaggerates any overshoot above full size.
            if (exitScale > 1) exitScale *= exitScale;
            activePortal.Scale = new Vector2(exitScale, exitScale);
            // Fires once, when under 0.144 s of the exit remains.
            if ( exitT < 0.2 && !secretShown )
            {
                secretShown = true;
                secretPopup.Init();
                secretPopup.Start(0, 3.6f);
            }
        }
    }

    public void EnemyDestroyed( EndEnemy enemy )
    {
        enemyList.Remove(enemy);
        // Until the list empties, only the counter changes; the portal swap happens when the count
        // reaches zero.
        if ( enemyList.Count > 0 )
        {
            portalNumber.UpdateValue(enemyList.Count.ToString(), -1);
            return;
        }
        
        inactivePortalGroup.Hide();
        activePortal.Show();
        returnToMenu.Show();
        // Restarting the timer lets _Process replay the slide-in.
        returnToMenuAnimTimer = 0;
    }

    internal bool CheckPortalClick(Vector2 position)
    {
        if (!activePortal.Visible) return false;
        // Compares squared distances against a 36 px radius, which avoids a square root.
        return (position.DistanceSquaredTo(activePortal.Position) < (36 * 36));
    }

    internal Vector2 GetPortalSelectPosition()
    {
        return activePortal.Position + new Vector2(0, -48);
    }

    internal void PortalActivated()
    {
        portalExitTimer = PORTAL_EXIT_DURATION;
    }

    public override void _Notification(int what)
    {
        // Rebuilds the time text so it follows a language change.
        if (what == NotificationTranslationChanged)
        {
            timeTakenDisplay.Text = Utils.TranslationReplace("END_IN_JUST_TIME", Utils.FramesToTimeString(PlayerDataManager.GetTimer(), ":", true));
        }
    }

}
