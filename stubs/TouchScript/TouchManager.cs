// Stand-in for TouchScript's TouchManager (TouchScript): the switch for all touch input and the ordered list of touch layers.
using System.Collections.Generic;
using TouchScript.Layers;
using UnityEngine;

namespace TouchScript
{
    /// <summary>
    /// A plain class here, made on first use of Instance; TouchScript's TouchManager is a
    /// MonoBehaviour.
    /// </summary>
    public sealed class TouchManager
    {
        /// <summary>A position no touch can have (both coordinates NaN).</summary>
        public static readonly Vector2 INVALID_POSITION = new Vector2(float.NaN, float.NaN);

        private static TouchManager _instance;

        private readonly List<TouchLayer> _layers = new List<TouchLayer>();

        private TouchManager()
        {
            enabled = true;
        }

        public static TouchManager Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new TouchManager();
                return _instance;
            }
        }

        /// <summary>When false no touch reaches any gesture (TouchSimulator returns false).</summary>
        public bool enabled { get; set; }

        /// <summary>Layers in hit-test order (index 0 first).</summary>
        public IList<TouchLayer> Layers
        {
            get { return _layers.AsReadOnly(); }
        }

        /// <summary>Adds the layer at the index (or moves it there if it is already in the list).</summary>
        public bool AddLayer(TouchLayer layer, int index)
        {
            if (layer == null)
                return false;
            int old = _layers.IndexOf(layer);
            if (old >= 0)
                _layers.RemoveAt(old);
            if (index < 0)
                index = 0;
            if (index > _layers.Count)
                index = _layers.Count;
            _layers.Insert(index, layer);
            return old < 0;
        }

        public void ChangeLayerIndex(int at, int to)
        {
            if (at < 0 || at >= _layers.Count)
                return;
            TouchLayer layer = _layers[at];
            _layers.RemoveAt(at);
            if (to < 0)
                to = 0;
            if (to > _layers.Count)
                to = _layers.Count;
            _layers.Insert(to, layer);
        }
    }
}
