// Stand-in for TouchScript's Gesture and GestureStateChangeEventArgs (TouchScript.Gestures): a component that gets the touches on its object and moves through the gesture states, raising StateChanged on each change.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TouchScript.Gestures
{
    /// <summary>
    /// Carries only the new state, whereas TouchScript's event arguments also give the previous
    /// state.
    /// </summary>
    public class GestureStateChangeEventArgs : EventArgs
    {
        public GestureStateChangeEventArgs(Gesture.GestureState state)
        {
            State = state;
        }

        public Gesture.GestureState State { get; private set; }
    }

    public abstract class Gesture : MonoBehaviour
    {
        public enum GestureState
        {
            Possible,
            Began,
            Changed,
            Ended,
            Cancelled,
            Failed,
            // A discrete gesture (tap, press, release) is recognized by ending.
            Recognized = Ended
        }

        private GestureState _state = GestureState.Possible;
        private Vector2 _cachedScreenPosition = TouchManager.INVALID_POSITION;
        private Vector2 _cachedPreviousScreenPosition = TouchManager.INVALID_POSITION;

        /// <summary>The touches on this gesture's object that are down now.</summary>
        protected List<ITouch> activeTouches = new List<ITouch>();

        public event EventHandler<GestureStateChangeEventArgs> StateChanged;

        public GestureState State
        {
            get { return _state; }
        }

        /// <summary>Centre of the active touches, or where they were when the last one ended.</summary>
        public virtual Vector2 ScreenPosition
        {
            get { return activeTouches.Count == 0 ? _cachedScreenPosition : Centroid(activeTouches, false); }
        }

        public virtual Vector2 PreviousScreenPosition
        {
            get { return activeTouches.Count == 0 ? _cachedPreviousScreenPosition : Centroid(activeTouches, true); }
        }

        /// <summary>
        /// Every change is taken at once and raised through StateChanged, whereas in TouchScript
        /// the gesture manager may turn a requested state into another one, such as Failed, before
        /// it is set.
        /// </summary>
        protected bool setState(GestureState value)
        {
            if (value == _state && value != GestureState.Changed)
                return false;
            _state = value;
            if (StateChanged != null)
                StateChanged(this, new GestureStateChangeEventArgs(_state));
            return true;
        }

        protected virtual void touchesBegan(IList<ITouch> touches)
        {
        }

        protected virtual void touchesMoved(IList<ITouch> touches)
        {
        }

        protected virtual void touchesEnded(IList<ITouch> touches)
        {
        }

        /// <summary>Called when the gesture goes back to Possible, after it ended, failed or lost all its touches.</summary>
        protected virtual void reset()
        {
        }

        internal static Vector2 Centroid(IList<ITouch> touches, bool previous)
        {
            if (touches.Count == 0)
                return TouchManager.INVALID_POSITION;
            float x = 0f, y = 0f;
            for (int i = 0; i < touches.Count; i++)
            {
                Vector2 p = previous ? touches[i].PreviousPosition : touches[i].Position;
                x += p.x;
                y += p.y;
            }
            return new Vector2(x / touches.Count, y / touches.Count);
        }

        // The entry points TouchSimulator drives.

        internal bool HasTouches
        {
            get { return activeTouches.Count > 0; }
        }

        internal bool Owns(ITouch touch)
        {
            return activeTouches.Contains(touch);
        }

        internal void INTERNAL_TouchesBegan(IList<ITouch> touches)
        {
            activeTouches.AddRange(touches);
            CachePositions();
            touchesBegan(touches);
        }

        internal void INTERNAL_TouchesMoved(IList<ITouch> touches)
        {
            CachePositions();
            touchesMoved(touches);
        }

        internal void INTERNAL_TouchesEnded(IList<ITouch> touches)
        {
            CachePositions();
            for (int i = 0; i < touches.Count; i++)
                activeTouches.Remove(touches[i]);
            touchesEnded(touches);
        }

        internal void INTERNAL_Cancel()
        {
            if (_state == GestureState.Began || _state == GestureState.Changed)
                setState(GestureState.Cancelled);
            else
                INTERNAL_Reset();
        }

        internal void INTERNAL_Reset()
        {
            activeTouches.Clear();
            reset();
            setState(GestureState.Possible);
        }

        private void CachePositions()
        {
            if (activeTouches.Count == 0)
                return;
            _cachedScreenPosition = Centroid(activeTouches, false);
            _cachedPreviousScreenPosition = Centroid(activeTouches, true);
        }
    }
}
