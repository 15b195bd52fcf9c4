// Stand-in for TouchScript's TouchLayer and CameraLayer2D (TouchScript.Layers): the layers a touch is tested against, in TouchManager.Layers order.
// A layer joins the end of that list when it wakes. A layer on a camera sees the objects in the camera's culling mask;
// a layer whose object has a collider (a modal camera's full-screen blocker) stops the touches on objects it does not see.
using UnityEngine;

namespace TouchScript.Layers
{
    public abstract class TouchLayer : MonoBehaviour
    {
        protected void Awake()
        {
            if (!TouchManager.Instance.Layers.Contains(this))
                TouchManager.Instance.AddLayer(this, TouchManager.Instance.Layers.Count);
        }

        /// <summary>Whether a touch on the target can hit it through this layer.</summary>
        internal virtual bool Sees(GameObject target)
        {
            return true;
        }

        /// <summary>Whether this layer stops the touches on objects it does not see.</summary>
        internal bool Blocks
        {
            get { return GetComponent<Collider2D>() != null; }
        }
    }

    /// <summary>The layer of a camera that sees 2D colliders.</summary>
    public class CameraLayer2D : TouchLayer
    {
        internal override bool Sees(GameObject target)
        {
            Camera camera = GetComponent<Camera>();
            return camera == null || (camera.cullingMask & (1 << target.layer)) != 0;
        }
    }
}
