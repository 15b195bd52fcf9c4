using Alpha;
using UnityEngine;

/// <summary>
/// HireButton is a button for securities or mayors hiring
/// </summary>
public class HireButton : KSlicedButton
{
    #region Fields
    private KSprite _icon;
    public HireTarget HireTarget;
	#endregion

	#region Public methods
    /// <summary>
    /// Not supported method
    /// </summary>
    /// <exception cref="System.NotImplementedException">If method can not be called</exception>
    public override void Load()
    {
        throw new System.NotImplementedException("Loading HireButton without parameters doesn't supported!");
    }

    /// <summary>
    /// HireButton loader
    /// </summary>
    /// <param name="target">Hire target: mayor or security</param>
    public void Load(HireTarget target)
    {
        HireTarget = target;
        var target_str = target == HireTarget.Mayor ? "Mayor" : "Security";
        CollectionPath = "Atlases/Gameplay/Gameplay";
        NormalSpritePath = "Rect";

        FontPath = "Fonts/MyriadPro";
        FontSize = 30;
        Text = LangLibrary.GetText("Manage.Hire" + target_str);
        TextColor = Color.black;

        _icon = new GameObject("Icon").AddComponent<KSprite>();
        _icon.transform.parent = transform;
        _icon.Load("Atlases/Gameplay/Gameplay", target_str);
         
        base.Load();

        Label.transform.Translate(5f, 0, 0);

        Size = new Vector2(Label.Size.x + _icon.Size.x + 50f, 91f);

        _icon.transform.localPosition = new Vector3(Size.x*-0.5f, Size.y * -0.5f, -0.01f);
        Label.transform.Translate(_icon.Size.x*0.5f, 0, 0);

        if (target == HireTarget.Mayor)
        {
            Color = Palette.ButtonsBlue;
            NormalColor = Palette.ButtonsBlue;
        }
        else
        {
            Color = Palette.SecurityButton;
            NormalColor = Palette.SecurityButton;
        }
    }

    /// <summary>
    /// Update button text
    /// </summary>
    /// <param name="text">Text to show</param>
    public void UpdateText(string text)
    {
        Label.Text = text;
        Size = new Vector2(Label.Size.x + _icon.Size.x + 50f, 91f);
        _icon.transform.localPosition = new Vector3(Size.x*-0.5f, Size.y * -0.5f, -0.01f);
    }
    #endregion
}
