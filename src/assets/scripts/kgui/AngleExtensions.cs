using UnityEngine;

namespace Alpha
{
    /// <summary>
    /// Angles written in degrees where an action wants radians (e.g. the elastic ease's period)
    /// </summary>
    public static class AngleExtensions
    {
        public static float ToRadians(this float degrees)
        {
            return degrees * Mathf.Deg2Rad;
        }
    }
}
