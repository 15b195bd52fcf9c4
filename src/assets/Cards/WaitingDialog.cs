/*
 * Shows a waiting message with a spinner until SetDialogResult supplies an outcome. It then swaps
 * in a success or canceled message and an Ok button that closes with that outcome. While the
 * spinner exists, the back button is disabled, so the dialog can only close after a result
 * arrives.
 */
using Alpha;
using uxLib;
using UnityEngine;
using TextLabel = Alpha.TextLabelEx;

public class WaitingDialog : BaseAnimationDialog
{
    KSlicedSprite _back;
    KText _text;
    UIWaitingIndicator _indicator;

    KSlicedButton _button;

    /// <summary>
    /// Loads the dialog before attaching the optional close handler.
    /// </summary>
    public static WaitingDialog Create(DialogHandler onClose = null)
    {
        WaitingDialog dialog = new GameObject("WaitingDialog").AddComponent<WaitingDialog>();
        dialog.Load();
        if (onClose != null) dialog.OnCloseHandler += onClose;
        return dialog;
    }

    public override void Load()
    {
        base.Load();

        // 95% of the screen width and 500 tall; the text below wraps at 90% of that width.
        Size = new Vector2(Help.ScreenSize.x * 0.95f, 500f);

        _back = new GameObject("Back").AddComponent<KSlicedSprite>();
        _back.Layer = Dialog.LAYER;
        _back.transform.parent = transform;
        _back.transform.localPosition = Vector3.zero;
        _back.Load("Atlases/Gameplay/Gameplay", "DialogBack");
        _back.SetBorder(0.5f, 0.5f, 0.5f, 0.5f);
        _back.Color = Palette.Red;
        _back.Size = Size;

        _text = new GameObject("Test").AddComponent<KText>();
        _text.gameObject.layer = Dialog.LAYER;
        _text.FontPath = "Fonts/MyriadPro";
        _text.FontSize = 30;
        _text.MaxWidth = Size.x * 0.9f;
        _text.Color = Color.white;
        _text.Text = LangLibrary.GetText("IAP.PleaseWait");
        _text.Load();
        _text.transform.parent = transform;
        _text.transform.localPosition = new Vector3(0f, 50f, -0.1f);

        _indicator = new GameObject("Waiting").AddComponent<UIWaitingIndicator>();
        _indicator.transform.parent = transform;
        _indicator.transform.localPosition = new Vector3(0, -60f, -0.1f);
        _indicator.transform.localScale = new Vector3(1f, 1f, 1f);
        _indicator.LayerId = 8;
        _indicator.Color = Color.white;

        _button = new GameObject("ResetHintsButton").AddComponent<KSlicedButton>();
        _button.transform.parent = transform;
        _button.transform.localPosition = new Vector3(0f, -Size.y * 0.5f + 100f, -0.1f);
        _button.CollectionPath = "Atlases/Gameplay/Gameplay";
        _button.NormalSpritePath = "Rect";
        _button.FontPath = "Fonts/MyriadPro";
        _button.FontSize = 30;
        _button.Text = "Ok";
        _button.NormalColor = Palette.LightGreen;
        _button.TextColor = Palette.AlmostBlack;
        _button.Load();
        _button.Layer = Dialog.LAYER;
        _button.Size = new Vector2(250, 80);
        // Hidden until SetDialogResult reveals it.
        _button.gameObject.SetActive(false);
        _button.OnPressed += (sender, args) =>
        {
            // Closes with the answer that SetDialogResult stored.
            InvokeClosing(DefaultCloseAnswer);
        };
    }

    /// <summary>
    /// Null while the indicator exists, so back cannot close the dialog before a result arrives.
    /// </summary>
    public override System.Action OnBackButtonPressed => (_indicator != null) ? null : base.OnBackButtonPressed;

    /// <summary>
    /// Only the first call has any effect, because it clears the indicator. Positive shows the
    /// restore-success text, while any other result shows the canceled text. The result becomes the
    /// close answer used by the Ok button.
    /// </summary>
    public void SetDialogResult(DialogResult result)
    {
        if (_indicator == null) return;
        DefaultCloseAnswer = result;
        if (result == DialogResult.Positive)
        {
            _text.Text = LangLibrary.GetText("Market.RestoreSuccess");
        }
        else
        {
            _text.Text = LangLibrary.GetText("IAP.TransactionCanceled");
        }
        GameObject.Destroy(_indicator.gameObject);
        _indicator = null;
        _button.gameObject.SetActive(true);
    }
}
