// Stand-in for the Godot engine (written from its callers in this project, not from Godot's source).
// FileAccess (binary little-endian reads and writes over a real file) and ConfigFile (sections of
// key=value lines in a plain text format of this stand-in). Paths may use user:// and res://.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Godot;

public partial class FileAccess : RefCounted
{
    public enum ModeFlags : long
    {
        Read = 1,
        Write = 2,
        ReadWrite = 3,
    }

    private FileStream _stream;
    private bool _eofReached;

    private FileAccess(FileStream stream) => _stream = stream;

    /// <summary>Opens a file; null if it cannot be opened.</summary>
    public static FileAccess Open(string path, ModeFlags flags)
    {
        string file = ProjectSettings.GlobalizePath(path);
        try
        {
            FileStream stream = flags switch
            {
                ModeFlags.Read => new FileStream(file, FileMode.Open, System.IO.FileAccess.Read, FileShare.ReadWrite),
                ModeFlags.Write => new FileStream(file, FileMode.Create, System.IO.FileAccess.Write, FileShare.Read, 1),
                ModeFlags.ReadWrite => new FileStream(file, FileMode.Open, System.IO.FileAccess.ReadWrite, FileShare.Read, 1),
                _ => new FileStream(file, FileMode.Create, System.IO.FileAccess.ReadWrite, FileShare.Read, 1),
            };
            return new FileAccess(stream);
        }
        catch (UnauthorizedAccessException)
        {
        }
        catch (IOException)
        {
        }
        // Godot also gives null here, but this stub records no error that could be asked for
        // afterwards, as Godot's GetOpenError can.
        return null;
    }

    public static bool FileExists(string path) => File.Exists(ProjectSettings.GlobalizePath(path));

    /// <summary>True once a read went past the end of the file (that read gave zeros).</summary>
    public bool EofReached() => _eofReached;

    private byte[] Read(int count)
    {
        var buffer = new byte[count];
        int read = 0;
        while (_stream != null && read < count)
        {
            int n = _stream.Read(buffer, read, count - read);
            if (n <= 0) break;
            read += n;
        }
        if (read < count) _eofReached = true;
        return buffer;
    }

    public byte Get8() => Read(1)[0];
    public uint Get32() => BinaryPrimitives.ReadUInt32LittleEndian(Read(4));
    public ulong Get64() => BinaryPrimitives.ReadUInt64LittleEndian(Read(8));
    public double GetDouble() => BitConverter.Int64BitsToDouble(BinaryPrimitives.ReadInt64LittleEndian(Read(8)));

    /// <summary>Up to length bytes (fewer at the end of the file).</summary>
    public byte[] GetBuffer(long length)
    {
        var buffer = new byte[Math.Max(length, 0)];
        int read = 0;
        while (_stream != null && read < buffer.Length)
        {
            int n = _stream.Read(buffer, read, buffer.Length - read);
            if (n <= 0) break;
            read += n;
        }
        if (read < buffer.Length)
        {
            _eofReached = true;
            System.Array.Resize(ref buffer, read);
        }
        return buffer;
    }

    private bool Write(ReadOnlySpan<byte> bytes)
    {
        if (_stream == null || !_stream.CanWrite) return false;
        _stream.Write(bytes);
        return true;
    }

    public bool Store8(byte value) => Write(new[] { value });

    public bool Store32(uint value)
    {
        Span<byte> b = stackalloc byte[4];
        BinaryPrimitives.WriteUInt32LittleEndian(b, value);
        return Write(b);
    }

    public bool Store64(ulong value)
    {
        Span<byte> b = stackalloc byte[8];
        BinaryPrimitives.WriteUInt64LittleEndian(b, value);
        return Write(b);
    }

    public bool StoreDouble(double value)
    {
        Span<byte> b = stackalloc byte[8];
        BinaryPrimitives.WriteInt64LittleEndian(b, BitConverter.DoubleToInt64Bits(value));
        return Write(b);
    }

    public bool StoreBuffer(byte[] buffer) => Write(buffer ?? System.Array.Empty<byte>());

    public void Close()
    {
        _stream?.Dispose();
        _stream = null;
    }

    protected override void Dispose(bool disposing) => Close();

    ~FileAccess() => _stream?.Dispose();
}

/// <summary>
/// Values by section and key. Saved as text: "[section]" lines, then "key=value" lines, values
/// written as true/false, numbers, "quoted strings", Vector2(x, y), Vector2i(x, y) or
/// Color(r, g, b, a).
/// </summary>
public partial class ConfigFile : RefCounted
{
    private readonly Dictionary<string, Dictionary<string, Variant>> _sections = new();

    /// <summary>Sets a value; a nil value removes the key.</summary>
    public void SetValue(string section, string key, Variant value)
    {
        if (value.Obj == null)
        {
            // The section stays even when its last key goes, whereas Godot's ConfigFile also
            // erases a section left empty.
            if (_sections.TryGetValue(section, out var keys)) keys.Remove(key);
            return;
        }
        if (!_sections.TryGetValue(section, out var values)) _sections[section] = values = new Dictionary<string, Variant>();
        values[key] = value;
    }

    public Variant GetValue(string section, string key, Variant @default = default) =>
        _sections.TryGetValue(section, out var values) && values.TryGetValue(key, out var value) ? value : @default;

    public Error Save(string path)
    {
        var text = new StringBuilder();
        foreach (var (section, values) in _sections)
        {
            if (text.Length > 0) text.Append('\n');
            text.Append('[').Append(section).Append("]\n\n");
            foreach (var (key, value) in values) text.Append(key).Append('=').Append(Format(value.Obj)).Append('\n');
        }
        try
        {
            File.WriteAllText(ProjectSettings.GlobalizePath(path), text.ToString());
            return Error.Ok;
        }
        catch (IOException)
        {
            return Error.FileCantWrite;
        }
        catch (UnauthorizedAccessException)
        {
            return Error.FileNoPermission;
        }
    }

    public Error Load(string path)
    {
        string file = ProjectSettings.GlobalizePath(path);
        if (!File.Exists(file)) return Error.FileNotFound;
        _sections.Clear();
        string section = "";
        foreach (var raw in File.ReadAllLines(file))
        {
            string line = raw.Trim();
            if (line.Length == 0 || line.StartsWith(';')) continue;
            if (line.StartsWith('[') && line.EndsWith(']'))
            {
                section = line[1..^1];
                if (!_sections.ContainsKey(section)) _sections[section] = new Dictionary<string, Variant>();
                continue;
            }
            int eq = line.IndexOf('=');
            if (eq <= 0) return Error.ParseError;
            if (!TryParse(line[(eq + 1)..].Trim(), out var value)) return Error.ParseError;
            SetValue(section, line[..eq].Trim(), value);
        }
        return Error.Ok;
    }

    private static string Num(float f) => Num((double)f);

    private static string Num(double d)
    {
        // Infinity and NaN come out as .NET's Infinity and NaN, not Godot's inf and nan; TryParse
        // reads them back through double.TryParse.
        string s = d.ToString("R", CultureInfo.InvariantCulture);
        return s.Contains('.') || s.Contains('E') || s.Contains('N') || s.Contains('I') ? s : s + ".0";
    }

    /// <summary>
    /// This text format only imitates Godot's: values of a type not listed below, such as arrays or
    /// dictionaries, are written as quoted strings and so load back as strings, where Godot writes
    /// each in its own syntax.
    /// </summary>
    private static string Format(object value) => value switch
    {
        bool b => b ? "true" : "false",
        float f => Num(f),
        double d => Num(d),
        sbyte or byte or short or ushort or int or uint or long or ulong =>
            Convert.ToString(value, CultureInfo.InvariantCulture),
        Enum e => Convert.ToInt64(e, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture),
        Vector2 v => $"Vector2({Num(v.X)}, {Num(v.Y)})",
        Vector2I v => $"Vector2i({v.X}, {v.Y})",
        Color c => $"Color({Num(c.R)}, {Num(c.G)}, {Num(c.B)}, {Num(c.A)})",
        _ => Quote(Convert.ToString(value, CultureInfo.InvariantCulture)),
    };

    private static string Quote(string s) =>
        "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n").Replace("\r", "\\r").Replace("\t", "\\t") + "\"";

    private static bool TryParse(string text, out Variant value)
    {
        value = default;
        var inv = CultureInfo.InvariantCulture;
        if (text == "true" || text == "false")
        {
            value = text == "true";
            return true;
        }
        if (text.Length >= 2 && text[0] == '"' && text[^1] == '"')
        {
            var sb = new StringBuilder();
            for (int i = 1; i < text.Length - 1; i++)
            {
                char c = text[i];
                if (c == '\\' && i + 1 < text.Length - 1)
                {
                    char n = text[++i];
                    sb.Append(n switch { 'n' => '\n', 'r' => '\r', 't' => '\t', _ => n });
                }
                else sb.Append(c);
            }
            value = sb.ToString();
            return true;
        }
        float[] Args(string prefix) => text[prefix.Length..^1].Split(',').Select(a => float.Parse(a.Trim(), inv)).ToArray();
        if (text.StartsWith("Vector2i(") && text.EndsWith(')'))
        {
            var a = Args("Vector2i(");
            value = new Vector2I((int)a[0], (int)a[1]);
            return true;
        }
        if (text.StartsWith("Vector2(") && text.EndsWith(')'))
        {
            var a = Args("Vector2(");
            value = new Vector2(a[0], a[1]);
            return true;
        }
        if (text.StartsWith("Color(") && text.EndsWith(')'))
        {
            var a = Args("Color(");
            value = new Color(a[0], a[1], a[2], a.Length > 3 ? a[3] : 1f);
            return true;
        }
        if (long.TryParse(text, NumberStyles.Integer, inv, out long l))
        {
            value = l;
            return true;
        }
        if (double.TryParse(text, NumberStyles.Float, inv, out double d))
        {
            value = d;
            return true;
        }
        // Anything else, including Godot's arrays, dictionaries and most other Variant types, is a
        // parse error here, which makes Load stop with Error.ParseError.
        return false;
    }
}
