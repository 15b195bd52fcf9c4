// Stand-in for TouchScript's PanGesture (TouchScript.Gestures): the pan the game adds to scrolling widgets; it behaves as SimplePanGesture.
using TouchScript.Gestures.Simple;

namespace TouchScript.Gestures
{
    public class PanGesture : SimplePanGesture
    {
    }
}
