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
        ClearStatics();
    }

    /// <summary>The static state that the game keeps across rooms and games, back to its start values.</summary>
    protected static void ClearStatics()
    {
        UpgradeButton.Clear();
        DartModeControl.Clear();
        SetManager.Clear();
        BucketReservation.Clear();
        WorldController.CURRENT_WORLD = -1;
        WorldController.worldChangeListenerList.Clear();
        MainMenuManager.ON_MAIN_MENU = true;
        MainMenuManager.ENTERING_GAME = false;
        IntroManager.INTRO_MODE = false;
        Array.Fill(CostReductionManager.costReductionArray, 1.0);
        Array.Clear(GachaEquippedItems.foundItemEffectsToPowerMap);
        Array.Clear(GachaOwnedIems.allFoundItems);
        Array.Clear(GachaOwnedIems.allCompleteSets);
        GachaOwnedIems.TotalCount = 0;
        GachaEquippedItems.bagHasSpace = true;
        RollController.ROLL_IN_PROGRESS = false;
        Field(typeof(SettingsManager), "instance").SetValue(null, null);
        Field(typeof(SettingsManager), "currentMusic").SetValue(null, 0);
        GD.Randomize();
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

    /// <summary>A node of the scene with the [Export] members given, under its parent if one is given.</summary>
    protected static T N<T>(Node parent = null, params object[] pairs) where T : Node, new()
    {
        T node = Set(new T(), pairs);
        parent?.AddChild(node);
        return node;
    }

    /// <summary>
    /// Sets the node's [Export] members from name/value pairs and holds as children the member
    /// nodes that have no parent yet, as its scene file holds them.
    /// </summary>
    protected static T Scene<T>(T node, params object[] pairs) where T : Node
    {
        Set(node, pairs);
        for (int i = 1; i < pairs.Length; i += 2)
            foreach (Node child in pairs[i] is Node[] many ? many : new[] { pairs[i] as Node })
                if (child != null && child.GetParent() == null) node.AddChild(child);
        return node;
    }

    /// <summary>How many levels deep Fill makes the game's own nodes (below that, engine nodes only).</summary>
    protected virtual int OwnLevels => 4;

    /// <summary>
    /// Sets the [Export] members given, then gives every other unset one a plain value as the
    /// scene's plain parts: a placeholder texture, a shader material, an engine node or one of
    /// the game's own nodes, filled in turn (nodes become children); arrays hold 5 nodes or 40
    /// other values.
    /// </summary>
    protected T Fill<T>(T node, params object[] pairs) where T : Node => Wire(Set(node, pairs), 0);

    private T Wire<T>(T node, int depth) where T : Node
    {
        for (Type t = node.GetType(); t.Namespace != "Godot"; t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (f.IsDefined(typeof(ExportAttribute)) && f.GetValue(node) == null) f.SetValue(node, Make(f.FieldType, node, depth));
        return node;
    }

    private object Make(Type t, Node parent, int depth)
    {
        if (t.IsArray)
        {
            Type e = t.GetElementType();
            Array array = Array.CreateInstance(e, typeof(Node).IsAssignableFrom(e) ? 5 : 40);
            for (int i = 0; i < array.Length; i++) array.SetValue(Make(e, parent, depth), i);
            return array;
        }
        if (t == typeof(Texture2D)) return new PlaceholderTexture2D { Size = new Vector2(60, 60) };
        if (t.IsAbstract || t == typeof(PackedScene) || !typeof(GodotObject).IsAssignableFrom(t) || depth >= OwnLevels && t.Namespace != "Godot") return null;
        if (t == typeof(Material)) return new ShaderMaterial();
        object made = Activator.CreateInstance(t, true);
        if (made is Node node)
        {
            parent.AddChild(node);
            Wire(node, depth + 1);
        }
        return made;
    }

    protected static T With<T>(T parent, params Node[] children) where T : Node
    {
        foreach (Node child in children) parent.AddChild(child);
        return parent;
    }

    protected static T[] Many<T>(int count, Func<T> make) => Enumerable.Range(0, count).Select(_ => make()).ToArray();

    /// <summary>Animations of one blank frame each, played once at 2 frames a second.</summary>
    protected static SpriteFrames Frames(params string[] names)
    {
        SpriteFrames frames = new SpriteFrames();
        foreach (string name in names.Append("default"))
        {
            frames.AddAnimation(name);
            frames.AddFrame(name, new PlaceholderTexture2D());
            frames.SetAnimationLoop(name, false);
            frames.SetAnimationSpeed(name, 2);
        }
        return frames;
    }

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
