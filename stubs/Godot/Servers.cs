// Stand-in for the Godot engine (written from its callers in this project, not from Godot's source).
// The engine's singletons: GD, OS, ProjectSettings (paths), DisplayServer, RenderingServer (does
// nothing), TranslationServer (returns keys or a host's translations), ResourceLoader (a registry) and Geometry2D.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Godot;

public static class GD
{
    private static Random _random = new Random();

    public static float Randf() => (float)_random.NextDouble();

    public static void Randomize() => _random = new Random();

    /// <summary>
    /// The seed is folded to 32 bits and feeds System.Random. Randf therefore gives other numbers
    /// than Godot gives for the same seed.
    /// </summary>
    public static void Seed(ulong seed) => _random = new Random((int)(seed ^ (seed >> 32)));

    public static void Print(string what) => Console.Out.WriteLine(what);

    public static void Print(params object[] what) => Console.Out.WriteLine(Join(what));

    public static void PrintErr(string what) => Console.Error.WriteLine(what);

    public static void PrintErr(params object[] what) => Console.Error.WriteLine(Join(what));

    private static string Join(object[] what) =>
        what == null ? "" : string.Concat(what.Select(o => o is IFormattable f
            ? f.ToString(null, System.Globalization.CultureInfo.InvariantCulture)
            : o?.ToString() ?? "<null>"));
}

/// <summary>
/// Where user:// and res:// are on disk. user:// is OS.SetUserDataDir's folder, else the
/// GODOT_USER_DIR environment variable, else a folder in the temp directory. res:// is the
/// GODOT_RES_DIR environment variable, else the nearest folder at or above the current directory
/// that holds project.godot, else the current directory.
/// </summary>
public static class ProjectSettings
{
    public static string GlobalizePath(string path)
    {
        if (path == null) return null;
        if (path.StartsWith("user://")) return Path.Combine(OS.GetUserDataDir(), path["user://".Length..]);
        if (path.StartsWith("res://")) return Path.Combine(ResourceDir(), path["res://".Length..]);
        return path;
    }

    internal static string ResourceDir()
    {
        string env = Environment.GetEnvironmentVariable("GODOT_RES_DIR");
        if (!string.IsNullOrEmpty(env)) return env;
        string cwd = Directory.GetCurrentDirectory();
        for (var dir = new DirectoryInfo(cwd); dir != null; dir = dir.Parent)
            if (File.Exists(Path.Combine(dir.FullName, "project.godot"))) return dir.FullName;
        return cwd;
    }
}

public static class OS
{
    private static string _userDataDir;

    /// <summary>The folder user:// stands for (made if missing).</summary>
    public static string GetUserDataDir()
    {
        string dir = _userDataDir;
        if (string.IsNullOrEmpty(dir)) dir = Environment.GetEnvironmentVariable("GODOT_USER_DIR");
        if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Path.GetTempPath(), "godot-standin-user");
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>Stand-in: sets the folder user:// stands for (null goes back to the default).</summary>
    public static void SetUserDataDir(string path) => _userDataDir = path;

    public static string GetLocaleLanguage() => System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;

    /// <summary>Nothing is opened.</summary>
    public static Error ShellOpen(string uri)
    {
        return Error.Ok;
    }
}

public static class DisplayServer
{
    public enum WindowMode : long
    {
        Windowed = 0,
        Fullscreen = 3,
    }

    private static readonly Dictionary<int, WindowMode> _modes = new();

    public static WindowMode WindowGetMode(int windowId = 0) =>
        _modes.TryGetValue(windowId, out var mode) ? mode : WindowMode.Windowed;

    /// <summary>
    /// The mode is only recorded for the window id, and no window changes. Godot switches the real
    /// window.
    /// </summary>
    public static void WindowSetMode(WindowMode mode, int windowId = 0) => _modes[windowId] = mode;

    /// <summary>
    /// A new start: the window is windowed unless project.godot names an override file
    /// (config/project_settings_override) whose display section holds window/size/mode.
    /// </summary>
    internal static void Reset()
    {
        _modes.Clear();
        string project = ProjectSettings.GlobalizePath("res://project.godot");
        var match = Regex.Match(File.Exists(project) ? File.ReadAllText(project) : "", "config/project_settings_override=\"([^\"]*)\"");
        var config = new ConfigFile();
        if (match.Success && config.Load(match.Groups[1].Value) == Error.Ok && config.GetValue("display", "window/size/mode").Obj != null)
            _modes[0] = (WindowMode)(int)config.GetValue("display", "window/size/mode");
    }
}

public partial class RenderingServerInstance : GodotObject
{
    internal RenderingServerInstance() { }
}

/// <summary>Draws nothing. Canvas items get fresh Rids; frame_post_draw fires after each step.</summary>
public static class RenderingServer
{
    public enum CanvasItemTextureFilter : long
    {
        Nearest = 1,
    }

    public class SignalName
    {
        public static readonly StringName FramePostDraw = "frame_post_draw";
    }

    public static RenderingServerInstance Singleton { get; } = new RenderingServerInstance();

    public static Rid CanvasItemCreate() => Rid.New();
    public static void CanvasItemSetParent(Rid item, Rid parent) { }
    public static void CanvasItemSetDefaultTextureFilter(Rid item, CanvasItemTextureFilter filter) { }
    public static void CanvasItemSetVisible(Rid item, bool visible) { }
    public static void CanvasItemSetTransform(Rid item, Transform2D transform) { }
    public static void CanvasItemSetModulate(Rid item, Color color) { }
    public static void CanvasItemSetSelfModulate(Rid item, Color color) { }
    public static void CanvasItemSetZIndex(Rid item, int zIndex) { }
    public static void CanvasItemSetDrawIndex(Rid item, int index) { }
    public static void CanvasItemSetMaterial(Rid item, Rid material) { }
    public static void CanvasItemClear(Rid item) { }
    public static void CanvasItemAddTextureRect(Rid item, Rect2 rect, Rid texture, bool tile = false, Color? modulate = null, bool transpose = false) { }
    public static void CanvasItemAddTextureRectRegion(Rid item, Rect2 rect, Rid texture, Rect2 srcRect, Color? modulate = null, bool transpose = false, bool clipUV = true) { }
    public static void CanvasItemAddMultimesh(Rid item, Rid mesh, Rid texture = default) { }
}

/// <summary>
/// No translations are shipped: Translate returns its key, unless a host added a Translation of
/// the current locale that holds the message.
/// </summary>
public static class TranslationServer
{
    private static string _locale = "en";
    private static readonly List<Translation> _translations = new();

    public static StringName Translate(StringName message, StringName context = null)
    {
        foreach (var translation in _translations)
        {
            // The locale must match exactly here. Godot also uses a translation whose language
            // matches, such as en for en_US.
            if (translation.Locale != _locale) continue;
            StringName found = translation.GetMessage(message, context);
            if (!found.IsEmpty) return found;
        }
        return message ?? new StringName();
    }

    public static void AddTranslation(Translation translation) => _translations.Add(translation);

    public static string GetLocale() => _locale;

    internal static void Reset()
    {
        _locale = "en";
        _translations.Clear();
    }

    /// <summary>Keeps the locale and sends NotificationTranslationChanged to every node in the tree.</summary>
    public static void SetLocale(string locale)
    {
        _locale = locale;
        SceneTree.CurrentOrNull?.Root.PropagateNotification((int)Node.NotificationTranslationChanged);
    }
}

/// <summary>
/// Resources by path. A host registers what a path holds (Register); an unregistered image path
/// gives a blank PlaceholderTexture2D, an audio path a blank AudioStream; scenes (.tscn) must be
/// registered (PackedScene.FromFactory).
/// Threaded loads finish at once.
/// </summary>
public static class ResourceLoader
{
    public enum ThreadLoadStatus : long
    {
        InvalidResource = 0,
        Failed = 2,
        Loaded = 3,
    }

    public enum CacheMode : long
    {
        Reuse = 1,
    }

    private static readonly Dictionary<string, Resource> _resources = new();
    private static readonly Dictionary<string, Resource> _threaded = new();
    private static readonly object _lock = new();

    private static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg", ".webp", ".svg", ".bmp", ".tga" };
    private static readonly string[] AudioExtensions = { ".wav", ".ogg", ".mp3" };

    /// <summary>Stand-in: Load(path) returns this resource from now on.</summary>
    public static void Register(string path, Resource resource)
    {
        lock (_lock)
        {
            if (resource == null) _resources.Remove(path);
            else
            {
                if (string.IsNullOrEmpty(resource.ResourcePath)) resource.ResourcePath = path;
                _resources[path] = resource;
            }
        }
    }

    public static Resource Load(string path, string typeHint = "", CacheMode cacheMode = CacheMode.Reuse)
    {
        // The typeHint and cacheMode arguments are not read here. Godot uses them to pick a loader
        // and to decide whether a cached resource is reused.
        var resource = Resolve(path, null);
        if (resource == null) GD.PrintErr($"Resource not found: {path}");
        return resource;
    }

    public static Error LoadThreadedRequest(string path, string typeHint = "", bool useSubThreads = false, CacheMode cacheMode = CacheMode.Reuse)
    {
        var resource = Resolve(path, null);
        lock (_lock) _threaded[path] = resource;
        return Error.Ok;
    }

    public static ThreadLoadStatus LoadThreadedGetStatus(string path, Collections.Array progress = null)
    {
        Resource resource;
        bool requested;
        lock (_lock) requested = _threaded.TryGetValue(path, out resource);
        if (!requested) return ThreadLoadStatus.InvalidResource;
        if (progress != null)
        {
            if (progress.Count == 0) progress.Add(1.0);
            else progress[0] = 1.0;
        }
        return resource != null ? ThreadLoadStatus.Loaded : ThreadLoadStatus.Failed;
    }

    public static Resource LoadThreadedGet(string path)
    {
        lock (_lock)
        {
            if (_threaded.Remove(path, out var resource)) return resource;
        }
        // A path that was never requested falls back to a plain Load here. Godot reports an error
        // and returns null for it.
        return Load(path);
    }

    private static Resource Resolve(string path, Type wanted)
    {
        if (string.IsNullOrEmpty(path)) return null;
        lock (_lock)
        {
            if (_resources.TryGetValue(path, out var known))
                return wanted == null || wanted.IsInstanceOfType(known) ? known : null;
            Resource made = MakeBlank(path, wanted);
            if (made != null)
            {
                made.ResourcePath = path;
                _resources[path] = made;
            }
            return made;
        }
    }

    private static Resource MakeBlank(string path, Type wanted)
    {
        string ext = Path.GetExtension(path).ToLowerInvariant();
        Resource byExtension = ImageExtensions.Contains(ext) ? new PlaceholderTexture2D()
            : AudioExtensions.Contains(ext) ? new AudioStream()
            : null;
        if (wanted == null || (byExtension != null && wanted.IsInstanceOfType(byExtension))) return byExtension;
        if (typeof(Texture).IsAssignableFrom(wanted) && wanted.IsAssignableFrom(typeof(PlaceholderTexture2D)))
            return new PlaceholderTexture2D();
        if (typeof(Resource).IsAssignableFrom(wanted) && wanted != typeof(Resource) && !wanted.IsAbstract
            && wanted != typeof(PackedScene) && wanted.GetConstructor(Type.EmptyTypes) != null)
            return (Resource)Activator.CreateInstance(wanted);
        return null;
    }
}

public static class Geometry2D
{
    /// <summary>Even-odd rule: whether the point is inside the polygon.</summary>
    public static bool IsPointInPolygon(Vector2 point, Vector2[] polygon)
    {
        if (polygon == null || polygon.Length < 3) return false;
        bool inside = false;
        for (int i = 0, j = polygon.Length - 1; i < polygon.Length; j = i++)
        {
            var a = polygon[i];
            var b = polygon[j];
            if ((a.Y > point.Y) != (b.Y > point.Y) &&
                point.X < (b.X - a.X) * (point.Y - a.Y) / (b.Y - a.Y) + a.X)
                inside = !inside;
        }
        return inside;
    }

    /// <summary>Delaunay triangles of the points (Bowyer-Watson): three point indices a triangle.</summary>
    public static int[] TriangulateDelaunay(Vector2[] points)
    {
        if (points == null || points.Length < 3) return System.Array.Empty<int>();
        int n = points.Length;
        var p = new (double X, double Y)[n + 3];
        double minX = double.MaxValue, minY = double.MaxValue, maxX = double.MinValue, maxY = double.MinValue;
        for (int i = 0; i < n; i++)
        {
            p[i] = (points[i].X, points[i].Y);
            minX = Math.Min(minX, p[i].X);
            minY = Math.Min(minY, p[i].Y);
            maxX = Math.Max(maxX, p[i].X);
            maxY = Math.Max(maxY, p[i].Y);
        }
        double span = Math.Max(Math.Max(maxX - minX, maxY - minY), 1e-9) * 20;
        double midX = (minX + maxX) / 2, midY = (minY + maxY) / 2;
        p[n] = (midX - span, midY - span);
        p[n + 1] = (midX, midY + span);
        p[n + 2] = (midX + span, midY - span);

        var triangles = new List<(int A, int B, int C)> { (n, n + 1, n + 2) };
        for (int i = 0; i < n; i++)
        {
            var bad = triangles.Where(t => InCircumcircle(p, t, p[i])).ToList();
            var edges = new List<(int, int)>();
            foreach (var t in bad)
            {
                foreach (var e in new[] { (t.A, t.B), (t.B, t.C), (t.C, t.A) })
                {
                    bool shared = bad.Any(o => !o.Equals(t) && HasEdge(o, e.Item1, e.Item2));
                    if (!shared) edges.Add(e);
                }
            }
            triangles.RemoveAll(t => bad.Contains(t));
            foreach (var (a, b) in edges) triangles.Add((a, b, i));
        }
        var result = new List<int>();
        foreach (var t in triangles)
        {
            if (t.A >= n || t.B >= n || t.C >= n) continue;
            result.Add(t.A);
            result.Add(t.B);
            result.Add(t.C);
        }
        return result.ToArray();
    }

    private static bool HasEdge((int A, int B, int C) t, int u, int v)
    {
        bool hasU = t.A == u || t.B == u || t.C == u;
        bool hasV = t.A == v || t.B == v || t.C == v;
        return hasU && hasV;
    }

    private static bool InCircumcircle((double X, double Y)[] p, (int A, int B, int C) t, (double X, double Y) q)
    {
        var a = p[t.A];
        var b = p[t.B];
        var c = p[t.C];
        double ax = a.X - q.X, ay = a.Y - q.Y;
        double bx = b.X - q.X, by = b.Y - q.Y;
        double cx = c.X - q.X, cy = c.Y - q.Y;
        double det = (ax * ax + ay * ay) * (bx * cy - cx * by)
                   - (bx * bx + by * by) * (ax * cy - cx * ay)
                   + (cx * cx + cy * cy) * (ax * by - bx * ay);
        double orientation = (b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X);
        return orientation > 0 ? det > 0 : det < 0;
    }
}
