// Stand-in for TouchScript's TapGesture (TouchScript.Gestures): recognized when the touches are lifted within TimeLimit seconds without moving; fails when they move.
using System.Collections.Generic;
using UnityEngine;

namespace TouchScript.Gestures
{
    public class TapGesture : Gesture
    {
        private float _startTime;

        public TapGesture()
        {
            TimeLimit = float.PositiveInfinity;
        }

        /// <summary>Longest time in seconds between the first touch down and the last touch up.</summary>
        public float TimeLimit { get; set; }

        protected override void touchesBegan(IList<ITouch> touches)
        {
            base.touchesBegan(touches);
            if (activeTouches.Count == touches.Count)
                _startTime = Time.time;
        }

        protected override void touchesMoved(IList<ITouch> touches)
        {
            base.touchesMoved(touches);
            if (State == GestureState.Possible)
                setState(GestureState.Failed);
        }

        protected override void touchesEnded(IList<ITouch> touches)
        {
            base.touchesEnded(touches);
            if (State != GestureState.Possible || activeTouches.Count > 0)
                return;
            if (Time.time - _startTime <= TimeLimit)
                setState(GestureState.Recognized);
            else
                setState(GestureState.Failed);
        }
    }
}
