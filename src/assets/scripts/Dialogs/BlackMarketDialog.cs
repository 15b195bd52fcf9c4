/*
 * Builds and runs the store dialog: a header sprite above a stack of purchase offers, plus a
 * waiting page shown during a purchase and an alert page shown after a failed one. Only one page
 * is current at a time; SwitchTo hides the previous page with an animation and then shows the
 * next, and each page's Show turns touch input back on or off. The goods page builds the offers,
 * routes each offer's result back into SwitchTo, and reports the first in-app acceptance through
 * LogAcceptance. The dialog's height grows or shrinks smoothly toward the page size on every
 * frame.
 */
using System.Collections.Generic;
using UnityEngine;
using uxLib.InAppPurchases;

public class BlackMarketDialog : BaseAnimationDialog
{
    private const float _headerHeigth = 0;

    /// <summary>
    /// Set in Awake or Start only while empty and cleared in OnDestroy only by the same object, so
    /// the first live dialog keeps the slot.
    /// </summary>
    public static BlackMarketDialog Instance;

    BlackMarketPages _currentPageId;
    IBlackMarketPage _currentPage;

    BlackMarketGoodsPage _goods;
    BlackMarketWaitingPage _waiting;
    BlackMarketAlertPage _alert;

    KSprite _capony;
    KSlicedSprite _back;
    KSpriteButton _closeButton;

    /// <summary>
    /// Height the background and header are laid out for; Update eases it toward _size.y.
    /// </summary>
    float _displayedHeight = 0;
    /// <summary>
    /// Once true, no further acceptance is logged and closing the dialog does not log the null
    /// event.
    /// </summary>
    bool _anyOfferAccepted = false;
    
    /// <summary>
    /// Mirrors the scene-wide touch flag and flips the close button out when touch is disabled and
    /// back in when enabled, so it cannot be pressed mid-purchase. _closeButtonVisible stops the
    /// same animation from restarting when the value does not change.
    /// </summary>
    internal static bool TouchEnabled
    {
        get
        {
            return Alpha.SceneController.Instance.TouchEnabled;
        }
        set
        {
            Alpha.SceneController.Instance.TouchEnabled = value;

            if (Instance._closeButton != null &&
                Instance._closeButtonVisible != value)
            {
                Instance._closeButtonVisible = value;

                Instance._closeButton.StopAllActions();
                if (!value)
                    Animations.VerticalFlipOut(Instance._closeButton, null, null, null);
                else
                    Animations.VerticalFlipIn(Instance._closeButton);
            }
        }
    }
    bool _closeButtonVisible = true;

    public static BlackMarketDialog Create()
    {
        var result = new GameObject("BlackMarketDialog").AddComponent<BlackMarketDialog>();
        result.Load();
        return result;
    }

    /// <summary>
    /// Logs only the first accepted in-app offer per dialog, and nothing while the store tutorial
    /// runs; non-in-app offers such as the rewarded video never count.
    /// </summary>
    public static void LogAcceptance(GameOffer offer)
    {
        if (Instance == null || Instance._anyOfferAccepted || offer == null)
            return;

        if (!(offer is InAppOffer))
            return;

        if (Alpha.Player.RealPlayer.StoreTutorialEnabled)
            return;

        Instance._anyOfferAccepted = true;
        AnalyticsHelper.Instance.LogStoreDialogEvent(offer);
    }

    #region Implementation of BaseAnimationDialog

    public override void Load()
    {
        base.Load();

        // Pages are created in this order because the waiting and alert pages copy the goods page
        // size, and the goods page reads _size.x, which was just taken from the header width.
        openSfx = SoundManager.Instance.GetClip("Audio/SFX/click_shop");

        gameObject.layer = Dialog.LAYER;

        _capony = new GameObject("Capony").AddComponent<KSprite>();
        _capony.gameObject.layer = Dialog.LAYER;
        _capony.Load("Atlases/Gameplay/Gameplay", "Capony");
        _capony.transform.parent = this.transform;
        _size.x = _capony.Size.x;

        _goods = CreateGoodsPage();
        _goods.transform.parent = this.transform;

        _waiting = CreateWaitingPage(_goods.Size);
        _waiting.transform.parent = this.transform;

        _alert = CreateAlertPage(_goods.Size);
        _alert.transform.parent = this.transform;

        _back = new GameObject("Back").AddComponent<KSlicedSprite>();
        _back.transform.parent = this.transform;
        _back.gameObject.layer = Dialog.LAYER;
        _back.Load("Atlases/Gameplay/Gameplay", "DialogBack");
        _back.SetBorder(0.5f, 0.5f, 0.5f, 0.5f);
        _back.Color = Palette.Red;

        _closeButton = new GameObject("CloseButton").AddComponent<KSpriteButton>();
        _closeButton.gameObject.layer = Dialog.LAYER;
        _closeButton.CollectionPath = "Atlases/Gameplay/Gameplay";
        _closeButton.NormalSpritePath = "CloseButton";
        _closeButton.NormalColor = Color.white;
        _closeButton.Load();
        _closeButton.transform.parent = transform;
        // Closing without any logged acceptance sends a null offer, so a visit that ends without a
        // purchase is still recorded.
        _closeButton.OnPressed += delegate
        {
            if (!_anyOfferAccepted)
                AnalyticsHelper.Instance.LogStoreDialogEvent(null);
            OnCloseHandler(DefaultCloseAnswer);
        };

        // Starting _displayedHeight at the full height keeps the dialog from animating open from
        // zero on its first frame.
        UpdateView();
        _displayedHeight = _size.y;
        UpdateDisplayedHeight();

        // The first SwitchTo has no previous page, so the goods page appears at once without an
        // animation.
        SwitchTo(BlackMarketPages.Goods);
    }

    #endregion

    /// <summary>
    /// Stacks the header above the pages and centers the pair. Example: header height 100 and goods
    /// height 900 give _size.y 1000 and page content at y -50, so the content spans -500 to 400 and
    /// the header fills the rest up to 500.
    /// </summary>
    void UpdateView()
    {
        _size.x = _capony.Size.x;

        var contentPos = new Vector3(0, -(_headerHeigth + _capony.Size.y) * .5f, -0.1f);
        _goods.transform.localPosition = contentPos;
        _size = _goods.Size;
        _size.y += _headerHeigth + _capony.Size.y;

        _waiting.Size = _goods.Size;
        _waiting.transform.localPosition = contentPos;
        _alert.Size = _goods.Size;
        _alert.transform.localPosition = contentPos;

        _back.transform.localPosition = new Vector3(0, 0, 0.1f);
    }

    void UpdateDisplayedHeight()
    {
        // Background padding is 32 wide and 40 tall beyond the content; the header is pinned to
        // the top edge of the displayed height, and the close button to its top-right corner,
        // inset 12 and 16.
        _back.Size = new Vector2(_size.x + 32, _displayedHeight + 40);

        var pos = (_displayedHeight - _capony.Size.y) * 0.5f;
        _capony.transform.localPosition = new Vector3(0, pos, -0.2f);

        _closeButton.transform.localPosition = new Vector3((_size.x - _closeButton.Size.x) * 0.5f - 12.0f, (_displayedHeight - _closeButton.Size.y) * 0.5f - 16.0f, -1.7f);
    }

    #region Pages

    BlackMarketGoodsPage CreateGoodsPage()
    {
        var result = new GameObject("Goods").AddComponent<BlackMarketGoodsPage>();
        // Offer rows are as wide as the header sprite, so the header must be loaded first.
        result.ItemSize = new Vector2(_size.x, 150);
        result.Load();
        return result;
    }

    BlackMarketWaitingPage CreateWaitingPage(Vector2 size)
    {
        var result = new GameObject("Waiting").AddComponent<BlackMarketWaitingPage>();
        result.Load();
        result.Size = size;
        result.Hide(false);
        return result;
    }

    BlackMarketAlertPage CreateAlertPage(Vector2 size)
    {
        var result = new GameObject("BlackMarketAlertPage").AddComponent<BlackMarketAlertPage>();
        result.Load();
        result.Size = size;
        result.Hide(false);
        // The alert's only button returns to the offer list.
        result.Button.OnPressed += delegate { SwitchTo(BlackMarketPages.Goods); };
        return result;
    }

    #endregion

    /// <summary>
    /// The callback runs only after the previous page has finished hiding and the new page has
    /// finished showing; on the first call it is not used. Touch is turned off before the hide, and
    /// the goods page's Show turns it back on.
    /// </summary>
    public void SwitchTo(BlackMarketPages page, System.Action callback = null)
    {
        var prevPage = _currentPage;
        _currentPageId = page;

        switch (page)
        {
            case BlackMarketPages.Goods:
                _currentPage = _goods;
                // The goods page can change height after offers are added or removed, so the
                // layout is recomputed when it no longer matches.
                if (_size != _goods.Size)
                    UpdateView();
                break;

            case BlackMarketPages.Waiting:
                _currentPage = _waiting;
                break;

            case BlackMarketPages.Alert:
                _currentPage = _alert;
                break;

            default:
                break;
        }

        if (prevPage == null)
        {
            _currentPage.Show(false);
            return;
        }

        Alpha.SceneController.Instance.TouchEnabled = false;
        prevPage.Hide(true, () =>
        {
            _currentPage.Show(true, callback);
        });
    }

    #region - MonoBehaviour -

    protected override void Awake()
    {
        if (Instance == null)
            Instance = this;

        base.Awake();
    }

    protected override void Start()
    {
        base.Start();

        if (Instance == null)
            Instance = this;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (Instance == this)
            Instance = null;
    }

    /// <summary>
    /// Eases toward the target by a tenth of a second's worth of the gap. Example: a gap of 100 at
    /// 0.016 s per frame moves 16 units, and once the gap is within 1 unit it snaps to the target.
    /// </summary>
    void Update()
    {
        if (_size.y != _displayedHeight)
        {
            var delta = _size.y - _displayedHeight;
            if (Mathf.Abs(delta) > 1.0f)
            {
                _displayedHeight += delta * Time.deltaTime * 10;
            }
            else
            {
                _displayedHeight = _size.y;
            }
            UpdateDisplayedHeight();
        }
    }

    #endregion

    public override System.Action OnBackButtonPressed
    {
        get
        {
            // Back is ignored while a purchase is waiting; on the alert page, reading this
            // property itself switches to the goods page and returns null so the dialog stays
            // open.
            switch (_currentPageId)
            {
                case BlackMarketPages.Waiting:
                    return null;

                case BlackMarketPages.Alert:
                    SwitchTo(BlackMarketPages.Goods);
                    return null;

                default:
                    return base.OnBackButtonPressed;
            }
        }
    }
}

/// <summary>
/// Vertical list of offers; _items keeps the same order as the panel children so Show and Hide can
/// stagger their animations by position.
/// </summary>
class BlackMarketGoodsPage : StackPanel, IBlackMarketPage
{
    List<GameOffer> _items = new List<GameOffer>();

    public Vector2 ItemSize;

    // Page

    public override void Load()
    {
        Layer = Dialog.LAYER;
        ZOffset = -0.1f;
        Offset = 0;

        // The fifth slot is the no-ads offer until it is bought, then coins bundle 5; the rewarded
        // video is added only when available.
        AddOffer(CreateCoinsBundleOffer(1));
        AddOffer(CreateCoinsBundleOffer(2));
        AddOffer(CreateCoinsBundleOffer(3));
        AddOffer(CreateCoinsBundleOffer(4));
        if (!Alpha.Player.RealPlayer.IsNoAdsPurchased)
            AddOffer(CreateNoAdsOffer());
        else
            AddOffer(CreateCoinsBundleOffer(5));
        if(Gameplay.Instance.IsAbleToShowVungle)
            AddOffer(CreateRewardedVideoOffer());
        Sort();

        base.Load();

        // Asks the store for prices of the coin bundles now in the list.
        UpdatePrices();
    }

    #region - CoinsBundle -

    /// <summary>
    /// Maps a bundle number from 1 to 5 to its store product and numeric settings; any other number
    /// throws. Bundle 3 with the Save50 flag uses the sale product and passes the regular product
    /// as an extra argument.
    /// </summary>
    InAppTokensOffer CoinsBundleOffersFab(int bundleNumber, Color backColor, InAppOfferFlags flags)
    {
        InAppTokensOffer result = null;
        switch (bundleNumber)
        {
            case 1:
                result = InAppTokensOffer.Create("Coins Bundle 1", uxAssembly.Instance.IAP_StarCoins1, uxIapProductType.Consumable, null, ItemSize, "tokensBundle1", 100, 0, backColor, flags);
                break;

            case 2:
                result = InAppTokensOffer.Create("Coins Bundle 2", uxAssembly.Instance.IAP_StarCoins2, uxIapProductType.Consumable, null, ItemSize, "tokensBundle2", 250, 50, backColor, flags);
                break;

            case 3:
                if ((flags & InAppOfferFlags.Save50) == 0)
                    result = InAppTokensOffer.Create("Coins Bundle 3", uxAssembly.Instance.IAP_StarCoins3, uxIapProductType.Consumable, null, ItemSize, "tokensBundle3", 700, 200, backColor, flags);
                else
                    result = InAppTokensOffer.Create("Coins Bundle 3", uxAssembly.Instance.IAP_StarCoins3_Sale, uxIapProductType.Consumable, uxAssembly.Instance.IAP_StarCoins3, ItemSize, "tokensBundle3", 700, 200, backColor, flags);
                break;

            case 4:
                result = InAppTokensOffer.Create("Coins Bundle 4", uxAssembly.Instance.IAP_StarCoins4, uxIapProductType.Consumable, null, ItemSize, "tokensBundle4", 3500, 1000, backColor, flags);
                break;

            case 5:
                result = InAppTokensOffer.Create("Coins Bundle 5", uxAssembly.Instance.IAP_StarCoins5, uxIapProductType.Consumable, null, ItemSize, "tokensBundle5", 8000, 3000, backColor, flags);
                break;

            default:
                throw new System.OverflowException();
        }

        return result;
    }

    GameOffer CreateCoinsBundleOffer(int bundleNumber, InAppOfferFlags flags = InAppOfferFlags.None)
    {
        InAppTokensOffer result = null;

        // Rows alternate backgrounds: odd bundles red, even bundles highlight red.
        var backColor = bundleNumber % 2 == 1 ? Palette.Red : Palette.HighlightRed;

        // Bundle 3 becomes a timed sale offer while the session reports sale time left, and is
        // marked Popular otherwise.
        if (bundleNumber == 3)
        {
            float saleTime = GameSession.Current.GetCoinsBundleSaleTime();
            if (saleTime > 0)
            {
                result = CoinsBundleOffersFab(bundleNumber, new Color32(24, 157, 224, 255), flags | InAppOfferFlags.Save50);
                result.OfferTime = saleTime;
                result.ButtonColor = Palette.FreeYellow;
                // This handler is attached before OnOfferResult, so it runs first. On purchase the
                // sale ends and the row is replaced by the regular Popular bundle 3 at index 2,
                // its position when bundles are added in order; on timeout the row flips out, is
                // replaced, and flips back in.
                result.OfferResult += delegate(GameOffer sender, GameOfferResultCode _result)
                {
                    if (_result == GameOfferResultCode.Accepted)
                    {
                        GameSession.Current.ResetCoinsBundleSaleTime();
                        RemoveOffer(result);
                        var offer = CreateCoinsBundleOffer(bundleNumber, InAppOfferFlags.Autoload | InAppOfferFlags.Popular);
                        // A vertical scale of 0 keeps the new row hidden until the goods page's
                        // Show flips it in.
                        offer.transform.localScale = new Vector3(1, 0, 1);
                        AddOffer(offer, 2);
                        Sort();
                    }
                    else if (_result == GameOfferResultCode.Timeout)
                    {
                        System.Action action = delegate
                        {
                            RemoveOffer(result);
                            result = (InAppTokensOffer)CreateCoinsBundleOffer(bundleNumber, InAppOfferFlags.Autoload | InAppOfferFlags.Popular);
                            AddOffer(result, 2);
                            Sort();
                            Animations.HorizontalFlipIn(result);
                        };
                        Animations.HorizontalFlipOut(result, 0, action);
                    }
                };
            }
            else
                flags |= InAppOfferFlags.Popular;
        }

        if (result == null)
            result = CoinsBundleOffersFab(bundleNumber, backColor, flags);

        // Every offer moves the dialog to the waiting page before the purchase starts.
        result.BeforeAccepting += delegate { BlackMarketDialog.Instance.SwitchTo(BlackMarketPages.Waiting); };
        result.OfferResult += OnOfferResult;
        return result;
    }

    #endregion

    public GameOffer CreateNoAdsOffer(InAppOfferFlags flags = InAppOfferFlags.None)
    {
        var result = NoAdsOffer.Create(uxAssembly.Instance.IAP_NoAds, uxIapProductType.Consumable, ItemSize, flags);
        // Starts collapsed, so it stays hidden until the goods page is shown.
        result.transform.localScale = new Vector3(1, 0, 1);
        result.BeforeAccepting += delegate { BlackMarketDialog.Instance.SwitchTo(BlackMarketPages.Waiting); };
        result.OfferResult += delegate(GameOffer sender, GameOfferResultCode _result)
        {
            if (_result == GameOfferResultCode.Accepted)
            {
                RemoveOffer(result);
                // After no-ads is bought its row becomes coins bundle 5 at index 4, the slot the
                // no-ads offer was given in Load.
                var offer = CreateCoinsBundleOffer(5, InAppOfferFlags.Autoload);
                offer.transform.localScale = new Vector3(1, 0, 1);
                AddOffer(offer, 4);
                Sort();
            }
            OnOfferResult(result, _result);
        };
        return result;
    }

    public GameOffer CreateRewardedVideoOffer()
    {
        var result = RewardedVideoOffer.Create(ItemSize);
        result.BeforeAccepting += delegate { BlackMarketDialog.Instance.SwitchTo(BlackMarketPages.Waiting); };
        result.OfferResult += delegate(GameOffer sender, GameOfferResultCode _result)
        {
            if (_result == GameOfferResultCode.Accepted)
            {
                Gameplay.Instance.HideVungleButton();
                RemoveOffer(result);
                Sort();
            }
            OnOfferResult(result, _result);
        };
        return result;
    }

    public int ItemsCount { get { return _items.Count; } }

    /// <summary>
    /// A negative or past-the-end index appends; otherwise the offer is inserted at that position.
    /// </summary>
    void AddOffer(GameOffer offer, int index = -1)
    {
        if (index < 0 || index >= _items.Count)
            _items.Add(offer);
        else
            _items.Insert(index, offer);

        AddChild(offer, index);
    }

    /// <summary>
    /// Offers not in the list are ignored, so removing the same offer twice does nothing the second
    /// time.
    /// </summary>
    void RemoveOffer(GameOffer offer)
    {
        if (!_items.Remove(offer))
            return;

        RemoveChild(offer);
        GameObject.Destroy(offer.gameObject);
    }

    /// <summary>
    /// Accepted offers are logged and the list is shown again; a timeout changes no page because
    /// the sale offer's own handler deals with it; every other result opens the alert page.
    /// </summary>
    void OnOfferResult(GameOffer sender, GameOfferResultCode result)
    {
        if (result == GameOfferResultCode.Accepted)
        {
            BlackMarketDialog.LogAcceptance(sender);
            BlackMarketDialog.Instance.SwitchTo(BlackMarketPages.Goods);
        }
        else if (result != GameOfferResultCode.Timeout)
        {
            BlackMarketDialog.Instance.SwitchTo(BlackMarketPages.Alert);
        }
    }

    #region IBlackMarketPage implementation

    /// <summary>
    /// Without animation all rows snap to full scale and touch is re-enabled at once. With
    /// animation each row flips in 0.05 s after the previous one (six rows: the last starts at 0.25
    /// s), and only the last row's completion re-enables touch and runs the callback.
    /// </summary>
    public void Show(bool animate = true, System.Action callback = null)
    {
        var count = _items.Count;
        if (!animate)
        {
            for (int i = 0; i < count; i++)
            {
                _items[i].StopAllActions();
                _items[i].Scale = new Vector3(1, 1, 1);
            }
            if (callback != null)
                callback();
            BlackMarketDialog.TouchEnabled = true;
            return;
        }

        System.Action callBackAction = delegate
        {
            BlackMarketDialog.TouchEnabled = true;
            if (callback != null)
                callback();
        };

        for (int i = 0; i < count; i++)
        {
            _items[i].StopAllActions();
            Animations.HorizontalFlipIn(_items[i], 0.05f * i, i == count - 1 ? callBackAction : null);
        }
    }

    /// <summary>
    /// Mirrors Show, collapsing rows to zero vertical scale, but leaves touch as it is; the
    /// callback runs when the last row has flipped out.
    /// </summary>
    public void Hide(bool animate = true, System.Action callback = null)
    {
        var count = _items.Count;
        if (!animate)
        {
            for (int i = 0; i < count; i++)
            {
                _items[i].StopAllActions();
                _items[i].Scale = new Vector3(1, 0, 1);
            }
            if (callback != null)
                callback();
            return;
        }

        for (int i = 0; i < count; i++)
        {
            _items[i].StopAllActions();
            Animations.HorizontalFlipOut(_items[i], 0.05f * i, i == count - 1 ? callback : null);
        }
    }

    #endregion

    /// <summary>
    /// Passes the tint on to every offer row; _items is checked for null before use.
    /// </summary>
    public override UnityEngine.Color Color
    {
        get
        {
            return base.Color;
        }
        set
        {
            base.Color = value;
            if (_items != null)
            {
                for (int i = 0; i < _items.Count; i++)
                {
                    _items[i].Color = value;
                }
            }
        }
    }

    void UpdatePrices()
    {
        List<InAppOffer> offers = new List<InAppOffer>(_items.Count);
        for (int i = 0; i < _items.Count; i++)
        {
            var offer = _items[i] as InAppTokensOffer;
            if (offer != null)
                offers.Add(offer);
        }
        if (offers != null)
            InAppOffer.RequestProductsInfo(offers.ToArray());
    }
}

/// <summary>
/// Page shown while a purchase is in progress: a localized please-wait text above a spinning
/// indicator, faded by opacity.
/// </summary>
class BlackMarketWaitingPage : KGUI, IBlackMarketPage
{
    KText _text;
    UIWaitingIndicator _indicator;

    // Page

    public override void Load()
    {
        base.Load();

        _text = new GameObject("Test").AddComponent<KText>();
        _text.gameObject.layer = Dialog.LAYER;
        _text.FontPath = "Fonts/MyriadPro";
        _text.FontSize = 30;
        _text.MaxWidth = Size.x * .9f;
        _text.Color = Color.white;
        _text.Text = LangLibrary.GetText("IAP.PleaseWait");
        _text.Load();
        _text.transform.parent = transform;
        _text.transform.localPosition = new Vector3(0.0f, 50, -0.1f);

        _indicator = new GameObject("Waiting").AddComponent<UIWaitingIndicator>();
        _indicator.transform.parent = this.transform;
        _indicator.transform.localPosition = new Vector3(0, -60, -0.1f);
        _indicator.transform.localScale = new Vector3(1, 1, 1);
        _indicator.LayerId = 8;
        _indicator.Color = Color.white;
    }

    #region IBlackMarketPage implementation

    public void Show(bool animate = true, System.Action callback = null)
    {
        // Touch is disabled before anything else, which also flips the dialog's close button away
        // for the whole purchase.
        BlackMarketDialog.TouchEnabled = false;

        if (!animate)
        {
            Color = Help.SetOpacity(Color, 1.0f);
            if (callback != null)
                callback();
            return;
        }

        RunAction(new Alpha.ActionSequence(
            new Alpha.ActionEaseElasticOut(new Alpha.ActionOpacityTo(1.0f, 0.5f), 0.25f * Mathf.PI),
            new Alpha.ActionCallFunc(delegate
            {
                if (callback != null)
                    callback();
            })));
    }

    public void Hide(bool animate = true, System.Action callback = null)
    {
        if (!animate)
        {
            Color = Help.SetOpacity(Color, 0.0f);
            if (callback != null)
                callback();
            return;
        }

        RunAction(new Alpha.ActionSequence(
            new Alpha.ActionEaseElasticIn(new Alpha.ActionOpacityTo(0.0f, 0.5f), -0.25f * Mathf.PI),
            new Alpha.ActionCallFunc(delegate
            {
                if (callback != null)
                    callback();
            })));
    }

    #endregion

    /// <summary>
    /// Alpha is copied to the text and indicator, and alpha 0 deactivates the GameObject, so the
    /// hidden page stops rendering; CreateWaitingPage's Hide(false) therefore starts it inactive.
    /// </summary>
    public override UnityEngine.Color Color
    {
        get
        {
            return base.Color;
        }
        set
        {
            base.Color = value;

            _text.Color = Help.SetOpacity(_text.Color, value.a);
            _indicator.Color = Help.SetOpacity(_indicator.Color, value.a);

            if (value.a == 0.0f)
                gameObject.SetActive(false);
            else if (!gameObject.activeSelf)
                gameObject.SetActive(true);
        }
    }
}
