/*
 * Integer cell coordinates and offsets with vector arithmetic, squared distances and value
 * equality, which convert implicitly to Unity's Vector2 for world-space use. The == operator, both
 * Equals overloads and GetHashCode all work from the two coordinates, so equal cells hash alike
 * and can serve as dictionary or set keys.
 */
using System;
using UnityEngine;

/// <summary>
/// Integer map cell coordinates, or an integer offset between cells.
/// </summary>
[Serializable]
public struct Vector2I : IEquatable<Vector2I>
{
    public int x;
    public int y;

    public Vector2I(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    /// <summary>
    /// The squared length needs no square root and stays an integer; for example (3, -4) gives 9 +
    /// 16 = 25.
    /// </summary>
    public int MagnitudeSquare()
    {
        return x * x + y * y;
    }

    public int DistanceSquare(Vector2I other)
    {
        return (this - other).MagnitudeSquare();
    }

    /// <summary>
    /// Keeps only the sign of each coordinate, so a straight or diagonal offset becomes one step.
    /// </summary>
    public void Normalize()
    {
        // Math.Sign gives -1, 0 or 1, so (5, -3) becomes (1, -1) and (0, 0) stays (0, 0).
        x = Math.Sign(x);
        y = Math.Sign(y);
    }

    public static Vector2I operator +(Vector2I a, Vector2I b)
    {
        return new Vector2I(a.x + b.x, a.y + b.y);
    }

    public static Vector2I operator -(Vector2I a, Vector2I b)
    {
        return new Vector2I(a.x - b.x, a.y - b.y);
    }

    public static Vector2I operator -(Vector2I a)
    {
        return new Vector2I(-a.x, -a.y);
    }

    public static Vector2I operator *(Vector2I a, int factor)
    {
        return new Vector2I(a.x * factor, a.y * factor);
    }

    /// <summary>
    /// Scaling by a float leaves integer space and gives a Unity Vector2; for example (2, 3) * 0.5f
    /// gives (1, 1.5).
    /// </summary>
    public static Vector2 operator *(Vector2I a, float factor)
    {
        return new Vector2(a.x * factor, a.y * factor);
    }

    public static bool operator ==(Vector2I a, Vector2I b)
    {
        return a.x == b.x && a.y == b.y;
    }

    public static bool operator !=(Vector2I a, Vector2I b)
    {
        return !(a == b);
    }

    public static implicit operator Vector2(Vector2I v)
    {
        return new Vector2(v.x, v.y);
    }

    public bool Equals(Vector2I other)
    {
        return this == other;
    }

    public override bool Equals(object obj)
    {
        return obj is Vector2I other && this == other;
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(x, y);
    }

    public override string ToString()
    {
        return "(" + x + ", " + y + ")";
    }
}
