using System;
using System.IO;
using Godot;
using Xunit;

// The game keeps static state (the save slot, listeners, instances), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests;

/// <summary>
/// A fresh start of the game on the engine stand-in for each test: user:// is a new temp folder,
/// the tree is new, and the static state is cleared as the menu does before a new game.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string UserDir;
    protected readonly SceneTree Tree;

    protected GameTest()
    {
        UserDir = Directory.CreateTempSubdirectory("game-test-").FullName;
        OS.SetUserDataDir(UserDir);
        Tree = new SceneTree();
        UpgradeButton.Clear();
        DartModeControl.Clear();
        SetManager.Clear();
        BucketReservation.Clear();
    }

    /// <summary>
    /// The game's start nodes: GameInitializer loads the saves, then the loop that the listeners
    /// register with; then the menu's Start picks the regular slot.
    /// </summary>
    protected UpdateCoordinatorNode StartGame()
    {
        Add(new GameInitializer());
        UpdateCoordinatorNode loop = Add(new UpdateCoordinatorNode());
        PlayerDataManager.SetDataForGame(false);
        return loop;
    }

    protected T Add<T>(T node, Node parent = null) where T : Node
    {
        (parent ?? Tree.Root).AddChild(node);
        return node;
    }

    /// <summary>Steps the engine until the loop has run the given number of its 30 ticks a second.</summary>
    protected void Ticks(int count)
    {
        int start = UpdateCoordinatorNode.instance.frame;
        while (UpdateCoordinatorNode.instance.frame < start + count) Tree.Process(0.034);
    }

    protected string UserPath(string name) => Path.Combine(UserDir, name);

    public void Dispose()
    {
        // Leaving the tree unregisters the nodes' listeners, as freeing the game scene does.
        foreach (Node child in Tree.Root.GetChildren()) child.Free();
        Directory.Delete(UserDir, true);
    }
}
