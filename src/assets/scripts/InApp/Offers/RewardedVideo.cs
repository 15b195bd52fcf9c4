/*
 * Shows a card that plays a rewarded video ad when pressed. When the ad reports success, 100000 is
 * added to the current session's money. Create sets the size before Load, which falls back to the
 * default offer size when the size is zero, sizes the button and lays out the text between two
 * icons. ShowAd calls OnBeforeAccepting and maps the ad callback's boolean to Accepted or
 * Declined.
 */
using System;
using UnityEngine;
using Alpha;

public class RewardedVideoOffer : GameOffer
{
	// Public methods

	public static RewardedVideoOffer Create(Vector2 size)
	{
		// Create offer

		RewardedVideoOffer offer = new GameObject("RewardedVideoOffer").AddComponent<RewardedVideoOffer>();

		offer.name = "Rewarded Video";
		offer.Size = size;
		offer.Load();

		return offer;
	}

	public override int Layer
	{
		get { return gameObject.layer; }
		set { RuntimeTools.SetLayer(gameObject, value, true); }
	}



	// Unity override

	protected override void Awake()
	{
		base.Awake();
		
		// Create icon

		_icon1 = new GameObject("Icon").AddComponent<KSprite>();
		_icon1.transform.parent = transform;
		_icon1.Load("Atlases/Gameplay/Gameplay", "AdIconBig");
		_icon1.Color = Palette.VungleGreen;

		_icon2 = new GameObject("Icon").AddComponent<KSprite>();
		_icon2.transform.parent = transform;
		_icon2.Load("Atlases/Gameplay/Gameplay", "MoneyToBuy");

		// Create text

		_txt = new GameObject("Text").AddComponent<KText>();
		_txt.FontPath = "Fonts/Rodchenko";
		_txt.FontSize = 42;
		_txt.Color = Color.black;
		_txt.Load();
		_txt.transform.parent = transform;

		// Create button

		_button = new GameObject("Back").AddComponent<KSimpleButton>();
		_button.NormalColor = Palette.MoneyGreen;
		_button.Load();
		_button.transform.parent = transform;
		_button.transform.localPosition = Vector3.zero;
		_button.OnPressed += (object sender, EventArgs args) =>
		{
			ShowAd();
		};
	}

	public override void Load()
	{
		// A zero size, as when Create is given Vector2.zero, falls back to the default offer size.
		if(_size == Vector2.zero)
		{
			_size = OfferDefaultSize;
		}
		
		_button.Size = _size;
		
		_isLoaded = true;
		
		UpdateView();
	}

	protected override void UpdateView()
	{
		// Text

		_txt.Text = "+" + Help.FormatMoney(100000);

		// Icons

		float half = _txt.Size.x * 0.5f + 80.0f;

		_txt.transform.localPosition = new Vector3(-10.0f, 0.0f, -0.1f);
		_icon1.transform.localPosition = new Vector3(-half, 0.0f, -0.1f);
		_icon2.transform.localPosition = new Vector3(half, 0.0f, -0.1f);
	}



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

	private void ShowAd()
	{
		OnBeforeAccepting();

		AdHelper.ShowVideoAds((bool result) =>
		{
			// A true callback result counts as Accepted and a false one as Declined; both go
			// through OnOfferResult.
			OnOfferResult(result ? GameOfferResultCode.Accepted : GameOfferResultCode.Declined);
		});
	}

	protected override void OnOfferResult(GameOfferResultCode result)
	{
		if(result == GameOfferResultCode.Accepted)
		{
			// The granted amount matches the 100000 shown in the text.
			GameSession.Current.Money += 100000;
		}
		
		base.OnOfferResult(result);
	}



	// Variables

	private KSimpleButton _button;
	private KSprite _icon1;
	private KSprite _icon2;
	private KText _txt;
}
