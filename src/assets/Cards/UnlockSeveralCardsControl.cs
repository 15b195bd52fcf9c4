/*
 * Builds the ten-card offer page: a narrowed background with a close button, captioned art, a
 * label for ten cards, a countdown text and an in-app purchase button. When the session reports
 * sale time left, the button offers the sale product with the regular one passed alongside, and a
 * save-50 mark is added; otherwise it offers the regular product alone. An accepted purchase ends
 * any sale, plays a jingle and reports Positive through ClosePressed. The close and back buttons
 * report Cancel, which UnlockCardDialog treats as a return to the single-card page.
 */
using System;
using uxLib.InAppPurchases;
using UnityEngine;

public class UnlockSeveralCardsControl: DialogPage
{
    /// <summary>
    /// Created in Load, and OnBackButtonPressed reads it, so Load must run first.
    /// </summary>
    protected InAppOfferButton _iap;
    private KText _timerText;
    
    public Action<DialogResult> ClosePressed;

    public UnlockSeveralCardsControl() { }

    public override void Load()
    {
        base.Load();

        KSprite back = new GameObject("Background").AddComponent<KSprite>();
        back.Layer = Dialog.LAYER;
        back.Load("Atlases/PromotionDialogs/PromotionDialogs", "back");
        back.transform.parent = transform;
        back.transform.localPosition = Vector3.zero;
        _size = back.Size;
        // The page is 20 narrower than the background; the close button's placement and the
        // purchase button's half-width size use this width.
        _size.x -= 20f;

        KSpriteButton close = new GameObject("CloseButton").AddComponent<KSpriteButton>();
        close.transform.parent = transform;
        close.Layer = Dialog.LAYER;
        close.NormalColor = Color.black;
        close.PressedColor = Color.white;
        close.CollectionPath = "Atlases/Gameplay/Gameplay";
        close.NormalSpritePath = "CloseButton";
        close.Load();
        close.transform.localPosition = new Vector3(_size.x * 0.5f - close.Size.x, _size.y * 0.5f - 5f - close.Size.y, -0.2f);
        close.OnPressed += (object sender, EventArgs e) =>
        {
            if (ClosePressed != null) ClosePressed(DialogResult.Cancel);            
        };

        KSprite caption = new GameObject("caption").AddComponent<KSprite>();
        caption.Layer = Dialog.LAYER;
        caption.transform.parent = transform;
        caption.Load("Atlases/PromotionDialogs/PromotionDialogs", "capture");
        caption.Color = Color.yellow;
        caption.transform.localPosition = new Vector3(0f, 0f, -0.4f);        

        Alpha.TextLabelEx captionText = new GameObject("captionText").AddComponent<Alpha.TextLabelEx>();
        captionText.gameObject.layer = Dialog.LAYER;
        captionText.transform.parent = caption.transform;
        captionText.transform.localPosition = new Vector3(0f, 6f, -4f);
        captionText.Skew = new Vector2(0f, 0.12f);
        captionText.Font = Resources.Load<Font>("Fonts/Rodchenko");
        captionText.FontSize = 40;
        captionText.Color = Color.black;
        captionText.Text = LangLibrary.GetText("Offer.UnlockMoreCards.Caption").ToUpper();

        KSprite art = new GameObject("art").AddComponent<KSprite>();
        art.gameObject.layer = Dialog.LAYER;
        art.Load("Atlases/PromotionDialogs/PromotionDialogs", "moreCardsPicture");
        art.transform.parent = transform;
        art.transform.localPosition = new Vector3(0f, 0f, -0.3f);

        art = new GameObject("bell").AddComponent<KSprite>();
        art.gameObject.layer = Dialog.LAYER;
        art.Load("Atlases/PromotionDialogs/PromotionDialogs", "bell");
        art.transform.parent = transform;
        art.transform.localPosition = new Vector3(-188f, -48f, -0.5f);        

        art = new GameObject("cards").AddComponent<KSprite>();
        art.gameObject.layer = Dialog.LAYER;
        art.Load("Atlases/PromotionDialogs/PromotionDialogs", "flyingCards");
        art.transform.parent = transform;
        art.transform.localPosition = new Vector3(0f, 160f, -0.6f);

        Alpha.TextLabelEx text = new GameObject("text").AddComponent<Alpha.TextLabelEx>();
        text.gameObject.layer = Dialog.LAYER;
        text.transform.parent = transform;
        text.transform.localPosition = new Vector3(0, -100f, -4f);
        text.Skew = new Vector2(0f, 0.12f);
        text.Font = Resources.Load<Font>("Fonts/Rodchenko");
        text.FontSize = 24;
        text.Color = Color.white;
        // For 10, GetNumeral picks the matching text form, and the number then fills its
        // placeholder.
        text.Text = string.Format(LangLibrary.GetNumeral(10, "Offer.UnlockMoreCards.Label"), 10);

        _timerText = new GameObject("timer").AddComponent<KText>();
        _timerText.gameObject.layer = Dialog.LAYER;
        _timerText.FontPath = "Fonts/Rodchenko";
        _timerText.FontSize = 22;
        _timerText.Color = Color.white;
        // Stays empty until the purchase button's Timer event first fires.
        _timerText.Text = string.Empty;
        _timerText.Load();
        _timerText.transform.parent = transform;
        _timerText.transform.localPosition = new Vector3(0, -300f, -0.1f);

        // Captured by the purchase callback, which ends the sale only when this is set.
        bool isSale = false;
        // No current session counts as no sale.
        float saleTime = GameSession.Current != null ? GameSession.Current.GetUnlockMoreCardsSaleTime() : 0;
        if (saleTime > 0f)
        {
            isSale = true;
            art = new GameObject("mark").AddComponent<KSprite>();
            art.gameObject.layer = Dialog.LAYER;
            art.Load("Atlases/PromotionDialogs/PromotionDialogs", "mark");
            art.transform.parent = transform;
            art.transform.localPosition = new Vector3(-172f, -155f, -0.1f);

            KText markText = new GameObject("markText").AddComponent<KText>();
            markText.gameObject.layer = Dialog.LAYER;
            markText.FontPath = "Fonts/Rodchenko";
            markText.FontSize = 26;
            markText.Color = Color.black;
            markText.Text = LangLibrary.GetText("Market.Save50");
            markText.Load();
            markText.transform.parent = art.transform;
            markText.transform.localPosition = new Vector3(-32f, 18f, -0.1f);
            markText.transform.localRotation = Quaternion.Euler(0, 0, 45);

            // Sale product first and regular product third, flagged Save50 as well as Autoload;
            // the button is half the page width and 80 tall.
            _iap = InAppOfferButton.Create(
                 uxAssembly.Instance.IAP_UnlockMoreCards_Sale,
                 uxIapProductType.Consumable,
                 uxAssembly.Instance.IAP_UnlockMoreCards,
                 new Vector2(_size.x * 0.5f, 80),
                 (InAppOfferFlags.Autoload | InAppOfferFlags.Save50)
             );

            _iap.OfferTime = saleTime;
        }
        else
        {
            _iap = InAppOfferButton.Create(
                    uxAssembly.Instance.IAP_UnlockMoreCards,
                    uxIapProductType.Consumable,
                    null,
                    new Vector2(_size.x * 0.5f, 80),
                    InAppOfferFlags.Autoload
                );
        }
        _iap.ClickSfx = Resources.Load<AudioClip>("Audio/SFX/10_cards_confirm_button");
        _iap.Layer = Dialog.LAYER;
        _iap.transform.parent = transform;
        _iap.transform.localPosition = new Vector3(0, -220f, -0.1f);
        // Only Accepted with a listener present does anything; other result codes leave the page
        // open. isSale being set implies a current session existed when Load ran.
        _iap.OfferResult += (GameOffer offer, GameOfferResultCode result) => {
            if (result == GameOfferResultCode.Accepted && ClosePressed != null)
            {
                if (isSale)
                {
                    GameSession.Current.ResetUnlockMoreCardsSaleTime();
                }
                SoundManager.Instance.PlaySfx("Audio/SFX/10_cards_jingle");
                ClosePressed(DialogResult.Positive);
            }            
        };
        _iap.Timer += (GameOffer offer, float seconds) =>
        {
            // Seconds are truncated, and hours come from TotalHours, so they are not capped at 24.
            // For example 3725.8 gives 3725 s, formatted as 1 hour, 2 minutes and 5 seconds; 90000
            // gives 25 hours.
            TimeSpan span = new TimeSpan(0, 0, (int)seconds);
            _timerText.Text = string.Format(GameOffer.TimeLeftFormat, (int)span.TotalHours, span.Minutes, span.Seconds);
        };
    }

    /// <summary>
    /// No show animation, though the dialog still calls this after its slide-in.
    /// </summary>
    internal protected override void Show(bool animate = true) { }

    internal protected override void OnBackButtonPressed()
    {
        // Back is ignored while a purchase is in progress, so it cannot leave the page
        // mid-transaction.
        if (_iap.PurchasingInProgress) return;

        if (ClosePressed != null)
            ClosePressed(DialogResult.Cancel);
    }
}
