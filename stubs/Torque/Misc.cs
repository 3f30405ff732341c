// Stand-in for Torque X: materials, random numbers and the namespaces the game imports, written
// from the game's calls.
using System;

namespace GarageGames.Torque.GameUtil { }
namespace GarageGames.Torque.SFX { }
namespace GarageGames.Torque.GFX { }

namespace GarageGames.Torque.Materials
{
    public class SimpleMaterial
    {
        public bool IsTranslucent;
        public bool IsColorBlended;
    }
}

namespace GarageGames.Torque.Util
{
    public enum InterpolationMode { Linear, AccelerateDecelerate }

    /// <summary>A list that callers read but do not change.</summary>
    public class ReadOnlyArray<T>
    {
        private readonly System.Collections.Generic.List<T> _list;
        public ReadOnlyArray(System.Collections.Generic.List<T> list) { _list = list; }
        public int Count { get { return _list.Count; } }
        public T this[int index] { get { return _list[index]; } }
    }

    public static class TorqueUtil
    {
        private static readonly Random _random = new Random();

        /// <summary>A random float in [min, max).</summary>
        public static float GetFastRandomFloat(float min, float max) { return min + (float)_random.NextDouble() * (max - min); }

        /// <summary>A random int in [min, max).</summary>
        public static int GetFastRandomInt(int min, int max) { return _random.Next(min, max); }
    }
}

