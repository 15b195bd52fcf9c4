/*
 * Builds and animates a popup that shows one card: its art, cost, attack and health at the current
 * level, ability texts, rank badge, and either the progress toward the next level or a max-level
 * label, plus an upgrade or OK button. Show creates the object and calls Load, which builds the
 * sprite tree and then lays it out from the measured content height. AddCardCopy and the upgrade
 * button both change the Level and Collected fields of _card and then call OnUpgrade. OnUpgrade
 * plays the rank-up animation, swaps the rank sprites and refreshes texts. OnDestroy stops the ray
 * rotation that AddCardCopy may have started.
 */
using Alpha;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Popup card dialog.
/// </summary>
public class UnitUpgradeDialog : CardFlippableDialog
{
    /// <summary>
    /// Font size shared by the cost, attack and health numbers.
    /// </summary>
    private const int PARAMS_TEXT = 45;
    /// <summary>
    /// Size of each of the three coloured boxes for cost, attack and health.
    /// </summary>
    private readonly Vector2 PARAMS_SIZE = new Vector2(91f, 55f);
    /// <summary>
    /// Horizontal distance from the dialog centre to the cost and attack boxes (left, negative) and
    /// the health box (right, positive).
    /// </summary>
    private const float PARAMS_OFFSET = 185f;

    /// <summary>
    /// Stars still needed to finish the current level: 100 for each copy still missing. With Level
    /// 3 and Collected 1 this gives 100*(3-1) = 200. Just after an upgrade Collected is 0, so the
    /// cost is 100*Level.
    /// </summary>
    private int CalculateCost
    {
        get { return 100*(_card.Level - _card.Collected); }
    }

    /// <summary>
    /// CardData is a value type (it is used as CardData?), so this field holds the dialog's own
    /// copy. Level and Collected are changed on this field, and the card view is updated by hand at
    /// the end of OnUpgrade.
    /// </summary>
    private CardData _card;


    private KSlicedSprite _back;
    /// <summary>
    /// Parent of the eight ray sprites, which AddCardCopy spins as a group.
    /// </summary>
    private GameObject _raysRoot;
    /// <summary>
    /// Set only when a locked card is unlocked; OnDestroy uses it to stop the endless rotation.
    /// </summary>
    private ActionTransformTarget _raysTarget;

    /// <summary>
    /// Particle object spawned by the unlock animation. OnDestroy moves it instead of destroying
    /// it.
    /// </summary>
    private GameObject _confetti;
    private KSprite[] _rays;
    private KSprite _art;
    private KSlicedSprite _costBack;
    private KText _cost;
    private KSlicedSprite _atkBack;
    private KSprite _atkIcon;
    private KText _atk;
    private KSlicedSprite _hpBack;
    private KSprite _hpIcon;
    private KText _hp;
    private KSprite _rankBack;
    private KSprite _rank;
    private KSlicedSprite _contentBack;
    /// <summary>
    /// Vertical layout of header, abilities, progress or max-level label, and button. Its measured
    /// height sets the height of the whole dialog.
    /// </summary>
    private StackPanel _content;
    private KText _header;
    /// <summary>
    /// One text per card ability, in the same order as _card.Abilities, so OnUpgrade can rewrite
    /// summon texts by index.
    /// </summary>
    private KText[] _abilities;
    private KText _maxLevel;
    private KProgressBar _progress;
    private KSprite _nextRank;
    /// <summary>
    /// Copy icons drawn to the left of the progress bar, one per collected copy. OnUpgrade fades
    /// them out and removes them.
    /// </summary>
    private List<KSprite> _tokens;
    private KSpriteButton _buyAllButton;
    /// <summary>
    /// Holds either the upgrade button or the OK button, so the layout and flip code treats both
    /// the same way.
    /// </summary>
    private DialogButton _upgradeButton;
    private KSpriteButton _closeButton;

    /// <summary>
    /// Creates the dialog on a new GameObject named after the card type, sets the fly-in and
    /// fly-out sounds, then builds everything through Load. viewMode shows an OK button instead of
    /// the upgrade button.
    /// </summary>
    public static UnitUpgradeDialog Show(CardView card, CarrouselMenu list = null, bool viewMode = false)
    {
        var dialog = new GameObject(card.Card.Data.Type.ToString()).AddComponent<UnitUpgradeDialog>();
        dialog.OpenSfx = Resources.Load<AudioClip>("Audio/SFX/card_upgrade_flyin");
        dialog._closeSfx = Resources.Load<AudioClip>("Audio/SFX/card_upgrade_flyout");
        dialog.Load(card, list, viewMode);
        return dialog;
    }

    /// <summary>
    /// Builds the whole dialog in two passes. First it creates every element and fills the stack
    /// panel. Then, once _content.Size is known, it sizes and positions the background, art, stat
    /// boxes, rays and close button from that height.
    /// </summary>
    private void Load(CardView cardView, CarrouselMenu list, bool viewMode)
    {
        // The base class Load runs first; _cardView, used at the end of OnUpgrade, is read from
        // there.
        Load(cardView, list);

        _card = cardView.Card.Data;
        // The level comes from the view, not from _card. The stat arrays are read at level - 1, so
        // level 1 reads element 0 and level must be at least 1.
        var level = cardView.Level;
        _back = new GameObject("Back").AddComponent<KSlicedSprite>();
        _back.gameObject.layer = Dialog.LAYER;
        _back.transform.parent = transform;
        _back.Load("Atlases/Gameplay/Gameplay", "DialogBack");
        _back.SetBorder(0.5f, 0.5f, 0.5f, 0.5f);

        _art = new GameObject("Art").AddComponent<KSprite>();
        _art.gameObject.layer = Dialog.LAYER;
        _art.transform.parent = _back.transform;
        _art.Load("Atlases/CardsBig/CardsBig", _card.Type.ToString());

        _costBack = new GameObject("Cost").AddComponent<KSlicedSprite>();
        _costBack.gameObject.layer = Dialog.LAYER;
        _costBack.transform.parent = _back.transform;
        _costBack.Color = Palette.MoneyGreen;
        _costBack.Load("Atlases/Cards/Cards", "Rect");
        _costBack.Size = PARAMS_SIZE;
        _cost = new GameObject("Text").AddComponent<KText>();
        _cost.gameObject.layer = Dialog.LAYER;
        _cost.transform.parent = _costBack.transform;
        // The number sits 3 units below the box centre and 4 units in front of it.
        _cost.transform.localPosition = new Vector3(0, -3, -4);
        _cost.FontPath = "Fonts/Rodchenko";
        _cost.FontSize = PARAMS_TEXT;
        _cost.Color = Palette.AlmostBlack;
        _cost.Text = _card.Cost + "X";
        _cost.Load();

        _contentBack = new GameObject("ContentBack").AddComponent<KSlicedSprite>();
        _contentBack.gameObject.layer = Dialog.LAYER;
        _contentBack.transform.parent = _back.transform;
        _contentBack.Load("Atlases/Gameplay/Gameplay", "DialogHint");
        _contentBack.SetBorder(0.5f, 0.5f, 0.5f, 0.5f);

        _content = new GameObject("Content").AddComponent<StackPanel>();
        _content.gameObject.layer = Dialog.LAYER;
        _content.transform.parent = _contentBack.transform;
        // The panel starts half a button height down. The background sizing further on adds a
        // button height below the content.
        _content.transform.localPosition = new Vector3(0f, DialogButton.SIZE.y * -0.5f, -2);
        _content.Offset = 35;
        _content.Load();


        _header = new GameObject("Title").AddComponent<KText>();
        _header.FontPath = "Fonts/Rodchenko";
        _header.FontSize = 36;
        _header.Color = Palette.AlmostBlack;
        _header.Text = LangLibrary.GetText("Card." + _card.Type);
        _header.Load();

        // Header first, then abilities, then progress or max label, then the button, in the order
        // they are added.
        _content.AddChild(_header, -1);

        // Cards with a null or empty ability list get no ability lines.
        if (_card.Abilities != null && _card.Abilities.Length > 0)
        {
            _abilities = new KText[_card.Abilities.Length];
            for (int i = 0; i < _card.Abilities.Length; i++)
            {
                Ability ability = _card.Abilities[i];
                _abilities[i] = new GameObject(i.ToString()).AddComponent<KText>();
                _abilities[i].FontPath = "Fonts/MyriadPro";
                _abilities[i].FontSize = 26;
                _abilities[i].Color = Palette.AlmostBlack;
                // Ability texts wrap at 65% of the screen width.
                _abilities[i].MaxWidth = Help.ScreenSize.x*0.65f;

                // Only the four summon abilities map to a fixed entry of CardsLibrary.Cards. Those
                // texts are format strings filled with the summoned card's health and attack at
                // this card's level.
                CardData? summon = null;

                switch (ability)
                {
                    case Ability.BombSummon:
                        summon = CardsLibrary.Cards[25];
                        break;
                    case Ability.SoldierSummon:
                        summon = CardsLibrary.Cards[26];
                        break;
                    case Ability.ReleaseBikers:
                        summon = CardsLibrary.Cards[53];
                        break;
                    case Ability.ReleaseLikes:
                        summon = CardsLibrary.Cards[36];
                        break;
                }
                // Non-summon abilities use the localized text as is. OnUpgrade never rewrites
                // them.
                if (!summon.HasValue)
                {
                    _abilities[i].Text = LangLibrary.GetText("Ability." + ability);
                }
                else
                {
                    // Placeholder {0} receives the summoned card's health and {1} its attack, both
                    // at index level - 1 of the summoned card's arrays.
                    _abilities[i].Text = string.Format(LangLibrary.GetText("Ability." + ability), summon.Value.HP[level - 1], summon.Value.ATK[level - 1]);
                }
                _abilities[i].Load();

                _content.AddChild(_abilities[i], -1);
                // Only these six abilities get a big icon. The icon is a child of the text, placed
                // near the left screen edge, 72 units in from -ScreenCenter.x.
                if (ability == Ability.General || ability == Ability.DoubleTurn || 
                    ability == Ability.Shot || ability == Ability.Haste ||
                    ability == Ability.Stealth || ability == Ability.Shield)
                {
                    KSprite icon = new GameObject(ability.ToString()).AddComponent<KSprite>();
                    icon.transform.parent = _abilities[i].transform;
                    icon.transform.localPosition = new Vector3(-Help.ScreenCenter.x+72, 0f, 1);
                    icon.Layer = Dialog.LAYER;
                    icon.Load("Atlases/Cards/Cards", ability + "Big");
                }
            }
        }

        _atkBack = new GameObject("ATK").AddComponent<KSlicedSprite>();
        _atkBack.gameObject.layer = Dialog.LAYER;
        _atkBack.transform.parent = _back.transform;
        _atkBack.Color = Palette.PlagueGreen;
        _atkBack.Load("Atlases/Cards/Cards", "Rect");
        _atkBack.Size = PARAMS_SIZE;
        _atk = new GameObject("Text").AddComponent<KText>();
        _atk.gameObject.layer = Dialog.LAYER;
        _atk.transform.parent = _atkBack.transform;
        _atk.transform.localPosition = new Vector3(0, -3, -4);
        _atk.FontPath = "Fonts/Rodchenko";
        _atk.FontSize = PARAMS_TEXT;
        _atk.Color = Color.white;
        // The attack value for the level being shown; OnUpgrade later replaces it during the flip.
        _atk.Text = _card.ATK[level - 1].ToString();
        _atk.Load();
        _atkIcon = new GameObject("Icon").AddComponent<KSprite>();
        _atkIcon.gameObject.layer = Dialog.LAYER;
        _atkIcon.transform.parent = _atkBack.transform;
        _atkIcon.transform.localPosition = new Vector3(0, 0, -0.1f);
        _atkIcon.Load("Atlases/Cards/Cards", "CardBigATK");
        // The text and icon are pushed apart by half of each other's width plus 2, so they sit
        // side by side around the box centre. With an icon 40 wide and text 30 wide, the text ends
        // at x = +22 and the icon at x = -17.
        _atk.transform.Translate(_atkIcon.Size.x*0.5f + 2, 0, 0);
        _atkIcon.transform.Translate(_atk.Size.x*-0.5f - 2, 0, 0);

        _hpBack = new GameObject("HP").AddComponent<KSlicedSprite>();
        _hpBack.gameObject.layer = Dialog.LAYER;
        _hpBack.transform.parent = _back.transform;
        _hpBack.Color = Palette.Red;
        _hpBack.Load("Atlases/Cards/Cards", "Rect");
        _hpBack.Size = PARAMS_SIZE;
        _hp = new GameObject("Text").AddComponent<KText>();
        _hp.gameObject.layer = Dialog.LAYER;
        _hp.transform.parent = _hpBack.transform;
        _hp.transform.localPosition = new Vector3(0, -3, -4);
        _hp.FontPath = "Fonts/Rodchenko";
        _hp.FontSize = PARAMS_TEXT;
        _hp.Color = Color.white;
        _hp.Text = _card.HP[level - 1].ToString();
        _hp.Load();
        _hpIcon = new GameObject("Icon").AddComponent<KSprite>();
        _hpIcon.gameObject.layer = Dialog.LAYER;
        _hpIcon.transform.parent = _hpBack.transform;
        _hpIcon.transform.localPosition = new Vector3(0, 0, -0.1f);
        _hpIcon.Load("Atlases/Cards/Cards", "CardBigHP");
        _hp.transform.Translate(_hpIcon.Size.x * 0.5f + 2, 0, 0);
        _hpIcon.transform.Translate(_hp.Size.x * -0.5f - 2, 0, 0);

        _rankBack = new GameObject("Rank").AddComponent<KSprite>();
        _rankBack.gameObject.layer = Dialog.LAYER;
        _rankBack.transform.parent = _back.transform;
        _rankBack.Load("Atlases/Cards/Cards", "RankBack");
        _rank = new GameObject("Rank").AddComponent<KSprite>();
        _rank.gameObject.layer = Dialog.LAYER;
        _rank.transform.parent = _rankBack.transform;
        // Rank badge sprite named after the level, for example BigLevel2 for level 2.
        _rank.Load("Atlases/Cards/Cards", "BigLevel" + level);
        _rank.transform.localPosition = new Vector3(0, 0, -0.1f);

        // The HP array length is the max level. Below it the dialog shows progress toward the next
        // level; at it, the max-level label.
        if (level < _card.HP.Length)
        {
            _progress = new GameObject("Fill").AddComponent<KProgressBar>();
            // Ranks below 4 use green and higher ranks blue. The fill is the same colour with red
            // and green lowered by 0.2 (blue too for the blue bar), so it reads darker than the
            // frame.
            _progress.Color = level < 4 ? Palette.RankGreen : Palette.RankBlue;
            _progress.Load("Atlases/Cards/Cards", "CardProgress");
            _progress.BarColor = level < 4 ? new Color(Palette.RankGreen.r - 0.2f, Palette.RankGreen.g - 0.2f, Palette.RankGreen.b)
                                           : new Color(Palette.RankBlue.r - 0.2f, Palette.RankBlue.g - 0.2f, Palette.RankBlue.b - 0.2f);
            // Fraction of copies gathered for this level: 2 copies at level 3 gives 2/3 ≈ 0.67.
            _progress.Value = 1f * _card.Collected/level;
            _content.AddChild(_progress, -1);
            _content.AddChild(_progress, -1);
            _nextRank = new GameObject("NextRank").AddComponent<KSprite>();
            _nextRank.gameObject.layer = Dialog.LAYER;
            _nextRank.transform.parent = _progress.transform;
            _nextRank.Load("Atlases/Cards/Cards", "BigLevel" + (level + 1));
            // Places the next-rank badge at the right end of the bar. Its centre is half the bar
            // plus half the badge width from the bar centre, pulled back 18 so the two overlap.
            _nextRank.transform.localPosition = new Vector3((_progress.Size.x + _nextRank.Size.x) * 0.5f - 18f, 0, -0.15f);

            // In view mode the card cannot be upgraded from this dialog, so only an OK button is
            // shown.
            if (!viewMode)
            {
                LoadUpgradeButton();
            }
            else
            {
                LoadOkButton();
            }
            // The button must exist before Sort, so that the panel height, and with it the dialog
            // height, includes it.
            _content.AddChild(_upgradeButton, -1);
            _content.Sort();
            // After sorting, the bar is pushed back in depth so the tokens and the next-rank
            // badge, which have negative z, draw in front of it.
            _progress.transform.Translate(0f, 0f, 1f);

            // One token per copy already collected, 15 units apart going left from the bar's left
            // edge. With a bar 300 wide, token 0 is at x = -160 and token 1 at -175. Each token is
            // a little further forward in z so later ones overlap earlier ones.
            _tokens = new List<KSprite>();
            for (int i = 0; i < _card.Collected; i++)
            {
                KSprite token = new GameObject("icon" + i).AddComponent<KSprite>();
                token.transform.parent = _progress.transform;
                token.transform.localPosition = new Vector3(-_progress.Size.x * 0.5f - 10 - 15 * i, 0, -0.1f * (i + 2));
                token.Layer = Dialog.LAYER;
                token.Load("Atlases/Gameplay/Gameplay", "CardIcon");
                _tokens.Add(token);
            }
        }
        else
        {
            // At max level there is no progress bar, tokens or next-rank badge, only the label and
            // an OK button. AddCardCopy returns early for such cards, so those fields stay unused.
            LoadMaxLvlLabel();
            _content.AddChild(_maxLevel, -1);
            _content.AddChild(_maxLevel, -1);
            LoadOkButton();
            _content.AddChild(_upgradeButton, -1);
            _content.Sort();
        }

        // Pulls the header forward and pushes the button back after Sort has placed them.
        _header.transform.Translate(0f, 0f, -2f);
        _upgradeButton.transform.Translate(0f, 0f, 1.9f);
        // The content background is 78% of the screen wide and exactly as tall as the stacked
        // content.
        _contentBack.Size = new Vector2(Help.ScreenSize.x * 0.78f, _content.Size.y);

        _raysRoot = new GameObject("Rays");
        _raysRoot.transform.parent = _back.transform;
        // Eight rays turned 45 degrees apart cover the full 360 degrees.
        _rays = new KSprite[8];
        for (int i = 0; i < 8; i++)
        {
            _rays[i] = new GameObject(i + "").AddComponent<KSprite>();
            _rays[i].gameObject.layer = Dialog.LAYER;
            _rays[i].transform.parent = _raysRoot.transform;
            _rays[i].transform.Rotate(0, 0, 45*i);
            // Ray tint depends on the faction index 0 to 5; any other value leaves the sprite's
            // default colour.
            switch (_card.Faction)
            {
                case 0:
                    _rays[i].Color = new Color(0.753f, 0.808f, 0.992f);
                    break;
                case 1:
                    _rays[i].Color = new Color(0.553f, 0.859f, 0.431f);
                    break;
                case 2:
                    _rays[i].Color = new Color(0.745f, 0.906f, 0.396f);
                    break;
                case 3:
                    _rays[i].Color = new Color(0.835f, 0.718f, 0.878f);
                    break;
                case 4:
                    _rays[i].Color = new Color(0.737f, 0.91f, 0.886f);
                    break;
                case 5:
                    _rays[i].Color = new Color(0.988f, 0.957f, 0.867f);
                    break;
            }
            _rays[i].Load("Atlases/Cards/Cards", "Ray");
            _rays[i].transform.localPosition = new Vector3(0, 0, 0);
        }
        // Lifts the ray group by half a ray's height so the rays turn around a point above the art
        // anchor.
        _raysRoot.transform.localPosition = new Vector3( 0, _rays[0].Size.y*0.5f, -0.1f);

        // The dialog is 90% of the screen wide and 463 units taller than the content, which leaves
        // room for the art and header area above it.
        _back.Size = new Vector2(Help.ScreenSize.x * 0.9f, _contentBack.Size.y + 463);
        // Puts the content so its bottom edge sits one button height above the dialog's bottom
        // edge. Its centre is at (content - back) / 2 + button height, so its bottom is at -back/2
        // + button height.
        _contentBack.transform.localPosition = new Vector3(0, (_contentBack.Size.y -_back.Size.y) * 0.5f + DialogButton.SIZE.y, -0.5f);

        // The content's top edge in the dialog's local space. The card art is centred on it, so
        // the art straddles the border between the header area and the content.
        var artY = _contentBack.Size.y + _back.Size.y * -0.5f  + DialogButton.SIZE.y;
        _art.transform.localPosition = new Vector3(0, artY, -0.2f);
        if (_costBack != null)
        {
            // Top-left corner: 90 units below the top edge and PARAMS_OFFSET left of centre.
            _costBack.transform.localPosition = new Vector3(-PARAMS_OFFSET, _back.Size.y * 0.5f - 90, -0.3f);
        }
        // Attack (left) and health (right) boxes sit just above the art anchor, their bottom edges
        // on the content's top edge.
        _atkBack.transform.localPosition = new Vector3(-PARAMS_OFFSET, artY + PARAMS_SIZE.y * 0.5f, -0.3f);
        _hpBack.transform.localPosition = new Vector3(PARAMS_OFFSET, artY + PARAMS_SIZE.y * 0.5f, -0.3f);
        // The rank badge goes 60 units below the cost box, so it follows wherever the cost box is
        // placed.
        _rankBack.transform.localPosition = _costBack.transform.localPosition + new Vector3(0, -60f, 0);


        _closeButton = new GameObject("CloseButton").AddComponent<KSpriteButton>();
        _closeButton.transform.parent = _back.transform;
        _closeButton.gameObject.layer = Dialog.LAYER;
        _closeButton.CollectionPath = "Atlases/Gameplay/Gameplay";
        _closeButton.NormalSpritePath = "CloseButton";
        _closeButton.NormalColor = Palette.Gray;
        _closeButton.Load();
        // Top-right corner, 25 units in from the right and top edges, offset by the button's own
        // size.
        _closeButton.transform.localPosition = new Vector3(_back.Size.x*0.5f - 25 - _closeButton.Size.x, _back.Size.y*0.5f - 25 - _closeButton.Size.y,-0.1f);
        _closeButton.OnPressed += (sender, args) =>
                                      {
                                          OnCloseHandler(DefaultCloseAnswer);
                                      };
    }

    /// <summary>
    /// Builds only the label. Callers set its layer and parent, either through AddChild or by hand
    /// as OnUpgrade does.
    /// </summary>
    private void LoadMaxLvlLabel()
    {
        _maxLevel = new GameObject("MaxLevel").AddComponent<KText>();
        _maxLevel.FontPath = "Fonts/Rodchenko";
        _maxLevel.FontSize = 30;
        _maxLevel.Color = Palette.MoneyGreen;
        _maxLevel.Text = LangLibrary.GetText("Card.MaxLvl");
        _maxLevel.Load();
    }

    /// <summary>
    /// The label depends on whether the card is locked, and the price comes from CalculateCost at
    /// the time of the call.
    /// </summary>
    private void LoadUpgradeButton()
    {
        _upgradeButton = new GameObject("Upgrade").AddComponent<DialogButton>();
        _upgradeButton.Load(_card.Locked ? LangLibrary.GetText("Unit.Unlock") : LangLibrary.GetText("Unit.Upgrade"), DialogButton.Resource.Stars, CalculateCost);
        _upgradeButton.Size = new Vector2(380, _upgradeButton.Size.y);
        _upgradeButton.DisabledColor = Palette.ButtonsBlue;
        _upgradeButton.ClickSfx = SoundManager.Instance.GetClip("Audio/SFX/unit_upgrade");
        // The button is disabled at once so it cannot be pressed again during the animation. It
        // goes back to Normal only in OnUpgrade's non-max branch, after the new cost is set. Level
        // is raised and Collected cleared before OnUpgrade, which reads the new level.
        _upgradeButton.OnPressed += (sender, args) =>
                                        {
                                            _upgradeButton.State = KButton.States.Disabled;
                                            _card.Level += 1;
                                            _card.Collected = 0;
                                            OnUpgrade();
                                        };
    }

    /// <summary>
    /// An OK button with no price (resource None, cost -1) that closes the dialog through OnOk. Its
    /// disabled colour matches its normal colour.
    /// </summary>
    private void LoadOkButton()
    {
        _upgradeButton = new GameObject("Ok").AddComponent<DialogButton>();
        _upgradeButton.Load(LangLibrary.GetText("ok"), DialogButton.Resource.None, -1, Palette.MoneyGreen);
        _upgradeButton.DisabledColor = Palette.MoneyGreen;
        _upgradeButton.OnPressed += OnOk;
    }

    /// <summary>
    /// Adds one copy of the card and animates it. A card at max level is ignored. A level-0 card is
    /// unlocked with a banner, spinning rays and confetti. Otherwise a token flies onto the bar,
    /// Collected rises, and reaching Level copies raises the level and starts OnUpgrade.
    /// </summary>
    public void AddCardCopy()
    {
        if (_card.Level >= _card.HP.Length) { return; }
        // Level 0 is the locked state. This branch never touches _progress or _tokens.
        if (_card.Level == 0)
        {
            _card.Unlock();
            
            KSlicedSprite back = new GameObject("NewCard").AddComponent<KSlicedSprite>();
            back.Layer = Dialog.LAYER;
            back.transform.parent = transform;
            // The banner sits 20 units above the dialog's top edge and in front of it.
            back.transform.localPosition = new Vector3(0f, _back.Size.y*0.5f + 20, -2f);
            back.Color = Palette.Red;
            back.Load("Atlases/Gameplay/Gameplay", "Rect");
            back.SetBorder(0.5f,0.5f,0.5f,0.5f);


            KText text = new GameObject("Text").AddComponent<KText>();
            text.Layer = Dialog.LAYER;
            text.transform.parent = back.transform;
            text.transform.localPosition = new Vector3(0, -3, -0.1f);
            text.FontPath = "Fonts/Rodchenko";
            text.FontSize = 46;
            text.Color = Color.white;
            text.Text = LangLibrary.GetText("Cards.NewCard");
            text.Load();

            // The banner is at least 350 wide and grows with the text, with 60 units of horizontal
            // and 50 of vertical padding.
            back.Size = new Vector2(Mathf.Max(text.Size.x+60, 350), text.Size.y+50);

            // Height scale 0 hides the banner so the scale action can unfold it vertically.
            back.transform.localScale = new Vector3(1f, 0, 1);

            // The rays turn -90 degrees every 1.5 seconds without end. Only OnDestroy stops the
            // action.
            _raysTarget = new ActionTransformTarget(_raysRoot.transform, true);
            _raysTarget.RunAction(new ActionRepeatForever(new ActionRotateBy(new Vector3(0f, 0f, -90f), 1.5f)));
            
            
            // The banner unfolds over 0.7 s. Confetti is then spawned 100 units below it on layer
            // 8 and, after 0.5 s, moved 25 units forward. OnDestroy uses the z position to tell
            // whether that step ran.
            back.RunAction(new ActionSequence(new ActionEaseExponentialOut(new ActionScaleTo(1f, 0.7f)),
                new ActionCallFunc((fu) =>
                                        {
                                            _confetti = (GameObject) GameObject.Instantiate(Resources.Load("Particles/Confetti"));
                                            _confetti.transform.position = back.transform.position + new Vector3(0, -100, 3);
                                            RuntimeTools.SetLayer(_confetti, 8);
                                        }),
                new ActionDelay(0.5f),
                new ActionCallFunc((fu) =>
                                       {
                                           _confetti.transform.Translate(0f,0f, -25f);
                                       })));
        }
        else
        {
            // The new token takes the next free slot to the right of the existing ones, at index
            // Collected. It starts 1.3 times larger, transparent, and further forward than the
            // tokens built in Load.
            KSprite token = new GameObject("icon" + _card.Collected).AddComponent<KSprite>();
            token.transform.parent = _progress.transform;
            token.transform.localPosition = new Vector3(-_progress.Size.x*0.5f - 10 - 15*_card.Collected, 0, -0.3f - 0.1f*_card.Collected);
            token.transform.localScale=new Vector3(1.3f, 1.3f, 1.3f);
            token.Layer = Dialog.LAYER;
            token.Color = Palette.WhiteTransparent;
            token.Load("Atlases/Gameplay/Gameplay", "CardIcon");
            _tokens.Add(token);
            // Counting the copy and levelling up happen at once, while the visuals lag behind.
            // With Level 2 and Collected 1, Collected becomes 2, which reaches Level, so Level
            // becomes 3 and Collected resets to 0.
            _card.Collected++;
            if (_card.Collected >= _card.Level)
            {
                _card.Level++;
                _card.Collected = 0;
            }

            SoundManager.Instance.PlaySfx("Audio/SFX/card_upgrade_fist_splash", false);
            // A charge effect plays on the token. When its auto-destroy fires, a release effect is
            // spawned at the same spot.
            var charge = (GameObject)GameObject.Instantiate(Resources.Load("Particles/Charge"));
            charge.transform.parent = token.transform;
            charge.transform.localPosition = new Vector3(0f, 0f, -0.1f);
            charge.AddComponent<ParticleAutodestroy>().OnDestroy += () =>
                                        {
                                            var releaseEffect = (GameObject) GameObject.Instantiate(Resources.Load("Particles/Release"));
                                            releaseEffect.transform.parent = token.transform;
                                            releaseEffect.transform.localPosition = new Vector3(0f, 0f, -0.1f);
                                            releaseEffect.AddComponent<ParticleAutodestroy>();
                                        };

            // After 2 s the token settles to opaque white at normal scale over 0.5 s. The bar is
            // then boosted by 1/Level, using Level as it stands when the callback runs. Collected
            // is 0 only if the level went up in this call, and only then does the rank-up run.
            token.RunAction(new ActionSequence(new ActionDelay(2f),
                                        new ActionEaseExponentialOut(new ActionUnion(new ActionColorTo(Color.white, 0.5f), new ActionScaleTo(1f, 0.5f))),
                                        new ActionCallFunc((fu) =>
                                                               {
                                                                   _progress.Boost(1f/_card.Level);
                                                                   if (_card.Collected == 0)
                                                                   {
                                                                       OnUpgrade();
                                                                   }
                                                               })));
        }
    }

    /// <summary>
    /// Plays the rank-up once Level has already been raised by the caller. It fills the bar, flies
    /// the next-rank badge onto the current rank, swaps the two sprites, then refreshes texts and
    /// stats. At the new max level it swaps the bar for the max label and the upgrade button for
    /// OK. Otherwise it resets the bar for the next level.
    /// </summary>
    private void OnUpgrade()
    {
        SoundManager.Instance.PlaySfx("Audio/SFX/card_upgrade_bar_fill_max",false);

        // Inside the callback passed to Boost, the next-rank badge grows to 1.2 over 0.3 s and
        // moves onto the current badge, slightly forward. The old badge then fades out, the new
        // one bounces back to scale 1, and the final step swaps the two and updates the dialog.
        _progress.Boost(1f, () =>
                            {
                                //Grow and churl effect
                                _nextRank.RunAction(new ActionSequence(new ActionEaseExponentialIn(new ActionScaleTo(1.2f, 0.3f)),
                                                                        new ActionEaseExponentialOut(new ActionPositionTo(_rank.transform.position + new Vector3(0, 0, -0.5f), 0.7f)),
                                                                        new ActionCallFunc((fu)=>
                                                                                               {
                                                                                                   _rank.RunAction(new ActionColorTo(Palette.WhiteTransparent, 0.3f));
                                                                                               }),
                                                                        new ActionEaseBounceOut(new ActionScaleTo(1f, 0.4f)),
                                                                        new ActionCallFunc((fu) =>
                                                                                               {
                                                                                                   // The level has already been raised, so summon
                                                                                                   // ability texts are refilled with the summoned
                                                                                                   // card's stats at the new level.
                                                                                                   int level = _card.Level;
                                                                                                   if (_card.Abilities != null)
                                                                                                   {
                                                                                                       for (int i = 0; i < _card.Abilities.Length; i++)
                                                                                                       {
                                                                                                           Ability ability = _card.Abilities[i];
                                                                                                           CardData? summon = null;

                                                                                                           switch (ability)
                                                                                                           {
                                                                                                               case Ability.BombSummon:
                                                                                                                   summon = CardsLibrary.Cards[25];
                                                                                                                   break;
                                                                                                               case Ability.SoldierSummon:
                                                                                                                   summon = CardsLibrary.Cards[26];
                                                                                                                   break;
                                                                                                               case Ability.ReleaseBikers:
                                                                                                                   summon = CardsLibrary.Cards[53];
                                                                                                                   break;
                                                                                                               case Ability.ReleaseLikes:
                                                                                                                   summon = CardsLibrary.Cards[36];
                                                                                                                   break;
                                                                                                           }
                                                                                                           if (summon.HasValue)
                                                                                                           {
                                                                                                               _abilities[i].Text = string.Format(LangLibrary.GetText("Ability." + ability), summon.Value.HP[level - 1], summon.Value.ATK[level - 1]);
                                                                                                           }
                                                                                                       }
                                                                                                   }
                                                                                                   // From level 4 on, the bar switches to the blue
                                                                                                   // scheme used in Load.
                                                                                                   if (level >= 4)
                                                                                                   {
                                                                                                       _progress.BarColor = new Color(Palette.RankBlue.r - 0.2f, Palette.RankBlue.g - 0.2f, Palette.RankBlue.b - 0.2f);
                                                                                                       _progress.RunAction(new ActionColorTo(Palette.RankBlue, 0.4f));
                                                                                                   }
                                                                                                   // Accumulated start time for the flip animations, so
                                                                                                   // the button, attack and health flips start 0.2 s
                                                                                                   // apart.
                                                                                                   float delay = 0f;
                                                                                                   // The badge that just flew in becomes the current
                                                                                                   // rank under the rank background. The old rank
                                                                                                   // sprite is kept for reuse or left faded.
                                                                                                   _nextRank.transform.parent = _rank.transform.parent;
                                                                                                   KSprite toDestroy = _rank;
                                                                                                   _rank = _nextRank;
                                                                                                   _rank.transform.Translate(0f, 0f, 0.5f);
                                                                                                   // Reaching the HP array length means max level. The
                                                                                                   // bar flips out and a max-level label takes its
                                                                                                   // local position inside the content, then the
                                                                                                   // upgrade button is swapped for OK.
                                                                                                   if (level >= _card.HP.Length)
                                                                                                   {
                                                                                                       Animations.HorizontalFlipOut(_progress, delay, () =>
                                                                                                                                                          {
                                                                                                                                                              LoadMaxLvlLabel();
                                                                                                                                                              _maxLevel.gameObject.layer = Dialog.LAYER;
                                                                                                                                                              _maxLevel.transform.parent = _content.transform;
                                                                                                                                                              _maxLevel.transform.localPosition = _progress.transform.localPosition;
                                                                                                                                                              Destroy(_progress.gameObject);
                                                                                                                                                              Animations.HorizontalFlipIn(_maxLevel, 0f, null, 1f);
                                                                                                                                                          });
                                                                                                       RemoveUpgradeButton(delay += 0.2f);
                                                                                                   }
                                                                                                   else
                                                                                                   {
                                                                                                       // Empties the bar for the next level. The faded old
                                                                                                       // rank sprite is reused as the next-rank badge with
                                                                                                       // the sprite for Level + 1, then faded back in.
                                                                                                       _progress.Value = 0f;
                                                                                                       _nextRank = toDestroy;
                                                                                                       _nextRank.transform.parent = _progress.transform;
                                                                                                       // For example, after rising to level 3 the badge
                                                                                                       // shows BigLevel4.
                                                                                                       _nextRank.SpriteName = "BigLevel" + (_card.Level + 1);
                                                                                                       _nextRank.transform.localPosition = new Vector3((_progress.Size.x + _nextRank.Size.x) * 0.5f - 18f, 0, -0.15f);
                                                                                                       _nextRank.RunAction(new ActionColorTo(Color.white, 0.4f));

                                                                                                       // Each token fades out 0.2 s after the previous one
                                                                                                       // and removes itself from the list when done. The
                                                                                                       // loop only schedules the removals, so the list is
                                                                                                       // not changed while it is being walked.
                                                                                                       for( int i = 0; i < _tokens.Count; i++)
                                                                                                       {
                                                                                                           KSprite token = _tokens[i];
                                                                                                           token.RunAction(
                                                                                                               new ActionSequence(new ActionDelay(0.2f*i),
                                                                                                                                   new ActionColorTo(Palette.WhiteTransparent, 0.5f),
                                                                                                                                   new ActionCallFunc((f) =>
                                                                                                                                                          {
                                                                                                                                                              _tokens.Remove(token);
                                                                                                                                                              Destroy(token);
                                                                                                                                                          })));
                                                                                                       }
                                                                                                       // The button flips and, halfway through, gets the
                                                                                                       // cost for the new level (100*Level, since Collected
                                                                                                       // is 0) and is enabled again.
                                                                                                       Animations.HorizontalFlip(_upgradeButton, delay += 0.2f, () =>
                                                                                                                                                                    {
                                                                                                                                                                        _upgradeButton.UpdateCost(CalculateCost);
                                                                                                                                                                        _upgradeButton.State = KButton.States.Normal;
                                                                                                                                                                    });
                                                                                                   }
                                                                                                   
                                                                                                   // The stat boxes flip one after the other, with the
                                                                                                   // new values written in the flip callbacks. In both
                                                                                                   // branches the flips start at delays of 0.4 and 0.6
                                                                                                   // s.
                                                                                                   Animations.HorizontalFlip(_atkBack, delay += 0.2f, () => _atk.Text = _card.ATK[_card.Level - 1].ToString());
                                                                                                   Animations.HorizontalFlip(_hpBack, delay += 0.2f, () => _hp.Text = _card.HP[_card.Level - 1].ToString());
                                                                         
                                                                                                   // Pushes the new stats and level to the card view,
                                                                                                   // when one exists, since _card is this dialog's own
                                                                                                   // copy.
                                                                                                   if (_cardView != null)
                                                                                                   {
                                                                                                       _cardView.HP = _card.HP[_card.Level - 1];
                                                                                                       _cardView.ATK = _card.ATK[_card.Level - 1];
                                                                                                       _cardView.Level = _card.Level;
                                                                                                   }
                                                                                               })));
                            });
        //Achievements
        if (_card.Level==2)
        {
            // Runs right away, not after the animation. Callers raise Level before calling
            // OnUpgrade, so this counts the first rise from level 1 to 2.
            Player.RealPlayer.Achievements.FindAchievement("Researcher").IncreaseBy(1);
        }
    }

    /// <summary>
    /// Handler of the OK button; closes with the default answer, the same as the close button.
    /// </summary>
    private void OnOk(object sender, System.EventArgs e)
    {
        OnCloseHandler(DefaultCloseAnswer);
    }

    /// <summary>
    /// Flips the upgrade button out and, at the end of that flip, replaces it with an OK button.
    /// The new button gets the old button's local position in the content and the dialog layer,
    /// then flips in.
    /// </summary>
    private void RemoveUpgradeButton(float delay)
    {
        Animations.HorizontalFlipOut(_upgradeButton, delay, () =>
                                                            {
                                                                Vector3 position = _upgradeButton.transform.localPosition;
                                                                Destroy(_upgradeButton.gameObject);
                                                                LoadOkButton();
                                                                _upgradeButton.Layer = Dialog.LAYER;
                                                                _upgradeButton.transform.parent = _content.transform;
                                                                _upgradeButton.transform.localPosition = position;
                                                                Animations.HorizontalFlipIn(_upgradeButton, 0f, null, 1f);
                                                            });
    }


    /// <summary>
    /// Stops the endless ray rotation and hands the confetti over instead of destroying it. It is
    /// moved to layer 0 and, if the delayed 25-unit move has not run yet (z still above -10),
    /// pushed forward now. Base cleanup runs last.
    /// </summary>
    protected override void OnDestroy()
    {
        if (_raysTarget != null)
        {
            _raysTarget.StopAllActions();
        }
        if (_confetti != null)
        {
            RuntimeTools.SetLayer(_confetti, 0);
            if (_confetti.transform.position.z > -10)
            {
                _confetti.transform.Translate(0, 0, -25);
            }
        }
        base.OnDestroy();
    }
}
