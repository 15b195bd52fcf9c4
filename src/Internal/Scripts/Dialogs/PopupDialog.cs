using System;
using Alpha;
using UnityEngine;

/// <summary>
/// A popup over the screen: a coloured back, a caption, an icon, a text, the yes button and, on demand, the close cross.
/// The yes button closes it with Positive, the cross and the back key with Cancel.
/// Show leaves the yes button for the caller to load (YesButton.Load(text, ...)), then Sort lays the popup out.
/// </summary>
public class PopupDialog : BaseAnimationDialog
{
    public static readonly Vector2 SIZE = new Vector2(640, 720);

    private const float PADDING = 30f;

    private KSlicedSprite _back;
    private KSprite _icon;
    private KText _caption;
    private KText _text;
    private DialogButton _yesButton;
    private KSlicedButton _closeButton;

    public KSlicedSprite Back
    {
        get { return _back; }
    }

    public DialogButton YesButton
    {
        get { return _yesButton; }
    }

    public KSlicedButton CloseButton
    {
        get { return _closeButton; }
    }

    public static PopupDialog Show(string caption, string text, string icon, DialogHandler callback = null, Color? background = null)
    {
        PopupDialog dialog = new GameObject("PopupDialog").AddComponent<PopupDialog>();
        dialog.Load(caption, text, icon, callback, background ?? Palette.ButtonsGray);
        return dialog;
    }

    public void Load(string caption, string text, string icon, DialogHandler callback, Color background)
    {
        base.Load();
        Layer = LAYER;
        _size = SIZE;

        _back = MessageDialog.CreateBack(transform, _size);
        _back.Color = background;

        _caption = MessageDialog.CreateText(_back.transform, "Caption", "Fonts/Rodchenko", 40, _size.x - PADDING * 2, caption == null ? string.Empty : caption.ToUpper());

        if (!string.IsNullOrEmpty(icon))
        {
            _icon = new GameObject("Icon").AddComponent<KSprite>();
            _icon.transform.parent = _back.transform;
            _icon.gameObject.layer = LAYER;
            _icon.Load("Atlases/Dialogs/Dialogs", icon);
        }

        _text = MessageDialog.CreateText(_back.transform, "Text", "Fonts/MyriadPro", 26, _size.x - PADDING * 2, text ?? string.Empty);

        _yesButton = new GameObject("YesButton").AddComponent<DialogButton>();
        _yesButton.transform.parent = _back.transform;
        _yesButton.gameObject.layer = LAYER;
        // The caller loads the yes button with its text and colour (YesButton.Load); a press closes with Positive
        _yesButton.OnPressed += (sender, e) => Press(DialogResult.Positive);

        if (callback != null)
        {
            OnCloseHandler += callback;
        }

        Sort();
    }

    /// <summary>
    /// Adds the close cross in the top right corner: it closes the popup with Cancel
    /// </summary>
    public void LoadCloseButton()
    {
        if (_closeButton != null)
            return;

        _closeButton = new GameObject("CloseButton").AddComponent<KSlicedButton>();
        _closeButton.transform.parent = _back.transform;
        _closeButton.gameObject.layer = LAYER;
        _closeButton.CollectionPath = "Atlases/Gameplay/Gameplay";
        _closeButton.NormalSpritePath = "Close";
        _closeButton.Load();
        _closeButton.SortingOrder = ORDER + 1;
        _closeButton.OnPressed += (sender, e) => Press(DialogResult.Cancel);
        _closeButton.transform.localPosition = new Vector3(_size.x * 0.5f - 50, _size.y * 0.5f - 55, -1.5f);
    }

    /// <summary>
    /// Lays out the caption, icon, text and yes button from the top of the back down
    /// </summary>
    public void Sort()
    {
        float y = _size.y * 0.5f - PADDING - 25f;
        _caption.transform.localPosition = new Vector3(0, y, -4f);

        float bottom = -_size.y * 0.5f + DialogButton.SIZE.y * 0.5f + PADDING;
        _yesButton.transform.localPosition = new Vector3(0, bottom, -0.2f);
        _yesButton.SortingOrder = ORDER + 1;

        if (_icon != null)
        {
            _icon.transform.localPosition = new Vector3(0, 60f, -0.2f);
            _text.transform.localPosition = new Vector3(0, -40f, -2f);
        }
        else
        {
            _text.transform.localPosition = new Vector3(0, 20f, -2f);
        }
    }

    /// <summary>
    /// Closes the popup with the result, as a press of its button
    /// </summary>
    public void Press(DialogResult result)
    {
        if (isClosing)
            return;

        InvokeClosing(result);
    }
}
