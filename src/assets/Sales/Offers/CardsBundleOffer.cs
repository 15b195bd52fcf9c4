/*
 * Builds a shop offer that sells a bundle of card packs for stars. Create adds the component to a
 * new GameObject, sets its size and runs the private Load, which lays out a background, a bundle
 * icon, a count label, a caption and a buy button. Pressing the button adds the bundle's packs to
 * the player and reports the offer as accepted; if the player lacks stars, the black market dialog
 * switches to its goods page.
 */
using System;
using Alpha;
using static Alpha.Player;
using UnityEngine;
using Object = UnityEngine.Object;

public class CardsBundleOffer : GameOffer
{
  private KSlicedSprite _back;
  private KSprite _icon;
  private KText _counter;
  private KText _txt;
  private DialogButton _button;

  public static CardsBundleOffer Create( Vector2 size, int number, Color backColor )
  {
    CardsBundleOffer offer = new GameObject( "CardsBundle" ).AddComponent<CardsBundleOffer>();
    offer.name = "Cards Bundle";
    offer.Size = size;
    offer.Load( number, backColor );
    return offer;
  }

  #region Overrides of GameOffer

  public override int Layer
  {
    get { return gameObject.layer; }
    set { gameObject.SetLayer( value, true ); }
  }

  /// <summary>
  /// The offer needs a bundle number and a colour, so it can only be built through Create.
  /// </summary>
  public override void Load()
  {
    throw new NotSupportedException( "BlackMarketDialog: Loading without parameters is not supported!" );
  }

  private void Load( int number, Color backColor )
  {
    _back = new GameObject( "Back" ).AddComponent<KSlicedSprite>();
    _back.transform.parent = transform;
    _back.transform.localPosition = Vector3.zero;
    _back.Load( "Atlases/Dialogs/Dialogs", "Rect" );
    _back.Size = Size;
    _back.Color = backColor;

    _icon = new GameObject( "Icon" ).AddComponent<KSprite>();
    _icon.transform.parent = _back.transform;
    _icon.Load( "Atlases/Dialogs/Dialogs", "cardsBundle" + number );
    _icon.transform.localPosition = new Vector3( -160, Size.y * -0.5f + 0.5f, -0.1f );

    _counter = new GameObject( "Counter" ).AddComponent<KText>();
    _counter.FontPath = "Fonts/Rodchenko";
    _counter.FontSize = 60;
    _counter.Color = Color.white;
    // Shows ten times the number of packs in the bundle; a bundle of 3 packs reads 30.
    _counter.Text = ( GameConst.GetCardsPacksInBundle( number ) * 10 ).ToString();
    _counter.Load();
    _counter.transform.parent = _back.transform;

    _txt = new GameObject( "Text" ).AddComponent<KText>();
    _txt.FontPath = "Fonts/Rodchenko";
    _txt.FontSize = 36;
    _txt.Color = Color.white;
    _txt.Text = string.Format( LangLibrary.GetText( "UnlockCardDialog.CardsMany" ), string.Empty ).TrimStart();
    // Both labels are loaded before either is positioned because each is placed from the other's
    // measured Size: the counter from the caption's width and the caption from the counter's
    // width.
    _txt.Load();
    _txt.transform.parent = _back.transform;
    // at 110 - next symbol
    _counter.transform.localPosition = new Vector3( _txt.Size.x * -0.5f + 110, 41, -4 );
    // at 130 - margin
    _txt.transform.localPosition = new Vector3( _counter.Size.x * 0.5f + 130, 35, -4 );

    _button = new GameObject( "Button" ).AddComponent<DialogButton>();
    _button.Load( string.Empty, DialogButton.Resource.Stars, GameConst.GetCardsBundleCost( number ), null );
    _button.transform.parent = _back.transform;
    _button.transform.localPosition = new Vector3( 120, -30, -1 );
    _button.Size = new Vector2( 260, 76 );
    _button.NotEnoughStartsAction = () =>
    {
      BlackMarketDialog.Instance.SwitchTo( BlackMarketPages.Goods, null );
    };

    _button.OnPressed += ( sender, args ) =>
    {
      BuyCards( number );
    };

    if ( _size == Vector2.zero )
      _size = GameOffer.OfferDefaultSize;

    _isLoaded = true;
  }

  /// <summary>
  /// The button is disabled before the base lock runs, and UnlockInterface restores it the same way
  /// before the base unlock.
  /// </summary>
  protected override void LockInterface()
  {
    _button.State = KButton.States.Disabled;
    base.LockInterface();
  }

  protected override void UnlockInterface()
  {
    _button.State = KButton.States.Normal;
    base.UnlockInterface();
  }

  #endregion

  #region Buy

  /// <summary>
  /// OnBeforeAccepting runs before the packs are added, and the Accepted result is reported only
  /// after the player's pack count has changed.
  /// </summary>
  private void BuyCards( int number )
  {
    OnBeforeAccepting();
    RealPlayer.CardPacks += GameConst.GetCardsPacksInBundle( number );
    OnOfferResult( GameOfferResultCode.Accepted );
  }

  #endregion
}
