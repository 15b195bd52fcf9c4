// Stand-in for TouchScript's SimplePanGesture (TouchScript.Gestures.Simple): a continuous gesture that begins once the touches moved MovementThreshold units (along ThresholdAxis), then reports each move (Changed) with its deltas, and ends when the touches are lifted.
using System.Collections.Generic;
using UnityEngine;

namespace TouchScript.Gestures.Simple
{
    public class SimplePanGesture : Gesture
    {
        public enum Axis
        {
            None,
            OnlyX,
            OnlyY
        }

        private Vector2 _screenPosition = TouchManager.INVALID_POSITION;
        private Vector2 _previousScreenPosition = TouchManager.INVALID_POSITION;
        private Vector2 _startPosition;
        private Vector2 _movedSoFar;
        private Vector3 _worldDelta;
        private Vector3 _localDelta;

        public SimplePanGesture()
        {
            // Ten screen units here; TouchScript measures this threshold in centimetres.
            MovementThreshold = 10f;
            ThresholdAxis = Axis.None;
        }

        /// <summary>How far (in screen units) the touches must move before the pan begins.</summary>
        public float MovementThreshold { get; set; }

        /// <summary>The axis whose movement counts towards the threshold (None: any direction).</summary>
        public Axis ThresholdAxis { get; set; }

        /// <summary>When false only the first touch moves the pan.</summary>
        public bool MultitouchSupport { get; set; }

        /// <summary>Movement of the last step in world coordinates.</summary>
        public Vector3 WorldDeltaPosition
        {
            get { return _worldDelta; }
        }

        /// <summary>Movement of the last step in the coordinates of this object's parent.</summary>
        public Vector3 LocalDeltaPosition
        {
            get { return _localDelta; }
        }

        public override Vector2 ScreenPosition
        {
            get { return _screenPosition; }
        }

        public override Vector2 PreviousScreenPosition
        {
            get { return _previousScreenPosition; }
        }

        protected override void touchesBegan(IList<ITouch> touches)
        {
            base.touchesBegan(touches);
            if (activeTouches.Count == touches.Count)
            {
                _startPosition = Current(false);
                _screenPosition = _startPosition;
                _previousScreenPosition = _startPosition;
                _movedSoFar = Vector2.zero;
                SetDelta(Vector2.zero);
            }
        }

        protected override void touchesMoved(IList<ITouch> touches)
        {
            base.touchesMoved(touches);
            Vector2 current = Current(false);
            Vector2 previous = Current(true);
            switch (State)
            {
                case GestureState.Possible:
                    _movedSoFar = new Vector2(_movedSoFar.x + current.x - previous.x, _movedSoFar.y + current.y - previous.y);
                    if (!PassedThreshold())
                        return;
                    // Began where the touches went down; the movement made so far is the first change.
                    _screenPosition = _startPosition;
                    _previousScreenPosition = _startPosition;
                    SetDelta(Vector2.zero);
                    setState(GestureState.Began);
                    if (State != GestureState.Began)
                        return;
                    Step(_startPosition, current);
                    break;
                case GestureState.Began:
                case GestureState.Changed:
                    Step(previous, current);
                    break;
            }
        }

        protected override void touchesEnded(IList<ITouch> touches)
        {
            base.touchesEnded(touches);
            if (activeTouches.Count > 0)
                return;
            if (State == GestureState.Began || State == GestureState.Changed)
                setState(GestureState.Ended);
        }

        private void Step(Vector2 from, Vector2 to)
        {
            _previousScreenPosition = from;
            _screenPosition = to;
            SetDelta(new Vector2(to.x - from.x, to.y - from.y));
            setState(GestureState.Changed);
        }

        private bool PassedThreshold()
        {
            switch (ThresholdAxis)
            {
                case Axis.OnlyX:
                    return Mathf.Abs(_movedSoFar.x) >= MovementThreshold;
                case Axis.OnlyY:
                    return Mathf.Abs(_movedSoFar.y) >= MovementThreshold;
                default:
                    return _movedSoFar.magnitude >= MovementThreshold;
            }
        }

        private Vector2 Current(bool previous)
        {
            if (activeTouches.Count == 0)
                return _screenPosition;
            if (!MultitouchSupport)
                return previous ? activeTouches[0].PreviousPosition : activeTouches[0].Position;
            return Centroid(activeTouches, previous);
        }

        // Screen units are world units here (orthographic camera, one unit a pixel).
        private void SetDelta(Vector2 screenDelta)
        {
            _worldDelta = new Vector3(screenDelta.x, screenDelta.y, 0f);
            Transform parent = transform.parent;
            _localDelta = parent == null ? _worldDelta : parent.InverseTransformVector(_worldDelta);
        }
    }
}
