// Stand-in for 2D Toolkit's tk2dTextMesh: a text component holding its text, colour and scale (beside the MeshRenderer it requires). Nothing is drawn.
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class tk2dTextMesh : MonoBehaviour
{
    private string _text = "";
    private Color _color = Color.white;
    private Vector3 _scale = Vector3.one;

    public string text
    {
        get { return _text; }
        set { _text = value ?? ""; }
    }

    public Color color
    {
        get { return _color; }
        set { _color = value; }
    }

    public Vector3 scale
    {
        get { return _scale; }
        set { _scale = value; }
    }
}
