using UnityEngine;

/// <summary>
/// Sprite button with counter
/// </summary>
public class CounterButton : KSpriteButton
{
    /// <summary>
    /// Background icon of counter text
    /// </summary>
    protected KSprite _icon;
    /// <summary>
    /// Count text
    /// </summary>
    protected KText _counter;
    /// <summary>
    /// Flag of visibility counter
    /// </summary>
    public bool Hided;
    /// <summary>
    /// Changed button's state
    /// </summary>
    public override States State
    {
        get
        {
            return _state;
        }
        set
        {
            base.State = value;
            _icon.Color = _state == States.Disabled ? Palette.MiddleGray : Palette.LightGreen;
        }
    }
    /// <summary>
    /// Changed Z order
    /// </summary>
    public override int SortingOrder
    {
        get
        {
            return base.SortingOrder;
        }
        set
        {
            base.SortingOrder = value;
            if (_isLoaded)
            {
                _icon.SortingOrder = value;
                _counter.SortingOrder = value;
            }
        }
    }
    public override int Layer
    {
        get
        {
            return base.Layer;
        }
        set
        {
            base.Layer = value;
            if (_isLoaded)
            {
                _icon.Layer = value;
                _counter.Layer = value;
            }
        }
    }
    /// <summary>
    /// Loading without parameters not supported
    /// </summary>
    public override void Load()
    {
        throw new System.NotSupportedException("Loading CounterButton without parameters doesn't supported!");
    }
    /// <summary>
    /// Initializing CounterButton with specific MonoBehaviour
    /// </summary>
    /// <typeparam name="T">Specific MonoBehaviour</typeparam>
    /// <param name="activeSpriteName">Button's icon name</param>
    public void Load<T>(string activeSpriteName) where T : MonoBehaviour
    {
        Load(activeSpriteName);
        gameObject.AddComponent<T>();
    }
    /// <summary>
    /// Load with NormalSprite and Atlas
    /// </summary>
    /// <param name="activeSpriteName">Button's icon name</param>
    public virtual void Load(string activeSpriteName)
    {
        CollectionPath = "Atlases/Gameplay/Gameplay";
        NormalSpritePath = activeSpriteName;

        _icon = new GameObject("CounterBack").AddComponent<KSprite>();
        _icon.transform.parent = gameObject.transform;
        _icon.Color = Palette.LightGreen;
        _icon.transform.localPosition = new Vector3(48.0f, -32.0f, -0.1f);
        _icon.Load("Atlases/Gameplay/Gameplay", "ButtonCounter");

        _counter = new GameObject("Counter").AddComponent<KText>();
        _counter.transform.parent = _icon.transform;
        _counter.FontPath = "Fonts/Rodchenko";
        _counter.HorizontalAlignment = TextLabel.HorizontalAlignment.Center;
        _counter.VerticalAlignment = TextLabel.VerticalAlignment.Center;
        _counter.FontSize = 36;
        _counter.Color = Color.black;
        _counter.transform.localPosition = new Vector3(0, -3, -4);

        base.Load();
    }
    /// <summary>
    /// Showing button and counter
    /// </summary>
    public void Show()
    {
        if (!Hided) return;

        Hided = false;

        Animations.VerticalFlipIn(this);
    }
    /// <summary>
    /// Hiding button and counter
    /// </summary>
    /// <param name="callBack">Function call after the hiding process</param>
    public void Hide(System.Action callBack = null)
    {
        if (Hided) return;
        
        Hided = true;
        StopAllActions();

        Animations.VerticalFlipOut(this, 0, null, callBack);
    }
    /// <summary>
    /// Hiding only counter
    /// </summary>
    public void DisableCounter()
    {
        _icon.gameObject.SetActive(false);
    }
    /// <summary>
    /// Changing color
    /// </summary>
    public override Color Color
    {
        get
        {
            return base.Color;
        }
        set
        {
            base.Color = value;
            if (_icon != null)
            {
                _icon.Color = new Color(_icon.Color.r, _icon.Color.g, _icon.Color.b, value.a);
            }
            if (_counter != null)
            {
                _counter.Color = new Color(_counter.Color.r, _counter.Color.g, _counter.Color.b, value.a);
            }
        }
    }
}
