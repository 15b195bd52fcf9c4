using UnityEngine;

namespace Alpha {
    /// <summary>
    /// Text label that can be skewed: Skew.x shifts the glyphs sideways by their height, Skew.y lifts them by their x
    /// </summary>
    public class TextLabelEx : TextLabel {
        [SerializeField]
        private Vector2 _skew = Vector2.zero;

        public Vector2 Skew {
            get {
                return _skew;
            }

            set {
                _skew = value;
                Rebuild();
            }
        }

        protected override Vector3 Shape(Vector3 vertex) {
            return new Vector3(vertex.x + vertex.y * _skew.x, vertex.y + vertex.x * _skew.y, vertex.z);
        }
    }
}
