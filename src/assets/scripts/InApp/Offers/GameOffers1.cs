/*
 * Shows a 'remove ads' card whose whole face is a single button. Create loads the product with no
 * additional product, and Awake builds the icon and three fixed text lines. A press calls Purchase
 * directly. An accepted result turns off free-version ads before the base handles the result.
 * Locking and unlocking switch the button between disabled and normal before deferring to the
 * base.
 */
using System;
using Alpha;
using UnityEngine;
using uxLib.InAppPurchases;

public class NoAdsOffer : InAppOffer
{
	// Variables

	private KSimpleButton _button;	// Back button
	private KSprite _icon;			// Icon
	private KText _txt1;			// Text upper
	private KText _txt2;			// Text middle
	private KText _txt3;			// Money


	// Public methods
	
	public static NoAdsOffer Create(string productId, uxIapProductType ptype, Vector2 size, InAppOfferFlags flags = InAppOfferFlags.None)
	{
		// Create offer

		NoAdsOffer offer = new GameObject("NoAdsOffer").AddComponent<NoAdsOffer>();

		offer.KeyName = "No Ads";
		offer.Load(new uxIapProduct(productId, ptype), null, size, flags);
		// This sets the button's normal color. The setter replaces the alpha with the offer's
		// Color alpha.
		offer.BackColor = new Color32(188, 59, 255, 255);

		return offer;
	}

	// Unity

	protected override void Awake()
	{
		base.Awake();

		// Create icon

		_icon = new GameObject("Icon").AddComponent<KSprite>();
		_icon.transform.parent = transform;
		_icon.Load(OfferAtlas, "noAdsCard");

		// Create texts

		_txt1 = new GameObject("Text").AddComponent<KText>();
		_txt1.HorizontalAlignment = TextLabel.HorizontalAlignment.Left;
		_txt1.FontPath = "Fonts/Rodchenko";
		_txt1.FontSize = 36;
		_txt1.Color = Color.black;
		_txt1.Text = LangLibrary.GetText("Offer.RemoveAds").ToUpper();
		_txt1.Load();
		_txt1.transform.parent = transform;

		_txt2 = new GameObject("Text").AddComponent<KText>();
		_txt2.HorizontalAlignment = TextLabel.HorizontalAlignment.Left;
		_txt2.FontPath = "Fonts/Rodchenko";
		_txt2.FontSize = 26;
		_txt2.Color = Color.white;
		_txt2.Text = LangLibrary.GetText("Offer.RemoveAdsBonus");
		_txt2.Load();
		_txt2.transform.parent = transform;

		_txt3 = new GameObject("Text").AddComponent<KText>();
		_txt3.HorizontalAlignment = TextLabel.HorizontalAlignment.Left;
		_txt3.FontPath = "Fonts/Rodchenko";
		_txt3.FontSize = 26;
		_txt3.Color = Color.yellow;
		// The amount shown is a fixed literal formatted by Help.FormatMoney; it is not read from
		// the product.
		_txt3.Text = "+" + Help.FormatMoney(500000);
		_txt3.Load();
		_txt3.transform.parent = transform;

		// Create button

		_button = new GameObject("Back").AddComponent<KSimpleButton>();
		_button.Load();
		_button.transform.parent = transform;
		// The button sits at the card's origin and acts as the card's background.
		_button.transform.localPosition = Vector3.zero;
		_button.OnPressed += (object sender, EventArgs args) =>
		{
			Purchase();
		};
	}

	public override void Load(uxIapProduct product, uxIapProduct additionalProduct, Vector2 size, InAppOfferFlags flags)
	{
		base.Load(product, additionalProduct, size, flags);
		
		// The button is sized to the full card after base.Load, so the whole card is clickable.
		_button.Size = _size;
		UpdateView();
	}

	protected override void UpdateView()
	{
		float halfX = _size.x * 0.5f;
		float half = _size.y * 0.5f;

		// Icon

		float x = -halfX;
		// The icon is anchored at the card's top-left corner.
		_icon.transform.localPosition = new Vector3(x, half, -0.1f);

		// Texts
		
		x = -65.0f;
		_txt1.transform.localPosition = new Vector3(x, 25.0f, -0.1f);
		_txt2.transform.localPosition = new Vector3(x, -10.0f, -0.1f);
		_txt3.transform.localPosition = new Vector3(x, -40.0f, -0.1f);
	}



	// Properties

	public Color BackColor
	{
		get { return _button.NormalColor; }
		set
		{
			_button.NormalColor = Help.SetOpacity(value, Color.a);
			_button.State = _button.State;
		}
	}



	protected override void LockInterface()
	{
		_button.State = KButton.States.Disabled;
		// The button is disabled before the base lock logic runs; unlocking mirrors this order.
		base.LockInterface();
	}

	protected override void UnlockInterface()
	{
		_button.State = KButton.States.Normal;
		base.UnlockInterface();
	}

	protected override void OnOfferResult(GameOfferResultCode result)
	{
		if(result == GameOfferResultCode.Accepted)
		{
			AdHelper.DisableFreeVersionAds(true);
		}
		
		base.OnOfferResult(result);
	}
}
