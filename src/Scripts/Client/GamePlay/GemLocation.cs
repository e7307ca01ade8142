using System;

namespace Scripts.Client.GamePlay
{
    /// <summary>
    /// A cell of the gem board: X is the column (0 at the left) and Y the row (0 at the bottom).
    /// Two locations are equal when both coordinates are.
    /// </summary>
    public struct GemLocation : IEquatable<GemLocation>
    {
        public int X;
        public int Y;

        public GemLocation(int x, int y)
        {
            X = x;
            Y = y;
        }

        public bool Equals(GemLocation other)
        {
            return X == other.X && Y == other.Y;
        }

        public override bool Equals(object obj)
        {
            return obj is GemLocation && Equals((GemLocation) obj);
        }

        public override int GetHashCode()
        {
            return (X * 397) ^ Y;
        }

        public static bool operator ==(GemLocation left, GemLocation right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(GemLocation left, GemLocation right)
        {
            return !left.Equals(right);
        }
    }
}
