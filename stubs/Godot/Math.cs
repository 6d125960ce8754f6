// Stand-in for the Godot engine (written from its callers in this project, not from Godot's source).
// Value types and math: Mathf, Vector2, Vector2I, Color, Colors, Rect2, Transform2D, Aabb.
using System;
using System.Globalization;

namespace Godot;

public static class Mathf
{
    public const float Pi = MathF.PI;

    public static int Abs(int s) => Math.Abs(s);
    public static float Abs(float s) => MathF.Abs(s);

    public static float Atan2(float y, float x) => MathF.Atan2(y, x);

    public static float Ceil(float s) => MathF.Ceiling(s);
    public static int CeilToInt(float s) => (int)MathF.Ceiling(s);
    public static int CeilToInt(double s) => (int)Math.Ceiling(s);

    public static float Floor(float s) => MathF.Floor(s);
    public static double Floor(double s) => Math.Floor(s);
    public static int FloorToInt(float s) => (int)MathF.Floor(s);
    public static int FloorToInt(double s) => (int)Math.Floor(s);

    public static float Round(float s) => MathF.Round(s);
    public static int RoundToInt(float s) => (int)MathF.Round(s);
    public static int RoundToInt(double s) => (int)Math.Round(s);

    public static float Max(float a, float b) => a > b ? a : b;
    public static double Max(double a, double b) => a > b ? a : b;
    public static int Min(int a, int b) => a < b ? a : b;
    public static float Min(float a, float b) => a < b ? a : b;

    public static float Pow(float x, float y) => MathF.Pow(x, y);
    public static double Pow(double x, double y) => Math.Pow(x, y);

    public static int Sign(float s) => Math.Sign(s);

    public static float Sin(float s) => MathF.Sin(s);
    public static float Cos(float s) => MathF.Cos(s);
    public static float Tan(float s) => MathF.Tan(s);
    public static (float Sin, float Cos) SinCos(float s) => (MathF.Sin(s), MathF.Cos(s));

    public static float Sqrt(float s) => MathF.Sqrt(s);

    public static float DegToRad(float deg) => deg * (Pi / 180f);
    public static float RadToDeg(float rad) => rad * (180f / Pi);

    public static bool IsEqualApprox(float a, float b)
    {
        if (a == b) return true;
        float tolerance = 1e-6f * MathF.Abs(a);
        if (tolerance < 1e-6f) tolerance = 1e-6f;
        return MathF.Abs(a - b) < tolerance;
    }
}

public struct Vector2 : IEquatable<Vector2>
{
    public float X;
    public float Y;

    public Vector2(float x, float y)
    {
        X = x;
        Y = y;
    }

    public static Vector2 Zero => new(0, 0);
    public static Vector2 One => new(1, 1);
    public static Vector2 Up => new(0, -1);
    public static Vector2 Down => new(0, 1);
    public static Vector2 Right => new(1, 0);

    public static Vector2 FromAngle(float angle) => new(MathF.Cos(angle), MathF.Sin(angle));

    public float Length() => MathF.Sqrt(X * X + Y * Y);
    public float LengthSquared() => X * X + Y * Y;
    public float DistanceTo(Vector2 to) => (to - this).Length();
    public float DistanceSquaredTo(Vector2 to) => (to - this).LengthSquared();

    public Vector2 Normalized()
    {
        float length = Length();
        return length == 0 ? Zero : new Vector2(X / length, Y / length);
    }

    public Vector2 Rotated(float angle)
    {
        float sin = MathF.Sin(angle), cos = MathF.Cos(angle);
        return new Vector2(X * cos - Y * sin, X * sin + Y * cos);
    }

    public bool IsEqualApprox(Vector2 other) => Mathf.IsEqualApprox(X, other.X) && Mathf.IsEqualApprox(Y, other.Y);

    public static Vector2 operator +(Vector2 left, Vector2 right) => new(left.X + right.X, left.Y + right.Y);
    public static Vector2 operator -(Vector2 left, Vector2 right) => new(left.X - right.X, left.Y - right.Y);
    public static Vector2 operator -(Vector2 vec) => new(-vec.X, -vec.Y);
    public static Vector2 operator *(Vector2 vec, float scale) => new(vec.X * scale, vec.Y * scale);
    public static Vector2 operator *(float scale, Vector2 vec) => new(vec.X * scale, vec.Y * scale);
    public static Vector2 operator *(Vector2 left, Vector2 right) => new(left.X * right.X, left.Y * right.Y);
    public static Vector2 operator /(Vector2 vec, float divisor) => new(vec.X / divisor, vec.Y / divisor);
    public static bool operator ==(Vector2 left, Vector2 right) => left.Equals(right);
    public static bool operator !=(Vector2 left, Vector2 right) => !left.Equals(right);

    public bool Equals(Vector2 other) => X == other.X && Y == other.Y;
    public override bool Equals(object obj) => obj is Vector2 v && Equals(v);
    public override int GetHashCode() => HashCode.Combine(X, Y);
    public override string ToString() => string.Create(CultureInfo.InvariantCulture, $"({X}, {Y})");
}

public struct Vector2I : IEquatable<Vector2I>
{
    public int X;
    public int Y;

    public Vector2I(int x, int y)
    {
        X = x;
        Y = y;
    }

    public static Vector2I Zero => new(0, 0);
    public static Vector2I Up => new(0, -1);
    public static Vector2I Down => new(0, 1);
    public static Vector2I Left => new(-1, 0);
    public static Vector2I Right => new(1, 0);

    public static Vector2I operator +(Vector2I left, Vector2I right) => new(left.X + right.X, left.Y + right.Y);
    public static Vector2I operator -(Vector2I left, Vector2I right) => new(left.X - right.X, left.Y - right.Y);
    public static Vector2I operator /(Vector2I vec, int divisor) => new(vec.X / divisor, vec.Y / divisor);
    public static implicit operator Vector2(Vector2I value) => new(value.X, value.Y);

    /// <summary>
    /// Vector2I has no == or != operator in this stub, unlike Godot's Vector2I, so values can be
    /// compared here only through Equals.
    /// </summary>
    public bool Equals(Vector2I other) => X == other.X && Y == other.Y;
    public override bool Equals(object obj) => obj is Vector2I v && Equals(v);
    public override int GetHashCode() => HashCode.Combine(X, Y);
    public override string ToString() => $"({X}, {Y})";
}

public struct Color : IEquatable<Color>
{
    public float R;
    public float G;
    public float B;
    public float A;

    public Color(float r, float g, float b, float a = 1f)
    {
        R = r;
        G = g;
        B = b;
        A = a;
    }

    public Color(Color c, float a = 1f) : this(c.R, c.G, c.B, a) { }

    /// <summary>From an HTML hex code: "#RGB", "#RGBA", "#RRGGBB" or "#RRGGBBAA" ('#' optional).</summary>
    public Color(string code) : this(code, 1f)
    {
        // Only hex codes are accepted here: a color name such as "red" reaches the two-argument
        // constructor and throws ArgumentOutOfRangeException, whereas Godot's Color(string) falls
        // back to a named color when the text is not valid HTML hex.
        string hex = (code ?? "").TrimStart('#');
        if (hex.Length == 4 || hex.Length == 8) A = Channel(hex, 3);
    }

    public Color(string code, float alpha)
    {
        string hex = (code ?? "").TrimStart('#');
        if (hex.Length != 3 && hex.Length != 4 && hex.Length != 6 && hex.Length != 8)
            throw new ArgumentOutOfRangeException(nameof(code), $"Invalid color code: {code}");
        R = Channel(hex, 0);
        G = Channel(hex, 1);
        B = Channel(hex, 2);
        A = alpha;
    }

    private static float Channel(string hex, int index)
    {
        string digits = hex.Length <= 4 ? new string(hex[index], 2) : hex.Substring(index * 2, 2);
        if (!int.TryParse(digits, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int value))
            throw new ArgumentOutOfRangeException(nameof(hex), $"Invalid color code: {hex}");
        return value / 255f;
    }

    public Color Lerp(Color to, float weight) => new(
        R + (to.R - R) * weight,
        G + (to.G - G) * weight,
        B + (to.B - B) * weight,
        A + (to.A - A) * weight);

    public static Color operator *(Color color, float scale) => new(color.R * scale, color.G * scale, color.B * scale, color.A * scale);

    public bool Equals(Color other) => R == other.R && G == other.G && B == other.B && A == other.A;
    public override bool Equals(object obj) => obj is Color c && Equals(c);
    public override int GetHashCode() => HashCode.Combine(R, G, B, A);
    public override string ToString() => string.Create(CultureInfo.InvariantCulture, $"({R}, {G}, {B}, {A})");
}

public static class Colors
{
    public static Color White => new(1, 1, 1, 1);
}

public struct Rect2 : IEquatable<Rect2>
{
    private Vector2 _position;
    private Vector2 _size;

    public Rect2(Vector2 position, Vector2 size)
    {
        _position = position;
        _size = size;
    }

    public Rect2(float x, float y, Vector2 size) : this(new Vector2(x, y), size) { }
    public Rect2(float x, float y, float width, float height) : this(new Vector2(x, y), new Vector2(width, height)) { }

    public Vector2 Position { get => _position; set => _position = value; }
    public Vector2 Size { get => _size; set => _size = value; }

    public bool HasPoint(Vector2 point) =>
        point.X >= _position.X && point.Y >= _position.Y &&
        point.X < _position.X + _size.X && point.Y < _position.Y + _size.Y;

    public bool Equals(Rect2 other) => _position == other._position && _size == other._size;
    public override bool Equals(object obj) => obj is Rect2 r && Equals(r);
    public override int GetHashCode() => HashCode.Combine(_position, _size);
    public override string ToString() => $"[P: {_position}, S: {_size}]";
}

/// <summary>A 2D affine transform: basis columns X and Y, and Origin.</summary>
public struct Transform2D : IEquatable<Transform2D>
{
    public Vector2 X;
    public Vector2 Y;
    public Vector2 Origin;

    public Transform2D(Vector2 xAxis, Vector2 yAxis, Vector2 originPos)
    {
        X = xAxis;
        Y = yAxis;
        Origin = originPos;
    }

    public Transform2D(float rotation, Vector2 origin) : this(rotation, Vector2.One, 0f, origin) { }

    public Transform2D(float rotation, Vector2 scale, float skew, Vector2 origin)
    {
        X = new Vector2(MathF.Cos(rotation), MathF.Sin(rotation)) * scale.X;
        Y = new Vector2(-MathF.Sin(rotation + skew), MathF.Cos(rotation + skew)) * scale.Y;
        Origin = origin;
    }

    public static Transform2D Identity => new(new Vector2(1, 0), new Vector2(0, 1), Vector2.Zero);

    public Vector2 BasisXform(Vector2 v) => X * v.X + Y * v.Y;

    public Transform2D AffineInverse()
    {
        float det = X.X * Y.Y - X.Y * Y.X;
        // A singular basis (determinant 0) silently gives Identity in this stub, whereas Godot's
        // C# Transform2D.AffineInverse throws InvalidOperationException.
        if (det == 0) return Identity;
        float inv = 1f / det;
        var ix = new Vector2(Y.Y * inv, -X.Y * inv);
        var iy = new Vector2(-Y.X * inv, X.X * inv);
        var result = new Transform2D(ix, iy, Vector2.Zero);
        result.Origin = -result.BasisXform(Origin);
        return result;
    }

    public static Transform2D operator *(Transform2D left, Transform2D right) =>
        new(left.BasisXform(right.X), left.BasisXform(right.Y), left * right.Origin);

    public static Vector2 operator *(Transform2D transform, Vector2 vector) => transform.BasisXform(vector) + transform.Origin;

    public bool Equals(Transform2D other) => X == other.X && Y == other.Y && Origin == other.Origin;
    public override bool Equals(object obj) => obj is Transform2D t && Equals(t);
    public override int GetHashCode() => HashCode.Combine(X, Y, Origin);
    public override string ToString() => $"[X: {X}, Y: {Y}, O: {Origin}]";
}

/// <summary>An axis-aligned box; kept as plain numbers (nothing here reads it back).</summary>
public struct Aabb : IEquatable<Aabb>
{
    private readonly float _x, _y, _z, _width, _height, _depth;

    public Aabb(float x, float y, float z, float width, float height, float depth)
    {
        _x = x;
        _y = y;
        _z = z;
        _width = width;
        _height = height;
        _depth = depth;
    }

    public bool Equals(Aabb other) =>
        _x == other._x && _y == other._y && _z == other._z &&
        _width == other._width && _height == other._height && _depth == other._depth;
    public override bool Equals(object obj) => obj is Aabb a && Equals(a);
    public override int GetHashCode() => HashCode.Combine(_x, _y, _z, _width, _height, _depth);
    public override string ToString() => string.Create(CultureInfo.InvariantCulture, $"[P: ({_x}, {_y}, {_z}), S: ({_width}, {_height}, {_depth})]");
}
