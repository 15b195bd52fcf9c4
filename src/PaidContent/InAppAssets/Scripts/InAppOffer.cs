/*
 * An offer backed by an in-app purchase product, optionally paired with a second product whose
 * price is also fetched. After Load, product data is requested from uxIapManager for one offer at
 * a time or for several offers in one call. The response records whether price info arrived and
 * unlocks the view. Purchase locks the offer through OnBeforeAccepting and starts the store
 * purchase. OnPurchaseResponse then reports Accepted or Rejected through OnOfferResult.
 */
using uxLib.InAppPurchases;
using uxLib;
using UnityEngine;
using Alpha;

public class InAppOffer : GameOffer
{
    protected uxIapProduct _product;
    protected uxIapProduct _additionalProduct;
    private bool _hasProductInfo;
    private bool _purchasingInProgress;

    /// <summary>
    /// Both products get the same product type. A null or empty additional id leaves that product
    /// null, and the zero size makes Load fall back to OfferDefaultSize.
    /// </summary>
    public static InAppOffer Create(string productId, uxIapProductType ptype, string additionalProductId = null, InAppOfferFlags flags = InAppOfferFlags.Autoload)
    {
        var obj = new GameObject("InAppOffer").AddComponent<InAppOffer>();
        uxIapProduct addProduct = null;
        if (!string.IsNullOrEmpty(additionalProductId))
        {
            addProduct = new uxIapProduct(additionalProductId, ptype);
        }
        obj.Load(new uxIapProduct(productId, ptype), addProduct, Vector2.zero, flags);

        return obj;
    }

    public override int Layer { get { return gameObject.layer; } set { RuntimeTools.SetLayer(gameObject, value, true); } }
    public uxIapProduct Product { get { return _product; } }
    public uxIapProduct AdditionalProduct { get { return _additionalProduct; } }
    public bool HasProductInfo { get { return _hasProductInfo; } }
    public bool PurchasingInProgress { get { return _purchasingInProgress; } }

    /// <summary>
    /// The parameterless Load is refused; offers must be loaded with their products.
    /// </summary>
    public override void Load()
    {
        throw new System.NotSupportedException();
    }

    public virtual void Load(uxIapProduct product, uxIapProduct additionalProduct, Vector2 size, InAppOfferFlags flags)
    {
        if (size == Vector2.zero)
        {
            size = OfferDefaultSize;
        }
        _size = size;
        _product = product;
        _additionalProduct = additionalProduct;

        // Without the Autoload flag no data is requested here, so the caller must request it
        // later, alone or through RequestProductsInfo.
        if ((flags & InAppOfferFlags.Autoload) != 0)
        {
            RequestProductsData();
        }

        _isLoaded = true;
    }

    /// <summary>
    /// Sends one request for the main products of all given offers; additional products are not
    /// included. Each offer is locked first. In the callback, each offer gets its own response
    /// holding only its product. That response counts as succeeded only when the batch succeeded
    /// and the product's state is Updated, so one offer can fail while others succeed.
    /// </summary>
    public static void RequestProductsInfo(params InAppOffer[] offers)
    {
        if (IsAllForFree)
        {
            for (var i = 0; i < offers.Length; i++)
            {
                offers[i].SetProductAsFree();
            }
            return;
        }

        var products = new uxIapProduct[offers.Length];
        for (var i = 0; i < offers.Length; i++)
        {
            products[i] = offers[i].Product;
            offers[i].LockInterface();
        }

        uxIapManager.Instance.RequestProductsData(products, (sender, args) =>
        {
            for (var i = 0; i < offers.Length; i++)
            {
                var succeeded = false;
                if (args.IsSucceeded)
                {
                    succeeded = offers[i].Product.State == uxIapProductState.Updated;
                }
                var offerArgs = new IapEventArgs(succeeded ? IapResultCodes.Ok : IapResultCodes.RequestFault, null);
                offerArgs.Products = new uxIapProduct[] { offers[i].Product };
                offers[i].OnProductsDataResponse(sender, offerArgs);
            }
        });
    }

    public void RequestProductsData()
    {
        if (IsAllForFree)
        {
            SetProductAsFree();
            return;
        }

        LockInterface();

        if (_additionalProduct != null)
        {
            uxIapManager.Instance.RequestProductsData(new uxIapProduct[] { _product, _additionalProduct }, OnProductsDataResponse);
        }
        else
        {
            uxIapManager.Instance.RequestProductsData(new uxIapProduct[] { _product }, OnProductsDataResponse);
        }
    }

    private void SetProductAsFree()
    {
        _hasProductInfo = true;
        // The free path fakes a successful response so subclasses update their views the same way
        // as after a store reply.
        _product.FormattedPrice = "Free";

        var args = new IapEventArgs(IapResultCodes.Ok, null);
        args.Products = new uxIapProduct[] { _product };

        OnProductsDataResponse(this, args);
    }

    protected virtual void OnProductsDataResponse(object sender, IapEventArgs args)
    {
        // On failure the price shows N/A and HasProductInfo is false; the view is unlocked in both
        // cases.
        if (!args.IsSucceeded)
        {
            _hasProductInfo = false;
            _product.FormattedPrice = "N/A";
        }
        else
        {
            _hasProductInfo = true;
        }

        UnlockInterface();
    }

    public void Purchase()
    {
        if (IsAllForFree)
        {
            // The free path skips OnBeforeAccepting, so nothing is locked and an Ok result is
            // reported at once.
            OnPurchaseResponse(this, new IapEventArgs(IapResultCodes.Ok, null));
            return;
        }

        _purchasingInProgress = true;
        OnBeforeAccepting();
        uxIapManager.Instance.PurchaseProduct(_product, OnPurchaseResponse);
    }

    protected virtual void OnPurchaseResponse(object sender, IapEventArgs args)
    {
        _purchasingInProgress = false;
        // Every code other than Ok is reported as Rejected; the purchase sound plays only after
        // the result has been handled.
        OnOfferResult(args.ResultCode == IapResultCodes.Ok ? GameOfferResultCode.Accepted : GameOfferResultCode.Rejected);

        if (args.ResultCode == IapResultCodes.Ok)
        {
            SoundManager.Instance.PlaySfx("Audio/SFX/ui_buy", false);
        }
    }
}
