// Stand-in for the phone's touch screen (TouchScript's input sources): the player's `tap` and `drag` put one finger on an object and move it, delivering the touch to the gestures there as TouchScript would.
using System;
using System.Collections.Generic;
using TouchScript.Gestures;
using TouchScript.Layers;
using UnityEngine;

namespace TouchScript
{
    public static class TouchSimulator
    {
        /// <summary>How many moves a drag is made of.</summary>
        private const int DragSteps = 5;

        /// <summary>Touch down and up on the target: press, release and tap. False if nothing received it.</summary>
        public static bool Tap(GameObject target)
        {
            List<Gesture> gestures = Receivers(target);
            if (gestures == null)
                return false;

            var touch = new SimulatedTouch(StartPosition(target));
            Begin(gestures, touch);
            End(gestures, touch);
            return true;
        }

        /// <summary>Touch down on the target, move by delta in a few steps, touch up: press, pan, release. False if nothing received it.</summary>
        public static bool Drag(GameObject target, Vector2 delta)
        {
            List<Gesture> gestures = Receivers(target);
            if (gestures == null)
                return false;

            Vector2 start = StartPosition(target);
            var touch = new SimulatedTouch(start);
            Begin(gestures, touch);
            for (int i = 1; i <= DragSteps; i++)
            {
                float k = (float)i / DragSteps;
                // a finger moves over several frames, not all at once
                Engine.Step();
                touch.MoveTo(new Vector2(start.x + delta.x * k, start.y + delta.y * k));
                Move(gestures, touch);
            }
            End(gestures, touch);
            return true;
        }

        // The enabled gestures of the target, or of its nearest ancestor that has some; null when touches are off or none.
        private static List<Gesture> Receivers(GameObject target)
        {
            if (target == null || !TouchManager.Instance.enabled || !target.activeInHierarchy || !LayersLetThrough(target))
                return null;
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                var found = new List<Gesture>();
                foreach (Gesture g in t.GetComponents<Gesture>())
                {
                    if (Live(g))
                        found.Add(g);
                }
                if (found.Count > 0)
                    return found;
            }
            return null;
        }

        // The layers in order: the first working layer that sees the target lets the touch through; one that does not see
        // it but has a blocking collider stops it. Past them, a switched-off layer whose camera sees the target stops it
        // (the scene's touches are off); with no layer in the way the touch goes through.
        private static bool LayersLetThrough(GameObject target)
        {
            IList<TouchLayer> layers = TouchManager.Instance.Layers;
            foreach (TouchLayer layer in layers)
            {
                if (layer == null || !layer.enabled || !layer.gameObject.activeInHierarchy)
                    continue;
                if (layer.Sees(target))
                    return true;
                if (layer.Blocks)
                    return false;
            }
            foreach (TouchLayer layer in layers)
            {
                if (layer != null && !layer.enabled && layer.gameObject.activeInHierarchy && layer.Sees(target))
                    return false;
            }
            return true;
        }

        private static bool Live(Gesture g)
        {
            return g != null && g.enabled && g.gameObject.activeInHierarchy;
        }

        private static Vector2 StartPosition(GameObject target)
        {
            Vector3 p = target.transform.position;
            return new Vector2(p.x, p.y);
        }

        private static void Begin(List<Gesture> gestures, ITouch touch)
        {
            var touches = new List<ITouch> { touch };
            foreach (Gesture g in gestures)
            {
                if (Live(g))
                    Guard(() => g.INTERNAL_TouchesBegan(touches));
                Settle(g);
            }
        }

        private static void Move(List<Gesture> gestures, ITouch touch)
        {
            var touches = new List<ITouch> { touch };
            foreach (Gesture g in gestures)
            {
                if (g == null || !g.Owns(touch))
                    continue;
                if (Live(g))
                    Guard(() => g.INTERNAL_TouchesMoved(touches));
                else
                    Cancel(g);
                Settle(g);
            }
        }

        private static void End(List<Gesture> gestures, ITouch touch)
        {
            var touches = new List<ITouch> { touch };
            foreach (Gesture g in gestures)
            {
                if (g == null || !g.Owns(touch))
                    continue;
                if (Live(g))
                {
                    Guard(() => g.INTERNAL_TouchesEnded(touches));
                    // a gesture whose touches are all gone goes back to Possible
                    if (!g.HasTouches)
                        Guard(g.INTERNAL_Reset);
                }
                else
                {
                    Cancel(g);
                }
                Settle(g);
            }
        }

        // A gesture disabled (or whose object went inactive) while it had the touch is cancelled.
        private static void Cancel(Gesture g)
        {
            Guard(g.INTERNAL_Cancel);
        }

        // TouchScript resets a gesture that ended, failed or was cancelled.
        private static void Settle(Gesture g)
        {
            if (g == null)
                return;
            if (g.State == Gesture.GestureState.Ended || g.State == Gesture.GestureState.Failed || g.State == Gesture.GestureState.Cancelled)
                Guard(g.INTERNAL_Reset);
        }

        // An exception in the game's handler is logged, as Unity logs one thrown from a script, and the touch goes on.
        private static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
