/*
 * Switches the active world: only the world node at the chosen index is shown. Outside intro mode,
 * only that index's player gear is also shown, activated and reset. Then worldUI is told,
 * CURRENT_WORLD is updated and every registered listener is notified. Each button in worldUI maps
 * its index to a world id; locked worlds are ignored, and pressing the current world's button
 * closes the shop instead. Static ChangeWorld goes through the instance stored in _Ready, so it
 * relies on _Ready having run.
 */
using Godot;
using System.Collections.Generic;

public partial class WorldController : Node
{
    internal const int DARTS = 0;
    internal const int SCRATCH = 1;
    internal const int PACHI = 2;
    internal const int SUSHI = 3;
    internal const int GACHA = 4;
    internal const int END_GAME = 5;

    /// <summary>
    /// -1 means no world yet, so the first OnWorldChange(DARTS) call in _Ready is not skipped.
    /// </summary>
    public static int CURRENT_WORLD = -1;

    public static List<WorldChangeListener> worldChangeListenerList = new List<WorldChangeListener>();

    // Godot Exports
    [Export]
    private Node2D[] worlds;

    [Export]
    private PlayerGear[] playerGearForWorld;

    [Export]
    private AnimatedSprite2D playerAnim;

    [Export]
    private WorldUI worldUI;

    // Static ref to self
    private static WorldController instance;

    public override void _Ready()
    {
        for (int i = 0; i < worldUI.worldButtons.Length; i++)
        {
            // Copied on each iteration so each lambda captures its own index rather than the
            // shared loop variable.
            int newWorld = i;
            worldUI.worldButtons[i].Pressed += () =>
            {
                if (!IsWorldUnlocked(newWorld))
                {
                    return;
                }
                if (newWorld == DARTS)
                {
                    PlayerDataManager.UpdateTutCounter(TutorialCounter.TUTORIAL_BACK_TO_DARTS, 1);
                }
                if (newWorld == CURRENT_WORLD)
                {
                    worldUI.CloseShop();
                } else
                {
                    OnWorldChange(newWorld);
                }
            };
        }
        OnWorldChange(DARTS);

        instance = this;
    }

    private void OnWorldChange(int newWorld)
    {
        if (CURRENT_WORLD == newWorld)
        {
            return;
        }
        for (int i = 0; i < worlds.Length; i++)
        {
            worlds[i].Visible = newWorld == i;
        }

        if (!IntroManager.INTRO_MODE)
        {
            for (int i = 0; i < playerGearForWorld.Length; i++)
            {
                playerGearForWorld[i].Visible = newWorld == i;
                playerGearForWorld[i].setActiveStatus(newWorld == i);
                if (newWorld == i) {
                    playerGearForWorld[i].Reset();
                }
            }
        }

        worldUI.OnWorldChange(newWorld);

        // Set after worldUI is told, so worldUI.OnWorldChange still sees the old CURRENT_WORLD,
        // while the listeners that run afterwards see the new one.
        CURRENT_WORLD = newWorld;
        for (int i = 0; i < worldChangeListenerList.Count; i++)
        {
            worldChangeListenerList[i].OnWorldChange(); 
        }
    }

    public static void ChangeWorld(int newWorld)
    {
        instance.OnWorldChange(newWorld);
    }

    internal static bool IsWorldUnlocked(int worldId)
    {
        if (worldId == DARTS)
        {
            return true;
        }
        // Unlocked worlds form a prefix: for example, GetUnlockedWorlds() returning 2 unlocks
        // DARTS, SCRATCH and PACHI.
        return worldId <= PlayerDataManager.GetUnlockedWorlds();
    }

    internal static void AddWorldListener(WorldChangeListener worldChangeListener)
    {
        worldChangeListenerList.Add(worldChangeListener);
    }

    internal static void ClearWorldListener(WorldChangeListener worldChangeListener)
    {
        worldChangeListenerList.Remove(worldChangeListener);
    }
}
