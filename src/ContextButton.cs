using UnityEngine;

/// <summary>
/// Button with icon and text label
/// </summary>
public class ContextButton : KSlicedButton
{
    public KSprite Icon;

    private string _labelKey;

    protected virtual void Awake()
    {
        CollectionPath = "Atlases/Gameplay/Gameplay";
        NormalSpritePath = "Rect";
        FontPath = "Fonts/MyriadPro";
        FontSize = 30;
        NormalColor = Palette.ButtonsGray;
    }
    /// <summary>
    /// Load without parameters not supported
    /// </summary>
    public override void Load()
    {
        throw new System.NotSupportedException("Loading ContextButton without parameters doesn't supported!");
    }
    /// <summary>
    /// Loading ContextButton
    /// </summary>
    /// <param name="iconName">Icon sprite name</param>
    /// <param name="labelKey">Label text's key</param>
    public virtual void Load(string iconName, string labelKey)
    {
        base.Load();
        _labelKey = labelKey;

        Icon = new GameObject("Icon").AddComponent<KSprite>();
        Icon.transform.parent = transform;
        Icon.Load("Atlases/Gameplay/Gameplay", iconName);
        Icon.transform.localPosition = new Vector3(0, 0, -0.01f);

        UpdateView();
    }
    /// <summary>
    /// Changed color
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
            if (Icon != null)
            {
                Icon.Color = Help.SetOpacity(Icon.Color, value.a);
            }
        }
    }
    /// <summary>
    /// Updates labe's text, size and locations
    /// </summary>
    public void UpdateView()
    {
        Text = LangLibrary.GetText(_labelKey);

        Size = Vector2.Max(Size, new Vector2(Label.Size.x + Icon.Size.x + 60, 75));

        Label.transform.localPosition = new Vector3(Icon.Size.x * 0.5f + 6, 0, -2);
        Icon.transform.localPosition = new Vector3(Label.Size.x * -0.5f - 6, 0, -0.1f);
    }
}
