/*
 * Shows frame timing in the lower-left corner, averaging accumulated delta time over each batch of
 * ten frames, then resetting both totals.
 */
using UnityEngine;

public class DBGInfo : MonoBehaviour
{
    #region Implementation

    private GUIText _text;

    private float _dt;

    private uint _framesCount = 0;

    private void Awake()
    {
        _text = gameObject.AddComponent<GUIText>();
        _text.anchor = TextAnchor.LowerLeft;
    }

    private void Update()
    {
        _dt += Time.deltaTime;
        _framesCount++;
        if (_framesCount < 10)
            return;

        // For example, ten frames over 0.2 seconds show T: 0.020 and FPS: 50.0.
        _text.text = string.Format("T: {0:0.000}\nFPS: {1:0.0}", _dt / _framesCount, _framesCount / _dt);
        _dt = 0;
        _framesCount = 0;
    }
	#endregion
}
