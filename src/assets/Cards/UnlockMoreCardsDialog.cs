/*
 * Hosts one child page control inside the dialog. Create builds the GameObject and calls Load,
 * which attaches the page at the dialog's origin; the page's close event logs an analytics value
 * and then starts closing, and OnClosing runs BeforeClose once before the base handling. Back
 * presses are forwarded to the page.
 */
using Alpha;
using UnityEngine;

public class UnlockMoreCardsDialog : BaseAnimationDialog
{
    UnlockSeveralCardsControl _page;

    public static UnlockMoreCardsDialog Create(DialogHandler onClose = null)
    {
        var dialog = new GameObject("UnlockMoreCardsDialog").AddComponent<UnlockMoreCardsDialog>();
        dialog.Load();
        if (onClose != null) dialog.OnCloseHandler += onClose;
        return dialog;
    }

    public override void Load()
    {
        base.Load();

        _page = new GameObject("page").AddComponent<UnlockSeveralCardsControl>();
        _page.transform.parent = transform;
        _page.transform.localPosition = Vector3.zero;
        _page.Load();
        _page.ClosePressed += (res) => {
            // A Positive result logs 10; any other result logs 0.
            AnalyticsHelper.Instance.LogCardsDialogEvent(res == DialogResult.Positive ? 10 : 0);
            InvokeClosing(res);
        };
    }

    protected override void OnClosing(DialogResult result)
    {
        if (BeforeClose != null)
        {
            BeforeClose(result);
            // Cleared after the call, so a later close does not fire it again unless it is
            // reassigned.
            BeforeClose = null;
        }
        base.OnClosing(result);
    }

    public override System.Action OnBackButtonPressed => () => {      
        _page.OnBackButtonPressed();
    };

    public DialogHandler BeforeClose;    
}
