/*
 * Hosts the two unlock pages in one dialog and slides between them. It opens on the single-card
 * page, swaps to the ten-card offer page on Negative, and swaps back when that page reports
 * anything but Positive. A Positive from either page records CardsToUnlock and CachedCardView,
 * raises BeforeClose, then closes with Positive; a cancel on the first page closes with
 * DefaultCloseAnswer. Pages are destroyed when they leave and rebuilt when revisited. Touch stays
 * disabled during each swap, and the back button does nothing until it is enabled again.
 */
using System;
using Alpha;
using UnityEngine;

public class UnlockCardDialog : CardFlippableDialog
{
    DialogPage _currentPage;
    
    public Action<DialogResult> BeforeClose;

    public static UnlockCardDialog Create(Faction faction, CardView cardView = null, CarrouselMenu menu = null)
    {
        UnlockCardDialog dialog = new GameObject("UnlockCardDialog").AddComponent<UnlockCardDialog>();
        dialog.OpenSfx = Resources.Load<AudioClip>("Audio/SFX/card_dialog_open");
        dialog.Load(faction, cardView, menu);
        return dialog;
    }

    /// <summary>
    /// Becomes 1 after the single-card page confirms and 10 after the offer page confirms; 0 before
    /// either.
    /// </summary>
    public int CardsToUnlock { get; private set; }
    public Faction Faction { get; private set; }
    /// <summary>
    /// The card shown on the single-card page, or null when ten cards were chosen.
    /// </summary>
    public CardView CachedCardView { get; private set; }

    DialogPage CreateUnlockCard()
    {
        var control = new GameObject("UnlockCard").AddComponent<UnlockCardControl>();
        control.Layer = Dialog.LAYER;
        control.transform.parent = transform;
        control.transform.localPosition = Vector3.zero;
        control.Load(Faction);
        control.ClosePressed += (DialogResult res) =>
        {
            if (res == DialogResult.Positive)
            {
                // Analytics receives 1 for one card, 10 for ten cards and 0 for a cancel.
                AnalyticsHelper.Instance.LogCardsDialogEvent(1);
                CardsToUnlock = 1;
                CachedCardView = control.CardView;
                if (BeforeClose != null)
                    BeforeClose(DialogResult.Positive);
                InvokeClosing(DialogResult.Positive);
            }
            else if (res == DialogResult.Negative)
            {
                // Direction 1: the offer page enters from the left while this page leaves to the
                // right.
                SwitchTo(CreateUnlockSeveralCards(), 1);
            }
            else
            {
                AnalyticsHelper.Instance.LogCardsDialogEvent(0);
                if (BeforeClose != null)
                    BeforeClose(DefaultCloseAnswer);
                InvokeClosing(DefaultCloseAnswer);
            }
        };

        return control;
    }

    DialogPage CreateUnlockSeveralCards()
    {
        var control = new GameObject("UnlockSeveralCards").AddComponent<UnlockSeveralCardsControl>();
        control.Layer = Dialog.LAYER;
        control.transform.parent = transform;
        control.transform.localPosition = Vector3.zero;
        control.Load();
        control.ClosePressed += (DialogResult res) =>
        {
            if (res == DialogResult.Positive)
            {
                AnalyticsHelper.Instance.LogCardsDialogEvent(10);
                CardsToUnlock = 10;
                CachedCardView = null;
                if (BeforeClose != null)
                    BeforeClose(DialogResult.Positive);
                InvokeClosing(DialogResult.Positive);
            }
            else
            {
                // Any non-Positive result, including cancel or back, returns to a freshly built
                // single-card page.
                SwitchTo(CreateUnlockCard(), -1);
            }
        };

        return control;
    }

    public override void Load()
    {
        throw new Exception("This MonoBehaviour does not support calling Load method without parameters");
    }

    public void Load(Faction faction, CardView cardView = null, CarrouselMenu menu = null)
    {
        // Base loading runs first, and Faction must be set before CreateUnlockCard, which passes
        // it to the page.
        Load(cardView, menu);

        Faction = faction;
        SwitchTo(CreateUnlockCard(), 0);
    }

    /// <summary>
    /// Touch is turned back on by Show's callback, or by Close's callback only when there is no new
    /// page; direction 0 swaps with no animation.
    /// </summary>
    void SwitchTo(DialogPage page, int direction)
    {
        SceneController.Instance.TouchEnabled = false;

        if (_currentPage != null) Close(_currentPage, direction, () =>
        {
            if (page == null) SceneController.Instance.TouchEnabled = true;
        });
        _currentPage = page;
        if (_currentPage != null)
        {
            _currentPage.transform.parent = transform;
            _currentPage.ActionsLocalMode = true;
            Show(_currentPage, direction, () => SceneController.Instance.TouchEnabled = true);
        }
    }

    /// <summary>
    /// Direction 0 places the page at once and calls its Show without animation. Otherwise the page
    /// starts collapsed at 0.6 screen widths to the left (positive) or right (negative) and eases
    /// to the center over 0.5 s. Only then do its Show and the callback run.
    /// </summary>
    void Show(DialogPage page, int direction, Action callback = null)
    {
        if (direction == 0)
        {
            page.transform.localPosition = Vector3.zero;
            page.transform.localScale = new Vector3(1, 1, 1);
            page.Show(false);
            if (callback != null) callback();
        }
        else
        {
            AudioClip clip = SoundManager.Instance.GetClip("Audio/SFX/10_cards_select");
            SoundManager.Instance.PlaySfx(clip, true);

            page.transform.localScale = new Vector3(0f, 1, 1);
            page.transform.localPosition = (direction > 0) ? new Vector3(-Help.TargetScreenSize.x * 0.6f, 0f, 0f) : new Vector3(Help.TargetScreenSize.x * 0.6f, 0f, 0f);
            page.RunAction(
                new ActionSequence(
                    new ActionEaseExponentialInOut(
                        new ActionUnion(
                            new ActionScaleTo(1f, 0.5f, Axes.All),
                            new ActionPositionTo(Vector3.zero, 0.5f)
                        )
                    ),
                    new ActionCallFunc(arg =>
                    {
                        page.Show();
                        if (callback != null) callback();
                    })                    
                )
            );
        }
    }

    /// <summary>
    /// Mirror of Show: direction 0 removes the page at once, else it moves 0.6 screen widths away,
    /// right for positive and left for negative, while scaling over an eased 0.5 s. The callback
    /// always runs before the object is destroyed.
    /// </summary>
    void Close(DialogPage page, int direction, Action callback = null)
    {
        if (direction == 0)
        {
            page.transform.localPosition = Vector3.zero;
            page.transform.localScale = new Vector3(0f, 1, 1);
            
            if (callback != null) callback();

            GameObject.Destroy(page.gameObject);
        }
        else
        {
            Vector3 position = (direction > 0) ? new Vector3(Help.TargetScreenSize.x * 0.6f, 0f, 0f) : new Vector3(-Help.TargetScreenSize.x * 0.6f, 0f, 0f);
            page.RunAction(
                new ActionSequence(
                    new ActionEaseExponentialInOut(
                        new ActionUnion(
                            new ActionScaleTo(0f, 1f, 0.5f, Axes.All),
                            new ActionPositionBy(position, 0.5f)
                        )
                    ),
                    new ActionCallFunc((arg) =>
                    {
                        if (callback != null) callback();
                    }),
                    new ActionDestroy(page.gameObject)
                )
            );
        }
    }

    public override Action OnBackButtonPressed
    {
        get
        {
            // Returning null while touch is off keeps the back button from acting mid-swap.
            if (!SceneController.Instance.TouchEnabled) return null;
            if (_currentPage != null)
            {
                // The current page decides whether back cancels or is ignored.
                return () => _currentPage.OnBackButtonPressed();
            }
            return base.OnBackButtonPressed;
        }
    }
}
