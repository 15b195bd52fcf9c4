/*
 * Builds a coin bundle offer dialog and wires its purchase button to the player's coin balance.
 * Load creates the background, close button, header stripe, icon, amount labels and a timer label,
 * all as children placed in the dialog's local space around its center. A positive sale time from
 * the current game session selects the sale path: a corner marker, a button for the sale product
 * with the regular product passed alongside, the Save50 flag, and the offer time set on the
 * button. The button's result event credits 700 coins and closes the dialog, and its timer event
 * rewrites the timer label. The back button has no action while a purchase is in progress.
 */
using UnityEngine;
using System;

using uxLib.InAppPurchases;

public class CoinsBundleOfferDialog : BaseAnimationDialog
{
    // =============================================
    // Private fields
    // =============================================

    private KSlicedSprite _back = null;

    private KSpriteButton _close = null;

    private InAppOfferButton _iap = null;

    private KText _timerText = null;

    /// <summary>
    /// Set only when Load finds a positive sale time; the purchase handler reads it to decide
    /// whether the session's sale time is reset.
    /// </summary>
    private bool _isSale;

    // =============================================
    // Public methods
    // =============================================

    public static CoinsBundleOfferDialog Create()
    {
        // Callers get a dialog that is already built, because Load runs right after the component
        // is added.
        GameObject go = new GameObject("CoinsBundleOfferDialog");
        CoinsBundleOfferDialog dialog = go.AddComponent<CoinsBundleOfferDialog>();
        dialog.Load();

        return dialog;
    }

    public override void Load()
    {
        // The size is 90% of the screen width by 450 units; every child below is positioned from
        // this size, so changing it moves the whole layout.
        this._size = new Vector2(Help.ScreenSize.x * 0.9f, 450);
        this.gameObject.layer = Dialog.LAYER;

        #region Back
        this._back = new GameObject("Back").AddComponent<KSlicedSprite>();
        this._back.transform.parent = this.transform;
        this._back.gameObject.layer = Dialog.LAYER;
        this._back.Load("Atlases/Dialogs/Dialogs", "BlueBack");
        this._back.SetBorder(0.5f, 0.5f, 0.5f, 0.5f);
        this._back.Size = this._size;
        #endregion

        #region Close
        this._close = new GameObject("CloseButton").AddComponent<KSpriteButton>();

        this._close.transform.parent = this.transform;
        this._close.Layer = Dialog.LAYER;

        this._close.NormalColor = Color.black;
        this._close.PressedColor = Color.white;

        this._close.CollectionPath = "Atlases/Gameplay/Gameplay";
        this._close.NormalSpritePath = "CloseButton";

        this._close.Load();

        this._close.OnPressed += (sender, e) => { this.OnCloseHandler(this.DefaultCloseAnswer); };

        // This places the button 10 units inside the top-right corner: with a 720 wide dialog and
        // a 40 wide button, x = (720 - 40) / 2 - 10 = 330.
        this._close.transform.localPosition = new Vector3((this._size.x - this._close.Size.x) / 2 - 10, (this._size.y - this._close.Size.y) / 2 - 10, -0.2f);

        #endregion

        #region Back Marker
        RectMesh rm = new GameObject("rect").AddComponent<RectMesh>();
        rm.gameObject.layer = Dialog.LAYER;

        // The stripe is 100 tall and sits at y 105, so it spans y 55 to 155 behind the icon and
        // amount labels.
        rm.Build(new Vector2(this._size.x, 100), new Color32(28, 108, 176, 255));

        rm.transform.parent = this.transform;
        rm.transform.localPosition = new Vector3(0, 105, -0.1f);
        #endregion

        #region Icon
        var icon = new GameObject("icon").AddComponent<KSprite>();
        icon.gameObject.layer = Dialog.LAYER;
        icon.Load("Atlases/Dialogs/Dialogs", "CoinsBigIcon");
        icon.transform.parent = this.transform;
        // The icon's y is 450 * 0.5 - 110 = 115; both amount labels take their y from it, so
        // moving the icon moves them too.
        icon.transform.localPosition = new Vector3(70, this._size.y * 0.5f - 110, -0.2f);
        #endregion

        #region Txt1
        var txt = new GameObject("txt1").AddComponent<KText>();
        txt.gameObject.layer = Dialog.LAYER;

        txt.FontPath = "Fonts/Rodchenko";
        txt.FontSize = 60;
        txt.Color = Color.white;

        // The shown amount is written out separately from the 700 credited in the result handler,
        // so the two must be changed together.
        txt.Text = 700.ToString();
        txt.Load();

        txt.transform.parent = this.transform;
        txt.transform.localPosition = new Vector3(-185, icon.transform.localPosition.y, -0.2f);
        #endregion

        #region Txt2
        txt = new GameObject("txt2").AddComponent<KText>();
        txt.gameObject.layer = Dialog.LAYER;

        txt.FontPath = "Fonts/Rodchenko";
        txt.FontSize = 26;
        txt.Color = Color.yellow;

        // The localized Market.Free text is a format string whose placeholder receives 200.
        txt.Text = string.Format(LangLibrary.GetText("Market.Free"), 200.ToString());
        txt.Load();

        txt.transform.parent = this.transform;
        txt.transform.localPosition = new Vector3(-185, icon.transform.localPosition.y - 40, -0.2f);
        #endregion

        #region Timer
        this._timerText = new GameObject("timer").AddComponent<KText>();
        this._timerText.gameObject.layer = Dialog.LAYER;

        this._timerText.FontPath = "Fonts/Rodchenko";
        this._timerText.FontSize = 22;
        this._timerText.Color = Color.white;

        // The label stays blank until the button raises its first Timer event.
        this._timerText.Text = string.Empty;
        this._timerText.Load();

        this._timerText.transform.parent = this.transform;
        this._timerText.transform.localPosition = new Vector3(0, -this._size.y * 0.5f + 50, -0.1f);
        #endregion

        #region Offer button and others  

        // Without a current session the sale time is 0, which picks the regular, non-sale button.
        var saleTime = GameSession.Current != null ? GameSession.Current.GetCoinsBundleSaleTime() : 0f;

        if (saleTime > 0f)
        {
            this._isSale = true;

            #region Very first and very special marker

            icon = new GameObject("mark").AddComponent<KSprite>();
            icon.gameObject.layer = Dialog.LAYER;
            icon.Load("Atlases/Dialogs/Dialogs", "offerRightMarkRed");
            icon.transform.parent = this.transform;

            txt = new GameObject("markText").AddComponent<KText>();
            txt.gameObject.layer = Dialog.LAYER;

            txt.FontPath = "Fonts/Rodchenko";
            txt.FontSize = 26;
            txt.Color = Color.white;

            txt.Text = LangLibrary.GetText("Market.Save50").ToUpper();
            txt.Load();

            txt.transform.parent = icon.transform;
            txt.transform.localPosition = new Vector3(24, 28, -0.1f);
            txt.transform.localRotation = Quaternion.Euler(0, 0, -45);

            // The +11 and +14 push the marker past the top-right edge of the dialog; its rotated
            // label is parented to it, so the two move together.
            icon.transform.localPosition = new Vector3((this._size.x - icon.Size.x) / 2 + 11, (this._size.y - icon.Size.y) / 2 + 14, -0.3f);
            #endregion

            // Create with 'SAVE 50%' label
            this._iap = InAppOfferButton.Create(uxAssembly.Instance.IAP_StarCoins3_Sale, uxIapProductType.Consumable, uxAssembly.Instance.IAP_StarCoins3, new Vector2(this._size.x * 0.5f, 80), InAppOfferFlags.Autoload | InAppOfferFlags.Save50);
            this._iap.OfferTime = saleTime;
        }
        else
        {
            // The regular offer has no alternate product and only the Autoload flag.
            this._iap = InAppOfferButton.Create(uxAssembly.Instance.IAP_StarCoins3, uxIapProductType.Consumable, null, new Vector2(this._size.x * 0.5f, 80), InAppOfferFlags.Autoload);
        }

        this._iap.Layer = Dialog.LAYER;
        this._iap.transform.parent = this.transform;

        // With a height of 450 the button sits at y = -225 + 135 = -90, above the timer label at y
        // -175.
        this._iap.transform.localPosition = new Vector3(0, -this._size.y * 0.5f + 135, -0.1f);

        this._iap.OfferResult += delegate(GameOffer offer, GameOfferResultCode result)
        {
            // Result codes other than Accepted and Timeout are ignored, and the dialog stays open.
            if (result == GameOfferResultCode.Accepted)
            {
                // Add coins to player profile
                Alpha.Player.RealPlayer.StarCoins += 700;

                if (this._isSale)
                {
                    // Only single offer of this
                    GameSession.Current.ResetCoinsBundleSaleTime();
                }

                this.InvokeClosing(DialogResult.Positive);
            }
            else if (result == GameOfferResultCode.Timeout)
            {
                this.InvokeClosing(DialogResult.Cancel);
            }
        };

        this._iap.Timer += delegate(GameOffer offer, float seconds)
        {
            // Example: 3725.9 seconds is cut to 3725, giving (int)TotalHours 1, Minutes 2 and
            // Seconds 5; TotalHours is used so offers longer than a day do not wrap the hour
            // count.
            TimeSpan timeSpan = new TimeSpan(0, 0, (int)seconds);
            this._timerText.Text = string.Format(GameOffer.TimeLeftFormat, (int)timeSpan.TotalHours, timeSpan.Minutes, timeSpan.Seconds);
        };

        #endregion

        // The base Load runs last, after all children exist.
        base.Load();
    }

    public override Action OnBackButtonPressed
    {
        // Returns no action while a purchase is running, so the back button cannot close the
        // dialog in the middle of it.
        get { return _iap.PurchasingInProgress ? (Action)null : base.OnBackButtonPressed; }
    }
}
