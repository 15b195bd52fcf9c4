// Stand-in for TouchScript's ReleaseGesture (TouchScript.Gestures): recognized when the last touch on its object is lifted.
using System.Collections.Generic;

namespace TouchScript.Gestures
{
    public class ReleaseGesture : Gesture
    {
        protected override void touchesEnded(IList<ITouch> touches)
        {
            base.touchesEnded(touches);
            if (State == GestureState.Possible && activeTouches.Count == 0)
                setState(GestureState.Recognized);
        }
    }
}
