using UnityEngine;

/// <summary>
/// The flames around a card that a battle gave a new level or unlocked: its sprites take the colour given
/// </summary>
public class CardFlames : MonoBehaviour
{
    [SerializeField]
    private Color _color = Color.white;

    public Color Color
    {
        get { return _color; }
        set
        {
            _color = value;
            foreach (KGUI flame in GetComponentsInChildren<KGUI>())
            {
                flame.Color = value;
            }
        }
    }
}
