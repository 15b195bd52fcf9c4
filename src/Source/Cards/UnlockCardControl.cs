/*
 * Builds the first page of the card-unlock dialog. It lays out a background holding a close
 * button, spinning rays, the faction's card, a caption and a star-priced unlock button, and a red
 * strip below showing a fan of card backs that offers more cards. All input goes out through the
 * single ClosePressed callback. The close and back buttons send Cancel, the unlock button sends
 * Positive and the strip sends Negative, which UnlockCardDialog maps to closing or switching
 * pages. Load(Faction) must run before Show, because Show animates the card backs that
 * CreateMoreCardsButton creates.
 */
using System;
using Alpha;
using uxLib.InAppPurchases;
using UnityEngine;

public class UnlockCardControl : DialogPage
{
    KSprite _back;
    KSpriteButton _close;

    RadialRaysMesh _rays;
    CardView _card;
    DialogButton _button;

    KSlicedButtonEx _moreCards;
    KSprite _mark;

    /// <summary>
    /// Card backs in the fan; stays null if CreateMoreCardsButton returns early, and Show checks
    /// for that.
    /// </summary>
    KSprite[] _cards;

    /// <summary>
    /// Single outlet for the page's choices; every sender checks it for null, so the page works
    /// without a listener.
    /// </summary>
    public Action<DialogResult> ClosePressed;

    public UnlockCardControl() {}

    /// <summary>
    /// Only the faction overload is supported, since the page needs a faction to build its card.
    /// </summary>
    public override void Load()
    {
        throw new Exception("This MonoBehaviour does not support calling Load method without parameters");
    }

    public void Load(Faction faction)
    {
        base.Load();

        _back = new GameObject("Background").AddComponent<KSprite>();
        _back.Layer = Dialog.LAYER;
        _back.Load("Atlases/PromotionDialogs/PromotionDialogs", "back");
        // Every element built in Load is a child of the background, so raising it in
        // CreateMoreCardsButton moves them all together.
        _back.transform.parent = transform;
        _back.transform.localPosition = Vector3.zero;
        // The background's size becomes the page size used for the close button, the ray length
        // and the strip width.
        _size = _back.Size;

        _close = new GameObject("CloseButton").AddComponent<KSpriteButton>();
        _close.transform.parent = _back.transform;
        _close.Layer = Dialog.LAYER;
        _close.NormalColor = Color.black;
        _close.PressedColor = Color.white;
        _close.CollectionPath = "Atlases/Gameplay/Gameplay";
        _close.NormalSpritePath = "CloseButton";
        _close.Load();
        // Top-right corner: half the width minus the button width, and half the height minus a
        // 5-unit margin and the button height.
        _close.transform.localPosition = new Vector3(_size.x * 0.5f - _close.Size.x, _size.y * 0.5f - 5f - _close.Size.y, -0.2f);
        _close.OnPressed += (object sender, EventArgs e) =>
        {
            if (ClosePressed != null) ClosePressed(DialogResult.Cancel);            
        };

        _rays = RadialRaysMesh.Create();
        _rays.gameObject.layer = Dialog.LAYER;
        _rays.transform.parent = _back.transform;
        _rays.transform.localPosition = new Vector3(0, 90, -0.1f);
        _rays.RayLenght = _size.x * 0.5f;
        _rays.GradientShift = 0.35f;
        _rays.Color = Color.yellow;
        _rays.Load();        
        // Turns the rays by -90 degrees around z every 2.5 s, repeated with no end.
        _rays.RunAction(new ActionRepeatForever(new ActionRotateBy(new Vector3(0f, 0f, -90f), 2.5f)));
        
        _card = new GameObject("card").AddComponent<CardView>();
        _card.Layer = Dialog.LAYER;
        _card.Load(faction, true);
        _card.transform.parent = _back.transform;
        _card.transform.localPosition = Help.Translate(_rays.transform.localPosition, 0f, 0f, -0.1f);

        KText text = new GameObject("captionText").AddComponent<KText>();
        text.gameObject.layer = Dialog.LAYER;
        text.transform.parent = _back.transform;
        text.transform.localPosition = new Vector3(0f, -122f, -0.2f);
        text.FontPath = "Fonts/Rodchenko";
        text.FontSize = 30;
        text.Color = Color.white;
        text.Text = LangLibrary.GetText("UnlockCardDialog.Text");

        _button = new GameObject("Stars").AddComponent<DialogButton>();
        _button.Layer = Dialog.LAYER;
        _button.transform.parent = _back.transform;
        _button.transform.localPosition = new Vector3(0f, -255f, -0.2f);        
        _button.Load(LangLibrary.GetText("UnlockCardDialog.Unlock"), DialogButton.Resource.Stars, 100);
        _button.OnPressed += (object sender, EventArgs e) =>
        {
            if (ClosePressed != null)
                ClosePressed(DialogResult.Positive);

            SoundManager.Instance.PlaySfx("Audio/SFX/one_card_jingle");
        };

        // Built last because it moves the finished background.
        CreateMoreCardsButton();
    }

    void CreateMoreCardsButton()
    {
        int count = 10;
        // Keeps count - 1, the divisor of the angle step below, at least 1.
        if (count < 2) return;

         // Raises the background and its children by 100 to leave room for the strip.
         _back.transform.localPosition = new Vector3(0, 100);

        _moreCards = new GameObject("moreCards").AddComponent<KSlicedButtonEx>();
        _moreCards.Layer = Dialog.LAYER;
        _moreCards.transform.parent = transform;
        // Parented to the page rather than the background, so the raise does not move it; its
        // center sits at minus half the background height.
        _moreCards.transform.localPosition = new Vector3(0f, -_back.Size.y * 0.5f, -0.05f);
        _moreCards.CollectionPath = "Atlases/Dialogs/Dialogs";
        _moreCards.NormalSpritePath = "RedBack";
        _moreCards.Load();
        _moreCards.BorderTop = 0;
        _moreCards.BorderBottom = 0;
        _moreCards.Size = new Vector2(_size.x, 150f);
        _moreCards.OnPressed += (object sender, EventArgs e) =>
        {
            if (ClosePressed != null)
                ClosePressed(DialogResult.Negative);
        };

        KText text = new GameObject("text").AddComponent<KText>();
        text.gameObject.layer = Dialog.LAYER;
        text.transform.parent = _moreCards.transform;
        text.transform.localPosition = new Vector3(140f, 22f, -0.2f);
        text.FontPath = "Fonts/Rodchenko";
        text.FontSize = 40;
        text.Color = new Color32(130, 1, 31, 255);
        text.Text = LangLibrary.GetText("UnlockCardDialog.Unlock").ToUpper();

        text = new GameObject("text").AddComponent<KText>();
        text.gameObject.layer = Dialog.LAYER;
        text.transform.parent = _moreCards.transform;
        text.transform.localPosition = new Vector3(140f, -15f, -0.2f);
        text.FontPath = "Fonts/Rodchenko";
        text.FontSize = 40;
        text.Color = Palette.LightGold;
        text.Text = string.Format(LangLibrary.GetNumeral(count, "UnlockCardDialog.Cards").ToUpper(), count);

        _cards = new KSprite[count];

        const float r = 300f;
        
        // Center of the fan's circle in strip space; with r = 300 it sits at y = -280, so the top
        // of the arc reaches 20 above the strip's center.
        Vector3 shift = new Vector3(-130, -r + 20, -0.2f);

        float from = Mathf.PI / 180f * 110f;
        float to = Mathf.PI / 180f * 70f;
        // Angles run from 110 down to 70 degrees; with 10 cards the step is -40/9, about -4.44
        // degrees.
        float dt = (to - from) / (count - 1);

        for (int n = 0; n < count; n++)
        {
            float a = from + dt * n;

            _cards[n] = new GameObject("card").AddComponent<KSprite>();
            _cards[n].Load("Atlases/Cards/Cards", "Back");
            _cards[n].Layer = Dialog.LAYER;
            _cards[n].transform.parent = _moreCards.transform;
            // X scale starts at zero, so each back has no width until Show's flip-in; 0.6 is the
            // scale also passed there.
            _cards[n].transform.localScale = new Vector3(0f, 0.6f, 0.6f);
            // Card 0 (110 degrees): x = -130 + 300·cos 110° ≈ -232.6, y = -280 + 300·sin 110° ≈
            // 1.9; card 9 (70 degrees) lands at x ≈ -27.4 with the same y. Each later card is 0.01
            // nearer in z.
            _cards[n].transform.localPosition = shift + new Vector3(Mathf.Cos(a) * r, Mathf.Sin(a) * r, -0.01f * n);
            // Tilts each card along the arc: card 0 gets 110 - 92 = 18 degrees, card 9 gets 70 -
            // 92 = -22.
            _cards[n].transform.localRotation = Quaternion.Euler(0f, 0f, a * Mathf.Rad2Deg - 92f);
        }

        // No current session counts as no sale, so no mark is added.
        float saleTime = GameSession.Current != null ? GameSession.Current.GetUnlockMoreCardsSaleTime() : 0;
        if (saleTime > 0f) CreateMark();
    }

    void CreateMark()
    {
        _mark = new GameObject("mark").AddComponent<KSprite>();
        _mark.Load("Atlases/PromotionDialogs/PromotionDialogs", "line");
        _mark.Layer = Dialog.LAYER;
        _mark.transform.parent = _moreCards.transform;
        _mark.transform.localPosition = new Vector3(4f, -85f, -1f);

        KText text = new GameObject("text").AddComponent<KText>();
        text.gameObject.layer = Dialog.LAYER;
        text.transform.parent = _mark.transform;
        text.transform.localPosition = new Vector3(0f, -3f, -0.1f);
        text.transform.localRotation = Quaternion.Euler(0f, 0f, 5f);
        text.FontPath = "Fonts/Rodchenko";
        text.FontSize = 40;
        text.Color = Color.black;
        text.Text = LangLibrary.GetText("Market.Save50").ToUpper();
    }

    /// <summary>
    /// UnlockCardDialog calls this once its slide-in animation ends.
    /// </summary>
    protected internal override void Show(bool animate = true)
    {
        if (_cards == null) return;

        this.RunAction(new ActionSequence(new ActionDelay(0.5f), new ActionCallFunc((arg) => SoundManager.Instance.PlaySfx("Audio/SFX/cards_unfold"))));
        for (int n = 0; n < _cards.Length; n++)
        {
            // Clears any running flip so a repeated Show restarts the cards instead of stacking
            // actions.
            _cards[n].StopAllActions();
            // The second argument grows 0.05 per card, from 0.5 for the first to 0.95 for the
            // tenth, staggering the cards; the sound's 0.5 s delay above matches the first.
            Animations.VerticalFlipIn(_cards[n], 0.5f + 0.05f * n, null, 0.6f);
        }
    }

    /// <summary>
    /// UnlockCardDialog reads this on Positive to cache the shown card.
    /// </summary>
    public CardView CardView { get { return _card; } }

    protected internal override void OnBackButtonPressed()
    {
        if (ClosePressed != null)
            ClosePressed(DialogResult.Cancel);
    }
}

public class KSlicedButtonEx: KSlicedButton
{
    public override States State {
        get { return base.State; }
        set {
            base.State = value;
            // Reads the base field after the base setter has run, and sets a uniform scale either
            // way, so pressing shows at 95% and any other scale is replaced.
            if (_state == States.Pressed)
            {
                transform.localScale = new Vector3(0.95f, 0.95f, 0.95f);
            }
            else
            {
                transform.localScale = new Vector3(1, 1, 1);
            }
        }
    }
}
