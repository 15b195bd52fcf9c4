using System;
using System.Collections.Generic;
using Alpha;
using UnityEngine;

/// <summary>
/// Стандартное диалоговое окно: заголовок, иконка, текст и кнопки в ряд.
/// Каждая кнопка закрывает окно со своим результатом. Из таких окон собраны Dialogs.
/// </summary>
public class MessageDialog : BaseAnimationDialog {
    public static readonly Vector2 SIZE = new Vector2(640, 480);

    private const float PADDING = 30f;

    private KSlicedSprite _back;
    private KSprite _icon;
    private KText _caption;
    private KText _text;
    private readonly List<DialogButton> _buttons = new List<DialogButton>();

    /// <summary>
    /// Можно ли закрыть окно кнопкой "назад" (с результатом DefaultCloseAnswer)
    /// </summary>
    public bool Cancelable = true;

    /// <summary>
    /// Создает окно; handler получает результат при закрытии
    /// </summary>
    public static MessageDialog Create(string caption, string text, string icon = null, DialogHandler handler = null) {
        MessageDialog dialog = new GameObject("MessageDialog").AddComponent<MessageDialog>();
        dialog.Load(caption, text, icon, handler);
        return dialog;
    }

    public string Caption {
        get { return _caption.Text; }
    }

    public string Message {
        get { return _text.Text; }
    }

    public IList<DialogButton> Buttons {
        get { return _buttons; }
    }

    /// <summary>
    /// Красная подложка окна размера size на слое диалогов, уже загруженная
    /// </summary>
    internal static KSlicedSprite CreateBack(Transform parent, Vector2 size) {
        KSlicedSprite back = new GameObject("Back").AddComponent<KSlicedSprite>();
        back.transform.parent = parent;
        back.gameObject.layer = LAYER;
        back.Load("Atlases/Dialogs/Dialogs", "RedBack");
        back.SetBorder(0.5f, 0.5f, 0.5f, 0.5f);
        back.Size = size;
        return back;
    }

    /// <summary>
    /// Белая надпись окна на слое диалогов, уже загруженная
    /// </summary>
    internal static KText CreateText(Transform parent, string name, string fontPath, int fontSize, float maxWidth, string text) {
        KText label = new GameObject(name).AddComponent<KText>();
        label.transform.parent = parent;
        label.gameObject.layer = LAYER;
        label.FontPath = fontPath;
        label.FontSize = fontSize;
        label.Color = Color.white;
        label.MaxWidth = maxWidth;
        label.Text = text;
        label.Load();
        return label;
    }

    public void Load(string caption, string text, string icon, DialogHandler handler) {
        base.Load();
        Layer = LAYER;
        _size = SIZE;

        _back = CreateBack(transform, _size);

        _caption = CreateText(transform, "Caption", "Fonts/Rodchenko", 40, _size.x - PADDING * 2, caption == null ? string.Empty : caption.ToUpper());
        _caption.transform.localPosition = new Vector3(0, _size.y * 0.5f - PADDING - 25f, -4f);

        if (!string.IsNullOrEmpty(icon)) {
            _icon = new GameObject("Icon").AddComponent<KSprite>();
            _icon.transform.parent = transform;
            _icon.gameObject.layer = LAYER;
            _icon.Load("Atlases/Dialogs/Dialogs", icon);
            _icon.transform.localPosition = new Vector3(0, 60f, -0.2f);
        }

        _text = CreateText(transform, "Text", "Fonts/MyriadPro", 26, _size.x - PADDING * 2, text ?? string.Empty);
        _text.transform.localPosition = new Vector3(0, _icon != null ? -40f : 20f, -2f);

        if (handler != null) {
            OnCloseHandler += handler;
        }
    }

    /// <summary>
    /// Добавляет кнопку; нажатие закрывает окно с результатом result.
    /// Кнопка с ресурсом (деньги, звезды) сама проверяет и списывает стоимость.
    /// </summary>
    public DialogButton AddButton(string text, DialogResult result, DialogButton.Resource resource = DialogButton.Resource.None, int cost = -1, Color? color = null) {
        DialogButton button = new GameObject("Button" + (_buttons.Count + 1)).AddComponent<DialogButton>();
        button.transform.parent = transform;
        button.gameObject.layer = LAYER;
        button.Load(text, resource, cost, color);
        button.OnPressed += (sender, e) => Press(result);

        _buttons.Add(button);
        LayoutButtons();
        return button;
    }

    /// <summary>
    /// Закрывает окно с результатом, как нажатие кнопки
    /// </summary>
    public void Press(DialogResult result) {
        if (isClosing) {
            return;
        }
        InvokeClosing(result);
    }

    private void LayoutButtons() {
        float width = 0;
        for (int i = 0; i < _buttons.Count; i++) {
            width += _buttons[i].Size.x;
        }
        width += PADDING * (_buttons.Count - 1);

        float x = -width * 0.5f;
        float y = -_size.y * 0.5f + DialogButton.SIZE.y * 0.5f + PADDING;
        for (int i = 0; i < _buttons.Count; i++) {
            float w = _buttons[i].Size.x;
            _buttons[i].transform.localPosition = new Vector3(x + w * 0.5f, y, -0.2f);
            x += w + PADDING;
        }
    }

    public override Action OnBackButtonPressed {
        get { return Cancelable ? base.OnBackButtonPressed : null; }
    }
}
