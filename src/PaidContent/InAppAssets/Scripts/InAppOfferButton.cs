/*
 * A buy button for an in-app offer. Its label shows the fetched price, and pressing it buys the
 * product once price info exists or otherwise requests the data again. While a request or purchase
 * is pending, the button is disabled and a waiting indicator replaces its label. With the Save50
 * flag, a tilted label shows the additional product's price on the button. Rejected purchases show
 * a sliding popup message built by the static ShowPopupMessage.
 */
using UnityEngine;
using Alpha;
using uxLib.InAppPurchases;

public class InAppOfferButton : InAppOffer
{
    private KSlicedButton _button;
    private OldPriceLabel _oldPriceLabel;
    private UIWaitingIndicator _indicator;

    public AudioClip ClickSfx { set { if (_button != null) _button.ClickSfx = value; } }

    public static InAppOfferButton Create(string productId, uxIapProductType ptype, string additionalProductId, Vector2 size, InAppOfferFlags flags = InAppOfferFlags.Autoload)
    {
        var obj = new GameObject("InAppOfferButton").AddComponent<InAppOfferButton>();
        uxIapProduct addProduct = null;
        if (!string.IsNullOrEmpty(additionalProductId))
        {
            addProduct = new uxIapProduct(additionalProductId, ptype);
        }
        // Unlike InAppOffer.Create, the size is passed in; Vector2.zero still selects the default
        // size.
        obj.Load(new uxIapProduct(productId, ptype), addProduct, size, flags);

        return obj;
    }

    protected override void Awake()
    {
        base.Awake();

        // Built in Awake, which Unity runs during AddComponent, so the button exists before Create
        // calls Load and before any lock or response handler touches it.
        _button = new GameObject("Buy").AddComponent<KSlicedButton>();
        _button.CollectionPath = "Atlases/Gameplay/Gameplay";
        _button.NormalSpritePath = "Rect";
        _button.FontPath = "Fonts/Rodchenko";
        _button.FontSize = 34;
        _button.NormalColor = Palette.MoneyGreen;
        _button.DisabledColor = Palette.MoneyGreen;
        _button.TextColor = Color.black;
        _button.Text = string.Empty;
        _button.Load();
        _button.transform.parent = transform;
        _button.transform.localPosition = Vector3.zero;
        _button.OnPressed += (sender, args) =>
        {
            if (HasProductInfo)
            {
                Purchase();
            }
            else
            {
                RequestProductsData();
            }
        };
    }

    public override void Load(uxIapProduct product, uxIapProduct additionalProduct, Vector2 size, InAppOfferFlags flags)
    {
        // The old-price label is made before base.Load so it already exists when an Autoload
        // response sets its text.
        if ((flags & InAppOfferFlags.Save50) != 0)
        {
            _oldPriceLabel = new GameObject("OldPrice").AddComponent<OldPriceLabel>();
            _oldPriceLabel.FontPath = "Fonts/Rodchenko";
            _oldPriceLabel.FontSize = 26;
            _oldPriceLabel.Color = Color.black;
            _oldPriceLabel.Text = string.Empty;
            _oldPriceLabel.Load();
            _oldPriceLabel.transform.parent = _button.transform;
            _oldPriceLabel.transform.localRotation = Quaternion.Euler(0, 0, 10);
        }

        base.Load(product, additionalProduct, size, flags);

        UpdateView();
    }

    public KButton Button { get { return _button; } }

    protected override void UpdateView()
    {
        _button.Size = _size;

        if (_oldPriceLabel != null)
        {
            // Places the old price a quarter of the width left of center, on the top edge and just
            // in front: a 200 by 80 button puts it at (-50, 40, -0.1).
            _oldPriceLabel.transform.localPosition = new Vector3(-_button.Size.x * 0.25f, _button.Size.y * 0.5f, -0.1f);
        }
    }

    public override Vector2 Size { get { return base.Size; } set { base.Size = value; UpdateView(); } }

    protected override void LockInterface()
    {
        // Locking is not counted: a second call while the indicator exists does nothing, and one
        // UnlockInterface undoes any number of locks.
        if (_indicator != null)
        {
            return;
        }

        _button.State = KButton.States.Disabled;
        _button.Label.gameObject.SetActive(false);

        _indicator = new GameObject("Waiting").AddComponent<UIWaitingIndicator>();
        _indicator.LayerId = Layer;
        _indicator.transform.parent = _button.transform;
        _indicator.transform.localPosition = new Vector3(0, -8, -0.1f);
        _indicator.transform.localScale = new Vector3(1, 1, 1);
        _indicator.Color = new Color(0, 0, 0, 1);
    }

    protected override void UnlockInterface()
    {
        // Without an indicator nothing is locked, so unlocking is skipped.
        if (_indicator == null)
        {
            return;
        }

        _button.State = KButton.States.Normal;
        Destroy(_indicator.gameObject);
        _indicator = null;
        _button.Label.gameObject.SetActive(true);
    }

    protected override void OnProductsDataResponse(object sender, IapEventArgs args)
    {
        // The base runs first so a failed request has already set the price to N/A before it is
        // copied to the button.
        base.OnProductsDataResponse(sender, args);

        _button.Text = _product.FormattedPrice;
        if (_oldPriceLabel != null)
        {
            // With Save50 but no additional product, the old price stays blank.
            if (AdditionalProduct != null)
            {
                _oldPriceLabel.Text = _additionalProduct.FormattedPrice;
            }
            else
            {
                _oldPriceLabel.Text = string.Empty;
            }
        }
    }

    protected override void OnOfferResult(GameOfferResultCode result)
    {
        // Timeout plays nothing and shows no popup; the base call then restores touch and raises
        // OfferResult.
        if (result == GameOfferResultCode.Accepted)
        {
            SoundManager.Instance.PlaySfx("Audio/SFX/ui_money_increase", false);
        }
        else if (result == GameOfferResultCode.Rejected)
        {
            ShowPopupMessage();
        }

        base.OnOfferResult(result);
    }

    public static void ShowPopupMessage(string message = null)
    {
        // Null selects the localized canceled-transaction text; an empty string is shown as given.
        if (message == null)
        {
            message = LangLibrary.GetText("IAP.TransactionCanceled");
        }

        var slideMenu = new GameObject("Message").AddComponent<KGUI>();
        slideMenu.gameObject.layer = 9;
        slideMenu.Size = new Vector2(GameConst.GUI_TOP_PANEL_SIZE.x + 2, GameConst.GUI_TOP_PANEL_SIZE.y - 8);

        var bg = new GameObject("Message").AddComponent<RectMesh>();
        bg.gameObject.layer = 9;
        bg.Build(slideMenu.Size, new Color32(73, 16, 67, 255));
        bg.transform.parent = slideMenu.transform;
        bg.transform.localPosition = Vector3.zero;

        var label = new GameObject("Text").AddComponent<KText>();
        label.gameObject.layer = 9;
        label.transform.parent = slideMenu.transform;
        label.transform.localPosition = new Vector3(0, 0, -0.1f);
        label.FontPath = "Fonts/Rodchenko";
        label.FontSize = 22;
        label.Color = Color.white;
        label.Text = message;

        var pos = Help.ScreenCenter;
        // Starts centered half its height above the top of the screen area, so it begins just
        // above the top edge; with height 100 and top 500 it starts at 550.
        pos.y = Help.TargetScreenMax.y + slideMenu.Size.y * 0.5f;
        pos.z = -20f;
        slideMenu.transform.localPosition = pos;
        // Slides down by its own height over half a second, stays three seconds, slides back up
        // and destroys itself, so each call makes an independent message.
        slideMenu.RunAction(new ActionSequence(
            new ActionEaseExponentialOut(new ActionPositionBy(new Vector3(0, -slideMenu.Size.y, 0), 0.5f)),
            new ActionDelay(3),
            new ActionEaseExponentialIn(new ActionPositionBy(new Vector3(0, slideMenu.Size.y, 0), 0.5f)),
            new ActionDestroy(slideMenu.gameObject)
            )
        );
    }
}
