/*
 * Maps a value linearly between ranges: 5 from 0–10 to 100–200 gives 150.
 */
using UnityEngine;

namespace Game.Helpers
{
    public static class FloatExtensions
    {
        public static float Remap(this float value, float from1, float to1, float from2, float to2)
        {
            return ((value - from1) / (to1 - from1)) * (to2 - from2) + from2;
        }
    }
}
