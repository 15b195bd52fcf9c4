// Stand-in for TouchScript's ITouch (TouchScript): one finger on the screen, as the gestures see it.
using UnityEngine;

namespace TouchScript
{
    public interface ITouch
    {
        int Id { get; }

        /// <summary>The object the touch went down on.</summary>
        Transform Target { get; }

        /// <summary>Current position in screen coordinates (here equal to world coordinates).</summary>
        Vector2 Position { get; }

        /// <summary>Position before the last move.</summary>
        Vector2 PreviousPosition { get; }
    }

    /// <summary>The touch the TouchSimulator moves.</summary>
    internal sealed class SimulatedTouch : ITouch
    {
        private static int _nextId;

        public SimulatedTouch(Transform target, Vector2 position)
        {
            Id = ++_nextId;
            Target = target;
            Position = position;
            PreviousPosition = position;
        }

        public int Id { get; private set; }
        public Transform Target { get; private set; }
        public Vector2 Position { get; private set; }
        public Vector2 PreviousPosition { get; private set; }

        public void MoveTo(Vector2 position)
        {
            PreviousPosition = Position;
            Position = position;
        }
    }
}
