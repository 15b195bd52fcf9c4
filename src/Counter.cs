using UnityEngine;

/// <summary>
/// Counter text widget with background icon
/// </summary>
public class Counter : KGUI
{
    private const int OFFSET = 7;

    /// <summary>
    /// Counter's text
    /// </summary>
    protected KCounterText _text;
    /// <summary>
    /// Background icon
    /// </summary>
    protected KSprite _icon;
    /// <summary>
    /// Loading without parameters is not supported
    /// </summary>
    public override void Load()
    {
        throw new System.NotSupportedException("Loading Counter without parameters doesn't supported!");
    }
    /// <summary>
    /// Loading counter with spesific MonoBehaviour
    /// </summary>
    /// <typeparam name="T">Versions updater for CounterText</typeparam>
    public void Load<T>(Color textColor, string iconName) where T : MonoBehaviour
    {
        _text = new GameObject("Text").AddComponent<KCounterText>();
        _text.transform.parent = transform;
        _text.transform.localPosition = new Vector3(0, 0, -0.1f);
        _text.FontPath = "Fonts/Rodchenko";
        _text.HorizontalAlignment = TextLabel.HorizontalAlignment.Left;
        _text.VerticalAlignment = TextLabel.VerticalAlignment.Center;
        _text.FontSize = 40;
        _text.Color = textColor;
        _text.Load();

        _icon = new GameObject("Icon").AddComponent<KSprite>();
        _icon.transform.parent = gameObject.transform;
        _icon.Load("Atlases/Gameplay/Gameplay", iconName);
        _icon.transform.localPosition = new Vector3(_icon.Size.x * -0.5f - OFFSET, 5, 0);

        _text.gameObject.AddComponent<T>();
        base.Load();
    }
    /// <summary>
    /// Changing color
    /// </summary>
    public override Color Color
    {
        get
        {
            return _text.Color;
        }
        set
        {
            _text.Color = new Color(_text.Color.r, _text.Color.g, _text.Color.b, value.a);
            _icon.Color = new Color(_icon.Color.r, _icon.Color.g, _icon.Color.b, value.a);
        }
    }
}
