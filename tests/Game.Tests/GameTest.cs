using System;
using System.IO;
using System.Linq;
using System.Reflection;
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

    /// <summary>The named field (instance or static, of any access) of the type or of its nearest base that has it.</summary>
    protected static FieldInfo Field(Type type, string name)
    {
        for (Type t = type; t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null) return f;
        }
        throw new MissingFieldException(type.Name, name);
    }

    /// <summary>Sets the target's fields, as its [Export] members, from name/value pairs.</summary>
    protected static T Set<T>(T target, params object[] namesAndValues)
    {
        for (int i = 0; i < namesAndValues.Length; i += 2) Field(target.GetType(), (string)namesAndValues[i]).SetValue(target, namesAndValues[i + 1]);
        return target;
    }

    protected static T Get<T>(object target, string name) => (T)Field(target.GetType(), name).GetValue(target);

    /// <summary>Blank textures, size x size px (1 x 1, a placeholder's own size, by default).</summary>
    protected static Texture2D[] Textures(int count, int size = 1) =>
        Enumerable.Range(0, count).Select(_ => (Texture2D)new PlaceholderTexture2D { Size = new Vector2(size, size) }).ToArray();

    public void Dispose()
    {
        // Leaving the tree unregisters the nodes' listeners, as freeing the game scene does.
        foreach (Node child in Tree.Root.GetChildren()) child.Free();
        Directory.Delete(UserDir, true);
    }
}
