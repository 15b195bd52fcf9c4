/*
 * Builds a purchasable token pack card. Create makes the GameObject, sets the quantity and bonus,
 * then calls Load, which adds the optional 'Save 50%' and 'Popular' corner marks before passing
 * the product to the base offer and laying everything out. The background, icon, texts and buy
 * button are created in Awake, and Load, UpdateView and the property setters all write to them. A
 * press on the button purchases once product info is present and otherwise requests product data.
 * The data response fills in the price and the crossed-out old price. An accepted purchase adds
 * the quantity to the player's star coins and plays an icon and coin-puff animation.
 */
using System;
using Alpha;
using UnityEngine;

public class InAppTokensOffer : InAppOffer
{
	// Public methods

	public static InAppTokensOffer Create(string keyName, string productId, uxLib.InAppPurchases.uxIapProductType ptype, string additionalProductId, Vector2 size, string iconName, int quantity, int bonus, Color backColor, InAppOfferFlags flags = InAppOfferFlags.Autoload)
	{
		// Create objects

		uxLib.InAppPurchases.uxIapProduct additionalProduct = null;

		// A null or empty id means no additional product is passed to Load.
		if(!string.IsNullOrEmpty(additionalProductId))
		{
			additionalProduct = new uxLib.InAppPurchases.uxIapProduct(additionalProductId, ptype);
		}

		// AddComponent runs Awake straight away, so the child sprites, texts and button already
		// exist when the setters below use them.
		InAppTokensOffer offer = new GameObject("TokensOffer").AddComponent<InAppTokensOffer>();

		offer.KeyName = keyName;
		offer.Quantity = quantity;
		offer.IncludedBonus = bonus;
		// Load has to come before BackColor. Load paints the background red, and the BackColor
		// assignment after it replaces that color.
		offer.Load(new uxLib.InAppPurchases.uxIapProduct(productId, ptype), additionalProduct, size, flags);
		offer.BackColor = backColor;
		// The icon sprite is loaded from the offer atlas here; UpdateView only positions it.
		offer.Icon.Load(OfferAtlas, iconName);

		return offer;
	}



	// Unity

	/// <summary>
	/// Initializes object
	/// </summary>
	protected override void Awake()
	{
		// The base setup runs first, and the children created below are attached to this
		// transform.
		base.Awake();

		// Back

		_back = new GameObject("Back").AddComponent<KSlicedSprite>();
		// The background sits at the card's origin and is sized to the whole card in Load.
		_back.transform.parent = transform;
		_back.transform.localPosition = Vector3.zero;

		// Icon

		_icon = new GameObject("Icon").AddComponent<KSprite>();
		_icon.transform.parent = transform;
	
		// Quantity text

		_quantityText = new GameObject("Quantity").AddComponent<KText>();
		_quantityText.FontPath = "Fonts/Rodchenko";
		_quantityText.FontSize = 56;
		_quantityText.Color = Color.white;
		_quantityText.Text = string.Empty;
		_quantityText.Load();
		_quantityText.transform.parent = transform;

		// Bonus

		_bonusText = new GameObject("Label").AddComponent<KText>();
		_bonusText.FontPath = "Fonts/Rodchenko";
		_bonusText.FontSize = 22;
		_bonusText.Color = Palette.Gold;
		_bonusText.Text = string.Empty;
		_bonusText.Load();
		_bonusText.transform.parent = transform;
		
		// Timer text

		_timerText = new GameObject("Timer").AddComponent<KText>();
		_timerText.FontPath = "Fonts/Rodchenko";
		_timerText.FontSize = 18;
		_timerText.Color = Color.white;
		_timerText.Text = string.Empty;
		_timerText.Load();
		_timerText.transform.parent = transform;

		// Create button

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
		// Until product info is present, a press only requests product data again and never starts
		// a purchase.
		_button.OnPressed += (object sender, EventArgs args) =>
		{
			if(HasProductInfo == true)
			{
				Purchase();
			}
			else
			{
				RequestProductsData();
			}
		};
	}

	/// <summary>
	/// The corner marks and the old price label are created only when their flags are set, which is
	/// why UpdateView and OnProductsDataResponse null-check them. The background and layout are set
	/// after base.Load.
	/// </summary>
	public override void Load(uxLib.InAppPurchases.uxIapProduct product, uxLib.InAppPurchases.uxIapProduct additionalProduct, Vector2 size, InAppOfferFlags flags)
	{
		// Leftmark
		
		if((flags & InAppOfferFlags.Save50) != 0)
		{
			_leftMark = new GameObject("leftMark").AddComponent<KSprite>();
			_leftMark.Load(OfferAtlas, "offerLeftMark");
			_leftMark.transform.parent = transform;
			
			KText leftText = new GameObject("Text").AddComponent<KText>();
			leftText.FontPath = "Fonts/Rodchenko";
			leftText.FontSize = 26;
			leftText.Color = Color.black;
			leftText.Text = LangLibrary.GetText("Market.Save50");
			leftText.Load();
			leftText.transform.parent = _leftMark.transform;
			// The text is rotated 45 degrees and offset so it runs along the diagonal of the
			// corner mark.
			leftText.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 45.0f);
			leftText.transform.localPosition = new Vector3(46.0f, -52.0f, -3.0f);

			// Old price label
			
			_oldPriceLabel = new GameObject("OldPrice").AddComponent<OldPriceLabel>();
			_oldPriceLabel.FontPath = "Fonts/Rodchenko";
			_oldPriceLabel.FontSize = 26;
			_oldPriceLabel.Color = Color.black;
			_oldPriceLabel.Text = string.Empty;
			_oldPriceLabel.Load();
			// The old price label is a child of the buy button, so its position in UpdateView is
			// relative to the button's size.
			_oldPriceLabel.transform.parent = _button.transform;
			_oldPriceLabel.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 10.0f);
		}

		// Rightmark
		
		if((flags & InAppOfferFlags.Popular) != 0)
		{
			_rightMark = new GameObject("rightMark").AddComponent<KSprite>();
			_rightMark.Load(OfferAtlas, "offerRightMark");
			_rightMark.transform.parent = transform;

			KText rightText = new GameObject("Text").AddComponent<KText>();
			rightText.FontPath = "Fonts/Rodchenko";
			rightText.FontSize = 24;
			rightText.Color = Color.black;
			rightText.Text = LangLibrary.GetText("Market.Popular");
			rightText.Load();
			rightText.transform.parent = _rightMark.transform;
			rightText.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, -45.0f);
			rightText.transform.localPosition = new Vector3(-47.0f, -57.0f, -4.0f);
		}

		// Base

		base.Load(product, additionalProduct, size, flags);

		// Rest

		_back.Color = Palette.Red;
		// The background is sized to _size only after base.Load has run.
		_back.Load("Atlases/Gameplay/Gameplay", "Rect");
		_back.Size = _size;
		UpdateView();
	}

	/// <summary>
	/// Lays elements out left to right from the card's left edge. Example with width 700: x starts
	/// at -350, the icon goes to -260 and the quantity to -110. x then becomes -10, so the button
	/// is 350 + 10 - 25 = 335 wide and is centered at 157.5, leaving its right edge 25 units inside
	/// the card.
	/// </summary>
	protected override void UpdateView()
	{
		// Common values

		float halfX = _size.x * 0.5f;
		float x = -halfX;
		float half = _size.y * 0.5f;

		// Left mark

		if(_leftMark != null)
		{
			// Each mark is anchored at a top corner: the left mark at the top-left and the right
			// mark at the top-right.
			_leftMark.transform.localPosition = new Vector3(x, half, -1.1f);
		}
		
		// Right mark

		if(_rightMark != null)
		{
			_rightMark.transform.localPosition = new Vector3(halfX, half, -0.3f);
		}

		// Icon

		x += 90.0f;
		_icon.transform.localPosition = new Vector3(x, 0.0f, -1.0f);

		// Quantity

		x += 150.0f;
		_quantityText.transform.localPosition = new Vector3(x, 8.0f, -4.0f);

		// Bonus

		if(_includedBonus > 0)
		{
			_bonusText.gameObject.SetActive(true);
			_bonusText.transform.localPosition = new Vector3(x, -26.0f, -4.0f);
		}
		else
		{
			_bonusText.gameObject.SetActive(false);
		}

		x += 100.0f;

		// While an offer timer runs, the button is 70 high and raised by 10 so the timer text fits
		// below it. Otherwise the button is 80 high and centered. In that case the timer text is
		// not repositioned; it is only translated 2.5 units back along its own z axis, and this
		// repeats on every UpdateView call.
		if(OfferTime > 0.0f)
		{
			_button.Size = new Vector2((_size.x * 0.5f) - x - 25.0f, 70.0f);
			_button.transform.localPosition = new Vector3(x + _button.Size.x * 0.5f, 10.0f, -0.1f);
			_timerText.transform.localPosition = new Vector3(x + _button.Size.x * 0.5f, -45.0f, -4.0f);
		}
		else
		{
			_button.Size = new Vector2((_size.x * 0.5f) - x - 25.0f, 80.0f);
			_button.transform.localPosition = new Vector3(x + _button.Size.x * 0.5f, 0.0f, -0.1f);
			_timerText.transform.Translate(0.0f, 0.0f, -2.5f);
		}

		// Old price label

		if(_oldPriceLabel != null)
		{
			// Places the label at the button's top edge, a quarter of the button width left of its
			// center.
			_oldPriceLabel.transform.localPosition = new Vector3(-_button.Size.x * 0.25f, _button.Size.y * 0.5f, -0.1f);
		}
	}



	// Properties

	public Color BackColor
	{
		get { return _back.Color; }
		// The incoming alpha is replaced with the alpha of the offer's own Color, so callers set
		// only the hue.
		set { _back.Color = Help.SetOpacity(value, Color.a); }
	}

	public Color ButtonColor
	{
		get { return _button.NormalColor; }
		set
		{
			_button.NormalColor = value;
			_button.DisabledColor = value;
			_button.State = _button.State;
		}
	}

	public int Quantity
	{
		get { return _quantity; }
		set
		{
			_quantity = value;
			_quantityText.Text = _quantity.ToString();
		}
	}

	public int IncludedBonus
	{
		get { return _includedBonus; }
		set
		{
			_includedBonus = value;
			// The localized 'Market.Free' text is used as a format string that receives the bonus
			// as its first argument.
			_bonusText.Text = string.Format(LangLibrary.GetText("Market.Free"), _includedBonus.ToString());
		}
	}

	public KSprite Icon
	{
		get { return _icon; }
	}

	/// <summary>
	/// Returns early if an indicator already exists, so repeated locks don't add a second one. The
	/// button is disabled, its price label is hidden, and a black waiting indicator takes its
	/// place. The base LockInterface is not called here.
	/// </summary>
	protected override void LockInterface()
	{
		if(_indicator != null)
		{
			return;
		}
		
		_button.State = KButton.States.Disabled;
		_button.Label.gameObject.SetActive(false);

		_indicator = new GameObject("Waiting").AddComponent<UIWaitingIndicator>();
		_indicator.LayerId = Layer;
		_indicator.transform.parent = _button.transform;
		_indicator.transform.localPosition = new Vector3(0.0f, -8.0f, -0.1f);
		_indicator.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		_indicator.Color = new Color(0.0f, 0.0f, 0.0f, 1.0f);
	}

	/// <summary>
	/// Only undoes a lock that actually happened, using the indicator's presence as the lock flag.
	/// It re-enables the button, destroys the indicator and shows the price label again.
	/// </summary>
	protected override void UnlockInterface()
	{
		if(_indicator == null)
		{
			return;
		}

		_button.State = KButton.States.Normal;

		Destroy(_indicator.gameObject);
		_indicator = null;
		
		_button.Label.gameObject.SetActive(true);
	}

	protected override void OnOfferTimer(float seconds)
	{
		// The seconds are truncated to whole seconds. Hours come from TotalHours, so durations
		// beyond a day keep counting up: 90000 seconds shows as 25 hours, 0 minutes and 0 seconds.
		TimeSpan ts = new System.TimeSpan(0, 0, (int)seconds);
		_timerText.Text = string.Format(GameOffer._timeLeftFormat, (int)ts.TotalHours, ts.Minutes, ts.Seconds);
		
		base.OnOfferTimer(seconds);
	}

	protected override void OnProductsDataResponse(object sender, uxLib.InAppPurchases.IapEventArgs args)
	{
		// The base handles the response first, before the button text is set from
		// _product.FormattedPrice.
		base.OnProductsDataResponse(sender, args);
		
		_button.Text = _product.FormattedPrice;
		
		if(_oldPriceLabel != null)
		{
			// Without an additional product, the crossed-out label is cleared instead of showing a
			// price.
			if(AdditionalProduct != null)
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
		if(result == GameOfferResultCode.Accepted)
		{
			// Update player coins

			Alpha.Player.RealPlayer.StarCoins += Quantity;

			// Little icon animation
			
			_icon.RunAction(new ActionSequence
			(
				new ActionEaseElasticOut(new ActionScaleTo(1.3f, 0.3f)),
				new ActionDelay(0.2f),
				new ActionEaseBounceOut(new ActionScaleTo(1.0f, 0.5f))
			));

			// Puff of money

			int puffMoney = Quantity / 20;

			if(puffMoney > 30)
			{
				puffMoney = 30;
			}

			// The coins fly from just in front of the icon to the gameplay coin counter's
			// position.
			MoneyPuff.Show(MoneyPuff.Types.Coins, puffMoney, Help.Translate(_icon.transform.position, 0.0f, 0.0f, -1.0f), Gameplay.Instance.CoinsPosition, 0.0f, null, 8);
		}

		// The base result handling runs after the reward and the animations.
		base.OnOfferResult(result);
	}

	

	// Private Variables

	private int _quantity;				// Tokens quantity
	/// <summary>
	/// A positive value makes UpdateView show the bonus line.
	/// </summary>
	private int _includedBonus;			// Included bonus

	// Called from Awake
	private KSlicedSprite _back;			// Background
	private KSlicedButton _button;		// Buy button
	private KSprite _icon;				// Icon
	/// <summary>
	/// Created only when the Popular flag is passed to Load; otherwise it stays null.
	/// </summary>
	private KSprite _rightMark;			// Any mark, if needed
	/// <summary>
	/// Created only when the Save50 flag is passed to Load; otherwise it stays null.
	/// </summary>
	private KSprite _leftMark;			// Any mark, if needed
	private OldPriceLabel _oldPriceLabel;	// Old price label for 'Save 50%' purchase
	private KText _quantityText;		// Quantity text
	private KText _bonusText;			// Bonus text
	private KText _timerText;			// Timer text
	/// <summary>
	/// Non-null exactly while the interface is locked.
	/// </summary>
	private UIWaitingIndicator _indicator;	// Activity indicator
}
