/*
 * Builds each in-app product lazily on first access and caches it in a static field, so later
 * reads return the same instance. Each product id is the app's bundle id plus a fixed suffix, so
 * AppProfile.Instance must be usable by the first read. Star coin packs and card unlocks are
 * consumable; no-ads and the scenario are non-consumable.
 */
using Hive;
using Hive.InAppPurchases;
using UnityEngine;

public static class InAppProducts
{
  /// <summary>
  /// For bundle id X this gives the product id X.iap.starcoins1.
  /// </summary>
  public static InAppProduct StarCoins1
  {
    get { return _starCoins1 ?? ( _starCoins1 = new InAppProduct( AppProfile.Instance.BundleId + ".iap.starcoins1", InAppProductType.Consumable ) ); }
  }
  /// <summary>
  /// Explicit null has the same effect as the default the other backing fields get.
  /// </summary>
  private static InAppProduct _starCoins1 = null;

  public static InAppProduct StarCoins2
  {
    get { return _starCoins2 ?? ( _starCoins2 = new InAppProduct( AppProfile.Instance.BundleId + ".iap.starcoins2", InAppProductType.Consumable ) ); }
  }
  private static InAppProduct _starCoins2;

  public static InAppProduct StarCoins3
  {
    get { return _starCoins3 ?? ( _starCoins3 = new InAppProduct( AppProfile.Instance.BundleId + ".iap.starcoins3", InAppProductType.Consumable ) ); }
  }
  private static InAppProduct _starCoins3;
  /// <summary>
  /// The sale variant has its own id with a ".sale" suffix, so it is a separate product.
  /// </summary>
  public static InAppProduct StarCoins3Sale
  {
    get { return _starCoins3Sale ?? ( _starCoins3Sale = new InAppProduct( AppProfile.Instance.BundleId + ".iap.starcoins3.sale", InAppProductType.Consumable ) ); }
  }
  private static InAppProduct _starCoins3Sale;

  public static InAppProduct StarCoins4
  {
    get { return _starCoins4 ?? ( _starCoins4 = new InAppProduct( AppProfile.Instance.BundleId + ".iap.starcoins4", InAppProductType.Consumable ) ); }
  }
  private static InAppProduct _starCoins4;

  /// <summary>
  /// The product id for this property ends in ".iap.starcoins6".
  /// </summary>
  public static InAppProduct StarCoins5
  {
    get { return _starCoins5 ?? ( _starCoins5 = new InAppProduct( AppProfile.Instance.BundleId + ".iap.starcoins6", InAppProductType.Consumable ) ); }
  }
  private static InAppProduct _starCoins5;

  public static InAppProduct UnlockMoreCards
  {
    get { return _unlockMoreCards ?? ( _unlockMoreCards = new InAppProduct( AppProfile.Instance.BundleId + ".iap.unlockcards", InAppProductType.Consumable ) ); }
  }
  private static InAppProduct _unlockMoreCards;

  public static InAppProduct UnlockMoreCardsSale
  {
    get { return _unlockMoreCardsSale ?? ( _unlockMoreCardsSale = new InAppProduct( AppProfile.Instance.BundleId + ".iap.unlockcards.sale", InAppProductType.Consumable ) ); }
  }
  private static InAppProduct _unlockMoreCardsSale;

  /// <summary>
  /// Non-consumable, so a purchase is meant to be owned once rather than used up.
  /// </summary>
  public static InAppProduct NoAds
  {
    get { return _noAds ?? ( _noAds = new InAppProduct( AppProfile.Instance.BundleId + ".iap.noads", InAppProductType.NonConsumable ) ); }
  }
  private static InAppProduct _noAds;

  public static InAppProduct Scenario1
  {
    get { return _scenario1 ?? ( _scenario1 = new InAppProduct( AppProfile.Instance.BundleId + ".iap.scenario1", InAppProductType.NonConsumable ) ); }
  }
  private static InAppProduct _scenario1;
}
