// Stand-in for TouchScript's ITouch (TouchScript): one finger on the screen, as the gestures see it.
using UnityEngine;

namespace TouchScript
{
    /// <summary>
    /// Only the two positions; TouchScript's ITouch also carries an Id and more.
    /// </summary>
    public interface ITouch
    {
        /// <summary>Current position in screen coordinates (here equal to world coordinates).</summary>
        Vector2 Position { get; }

        /// <summary>Position before the last move.</summary>
        Vector2 PreviousPosition { get; }
    }

    /// <summary>The touch the TouchSimulator moves.</summary>
    internal sealed class SimulatedTouch : ITouch
    {
        public SimulatedTouch(Vector2 position)
        {
            Position = position;
            PreviousPosition = position;
        }

        public Vector2 Position { get; private set; }
        public Vector2 PreviousPosition { get; private set; }

        public void MoveTo(Vector2 position)
        {
            PreviousPosition = Position;
            Position = position;
        }
    }
}
