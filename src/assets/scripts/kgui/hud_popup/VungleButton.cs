/*
 * Builds a sprite button showing a money reward next to a green ad icon. Load sets up the base
 * button, then adds the icon as a child near its right edge and shifts the label left. The Color
 * setter keeps the icon green and copies only the alpha to it.
 */
using UnityEngine;

public class VungleButton : KSpriteButton
{
    public VungleButton()
    {
    }

    /// <summary>
    /// Sets all properties before `base.Load()`, then places the icon using the button's loaded
    /// Size.
    /// </summary>
    public override void Load()
    {
        CollectionPath = "Atlases/Gameplay/Gameplay";
        TextColor = Color.black;
        FontPath = "Fonts/Rodchenko";
        FontSize = 37;
        NormalSpritePath = "VungleButton";
        NormalColor = Color.white;
        // The label shows the reward amount 100000, formatted as money with a leading "+".
        Text = "+" + Help.FormatMoney(100000);

        base.Load();

        _icon = new GameObject("icon").AddComponent<KSprite>();
        _icon.Load("Atlases/Gameplay/Gameplay", "AdIcon");
        _icon.Color = Palette.VungleGreen;
        _icon.transform.parent = transform;
        // Places the icon 46 units in from the button's right edge, slightly above centre and in
        // front of the button.
        _icon.transform.localPosition = new Vector3(Size.x * 0.5f - 46 , 6, -0.1f);

        // Moves the label left so it doesn't overlap the icon.
        Label.transform.localPosition = new Vector3(-25, 3, -0.1f);
    }

    /// <summary>
    /// Fades the icon together with the button without changing its green color.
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
            // `_icon` is null until Load creates it, so a color set before then affects only the
            // button.
            if (_icon != null)
            {
                _icon.Color = Help.SetOpacity(Palette.VungleGreen, value.a);
            }
        }
    }

    KSprite _icon;
}
