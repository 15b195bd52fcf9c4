// Stand-in for TouchScript's PressGesture (TouchScript.Gestures): recognized as soon as the first touch goes down on its object.
using System.Collections.Generic;

namespace TouchScript.Gestures
{
    public class PressGesture : Gesture
    {
        protected override void touchesBegan(IList<ITouch> touches)
        {
            base.touchesBegan(touches);
            if (State == GestureState.Possible && activeTouches.Count == touches.Count)
                setState(GestureState.Recognized);
        }
    }
}
