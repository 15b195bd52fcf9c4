/*
 * Shows one or more randomly drawn, face-down cards over the scene and lets the player reveal
 * them, then records the result on each card's data: unlocking it, counting a copy, or raising its
 * level. The normal order is Create, one of the Load overloads (or LoadState), then Show, and
 * finally Close, which invokes the caller's callback once and destroys the object. A card is
 * revealed either by a tap, which opens the upgrade dialog, or by the "open all" button, which
 * flips every closed card. _cards and _isOpened are parallel lists indexed together, so a card and
 * its status always share an index. SaveState and LoadState persist these two lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alpha;
using SmartLocalization;
using TouchScript.Gestures;
using UnityEngine;

public class CardsSplashController : MonoBehaviour, IGameState
{
    /// <summary>
    /// Full-screen background, created only when more than one card is shown; the button is
    /// parented to it.
    /// </summary>
    private KSlicedSprite _back;
    /// <summary>
    /// Card views in display order; an entry is replaced by a new opened view when its card is
    /// revealed.
    /// </summary>
    private List<CardView> _cards;

    /// <summary>
    /// Per-faction pools of drawable cards, filled on first use and shrunk by each draw, so one
    /// controller never deals the same card twice for a faction.
    /// </summary>
    private readonly Dictionary<int, List<CardData>> _cardsDataCache = new Dictionary<int, List<CardData>>();
    /// <summary>
    /// Reveal status of each card, at the same index as in _cards.
    /// </summary>
    private List<CardStatus> _isOpened;

    /// <summary>
    /// Caller's callback, invoked at most once by Close and then cleared.
    /// </summary>
    private DialogHandler _beforeClose;
    /// <summary>
    /// Whether the quest button was visible when Show ran, so Close restores it only in that case.
    /// </summary>
    private bool _questControlVisible;
    private KSlicedButton _button;

    /// <summary>
    /// True when no card is still Closed; for an empty list it is true as well.
    /// </summary>
    private bool AllOpened
    {
        get
        {
            for (int i = 0; i < _isOpened.Count; i++)
                if (_isOpened[i] == CardStatus.Closed)
                    return false;

            return true;
        }
    }

    private enum CardStatus
    {
        Closed,
        Opened,
        NewCard,
        LevelUp
    }

    #region Создание и загрузка состояния
    /// <summary>
    /// Builds a new object with this controller attached; Load and Show must still be called on it.
    /// </summary>
    public static CardsSplashController Create()
    {
        var go = new GameObject("CardsSplashController");
        var controller = go.AddComponent<CardsSplashController>();

        return controller;
    }

    /// <summary>
    /// Получение случайной карты для указанной фракции.
    /// </summary>
    private bool GetRandomCardData(int factionId, out CardData data)
    {
        List<CardData> cards;

        // The first draw for a faction filters the library once, leaving out token and promo
        // cards, and caches the resulting list.
        if (!_cardsDataCache.TryGetValue(factionId, out cards))
        {
            cards =
                CardsLibrary.Cards.Where(c => c.Faction == factionId && !c.IsToken && !c.IsPromo).ToList();

            _cardsDataCache.Add(factionId, cards);
        }

        // An exhausted or empty pool yields false and a default CardData, and callers skip that
        // card.
        if (cards.Count == 0)
        {
            data = new CardData();
            return false;
        }

        int dataIdx = Help.Random.Next(cards.Count);
        data = cards[dataIdx];
        // Removing the drawn entry keeps later draws from this instance from repeating it.
        cards.RemoveAt(dataIdx);

        return true;
    }

    /// <summary>
    /// Without a faction, picks a random home faction first, then draws from it; returns null when
    /// that faction's pool is empty.
    /// </summary>
    private CardView CreateRandomCard(Faction faction = null)
    {
        if (faction == null)
            faction = Regions.Instance.Home.Factions[Help.Random.Next(Regions.Instance.Home.Factions.Length)];

        CardData data;

        if (!GetRandomCardData(faction.Id, out data))
            return null;

        return CreateCardView(data, faction);
    }

    /// <summary>
    /// Without a faction, uses data.Faction as an index into the home faction array. The new view
    /// reports taps to OnCardTapped.
    /// </summary>
    private CardView CreateCardView(CardData data, Faction faction = null)
    {
        if (faction == null)
            faction = Regions.Instance.Home.Factions[data.Faction];

        var cardView = new GameObject("card").AddComponent<CardView>();
        cardView.Card = new Card(data);
        cardView.Load(faction, true);
        cardView.OnTap += OnCardTapped;

        return cardView;
    }

    /// <summary>
    /// Swaps an existing card view for one random card drawn from the given faction, starting where
    /// the old view stood.
    /// </summary>
    public void Load(CardView cardView, Faction faction)
    {
        _cards = new List<CardView>(1);
        // The status list is seeded with one Closed entry before the draw, so it has that entry
        // even if no card is drawn.
        _isOpened = new List<CardStatus> { CardStatus.Closed };

        var newCard = CreateRandomCard(faction);

        if (newCard != null)
        {
            _cards.Add(newCard);

            // The controller is placed first so the card's local position below is taken relative
            // to its final place.
            transform.position = new Vector3(Help.ScreenCenter.x, Help.ScreenCenter.y, -18);

            newCard.Layer = 9;
            newCard.transform.parent = transform;
            newCard.transform.position = cardView.transform.position;

            var p = newCard.transform.localPosition;
            // Local z of -0.1 keeps the card just in front of the controller's plane.
            p.z = -0.1f;
            newCard.transform.localPosition = p;
            // The old view is destroyed only when a replacement was drawn.
            Destroy(cardView.gameObject);
        }

        Load();
    }

    /// <summary>
    /// Requests cardsCount cards; failed draws are skipped, so fewer cards may be loaded, while
    /// both lists stay the same length.
    /// </summary>
    public void Load(int cardsCount)
    {
        _cards = new List<CardView>(cardsCount);
        _isOpened = new List<CardStatus>(cardsCount);

        for (int i = 0; i < cardsCount; i++)
        {
            var card = CreateRandomCard();

            if (card != null)
            {
                _cards.Add(card);
                _isOpened.Add(CardStatus.Closed);
            }
        }

        Load();
    }

    /// <summary>
    /// Shared final step of every load path: it centres the controller at depth -18 and, for
    /// several cards only, adds the dimmed background, which takes taps, and the button.
    /// </summary>
    private void Load()
    {
        transform.position = new Vector3(Help.ScreenCenter.x, Help.ScreenCenter.y, -18);

        if (_cards.Count > 1)
        {
            _back = new GameObject("Background").AddComponent<KSlicedSprite>();
            _back.Load("Atlases/Dialogs/Dialogs", "RedBack");
            _back.Size = Help.TargetScreenSize;
            _back.Color = Palette.WhiteTransparent;
            _back.transform.parent = transform;
            _back.transform.localPosition = Vector3.zero;
            _back.gameObject.AddComponent<BoxCollider2D>();
            _back.gameObject.AddComponent<TapGesture>();

            LoadButton();
        }
    }

    /// <summary>
    /// Creates the "open all" button below the cards. If every card is already open, as after
    /// restoring a finished state, it is switched to OK at once.
    /// </summary>
    private void LoadButton(bool forceOk = false)
    {
        _button = new GameObject("Button").AddComponent<KSlicedButton>();
        _button.transform.parent = _back.transform;
        _button.transform.localPosition = new Vector3(0, -505, -0.05f);
        _button.CollectionPath = "Atlases/Gameplay/Gameplay";
        _button.NormalSpritePath = "Rect";
        _button.FontPath = "Fonts/Rodchenko";
        _button.FontSize = 34;
        _button.NormalColor = Palette.MoneyGreen;
        _button.DisabledColor = Palette.MoneyGreen;
        _button.TextColor = Color.black;
        _button.Text = LangLibrary.GetText("Cards.OpenAll");
        _button.Load();
        // The button is sized to its label plus 60 by 50 units of padding.
        _button.Size = _button.Label.Size + new Vector2(60, 50);
        _button.OnPressed += OpenAllCardsHandler;

        if (forceOk || AllOpened) ShowOkButton();
    }

    /// <summary>
    /// Flips every closed card in turn. Touch stays off and the button stays hidden until the last
    /// flip callback finds all cards open.
    /// </summary>
    private void OpenAllCardsHandler(object sender, EventArgs e)
    {
        SceneController.Instance.TouchEnabled = false;
        _button.State = KButton.States.Disabled;
        Animations.HorizontalFlipOut(_button);
        // j counts only closed cards (1, 2, 3...) and goes to each flip, so already opened cards
        // do not take a slot in the sequence.
        int j = 0;

        for (int i = 0; i < _cards.Count; i++)
        {
            if (_isOpened[i] != CardStatus.Closed)
                continue;

            j++;
            // A copy of i for the callback, so each callback works on its own card.
            int idx = i;

            Animations.VerticalFlipOut(_cards[idx], j, "Audio/SFX/card_flip", () =>
            {
                var status = CardStatus.Opened;
                var c = _cards[idx].Card;

                // A level-0 card is new and is unlocked. Otherwise, below the level cap set by
                // HP.Length, the card counts one more copy.
                if (c.Data.Level == 0)
                {
                    c.Data.Unlock();
                    status = CardStatus.NewCard;
                }
                else if (c.Data.Level < c.Data.HP.Length)
                {
                    c.Data.Collected++;

                    // The level rises once Collected reaches the current level: at Level 2 with
                    // Collected 1, this copy makes Collected 2, so the level becomes 3 and
                    // Collected goes back to 0.
                    if (c.Data.Collected >= c.Data.Level)
                    {
                        c.Level++;
                        c.Data.Level++;
                        c.Data.Collected = 0;

                        status = CardStatus.LevelUp;

                        // Reaching level 2 advances the "Researcher" achievement by one.
                        if (c.Data.Level == 2)
                            AchievementProgress.IncreaseBy(Player.RealPlayer.Achievements.FindAchievement("Researcher"),
                                1);
                    }
                }

                // The closed view is replaced by an opened view at the same place and rotation,
                // and its status is stored at the same index.
                var newCardView = CreateOpenedView(c, status);
                newCardView.transform.parent = _cards[idx].transform.parent;
                newCardView.transform.position = _cards[idx].transform.position;
                newCardView.transform.rotation = _cards[idx].transform.rotation;

                Destroy(_cards[idx].gameObject);
                _cards[idx] = newCardView;
                _isOpened[idx] = status;

                Animations.VerticalFlipIn(newCardView, null, null, 1);

                // Only the callback that opens the last closed card restores touch and brings the
                // button back as OK.
                if (AllOpened)
                {
                    _button.State = KButton.States.Normal;
                    ShowOkButton();
                    SceneController.Instance.TouchEnabled = true;
                    Animations.HorizontalFlipIn(_button, 1);
                }
            });
        }
    }

    /// <summary>
    /// Turns the button into OK, whose press closes the dialog with a positive result; the open-all
    /// handler is removed first so a press cannot trigger both.
    /// </summary>
    private void ShowOkButton()
    {
        _button.Text = "OK";
        _button.Size = new Vector2(200, 60);
        _button.OnPressed -= OpenAllCardsHandler;
        _button.OnPressed += (s, args) => Close(DialogResult.Positive);
    }
    #endregion

    #region Показ диалога
    /// <summary>
    /// Without cards, it closes at once with Cancel, so the callback still runs.
    /// </summary>
    public void Show(bool animate = true, DialogHandler beforeClose = null)
    {
        _beforeClose = beforeClose;

        if (_cards == null || _cards.Count == 0)
        {
            Close(DialogResult.Cancel, false);
            return;
        }

        // The quest button's current visibility is saved before it is hidden, so Close can restore
        // it.
        _questControlVisible = QuestControl.Instance.ButtonVisible;
        QuestControl.Instance.HideButton(animate);

        if (_cards.Count == 1)
            ShowOne(animate);
        else
            ShowSeveral(animate);

        // The background starts transparent and either fades in over 0.5 s or is made opaque at
        // once.
        if (_back)
        {
            if (animate)
                _back.RunAction(new ActionOpacityTo(1, 0.5f));
            else
                _back.Color = Color.white;
        }
    }

    /// <summary>
    /// Показ одной карты.
    /// </summary>
    private void ShowOne(bool animate)
    {
        // A single card has no background or button, so it is opened straight away through the
        // same tap path as a manual tap.
        var card = _cards[0];
        card.transform.parent = transform;

        if (!animate)
        {
            // Without animation, a closed card is placed 0.6 of a screen height below the centre
            // and opened at once; an already opened card just closes the dialog with a negative
            // result.
            if (_isOpened[0] == CardStatus.Closed)
            {
                card.transform.localPosition = new Vector3(0, -Help.TargetScreenSize.y * 0.6f, -0.1f);
                card.Layer = LayerMask.NameToLayer("Default");
                OnCardTapped(card, Vector3.zero, Vector2.zero);
            }
            else
            {
                Close(DialogResult.Negative);
            }
        }
        else
        {
            // Animated: the card moves to the centre while its scale rises to 1.3 and falls back
            // to 1 over 0.5 s, then it moves to the default layer and opens automatically.
            card.ActionsLocalMode = true;
            card.RunAction(new ActionSequence
            (
                new ActionEaseExponentialOut(new ActionUnion
                (
                    new ActionPositionTo(new Vector3(0, 0f, -0.1f), 0.5f),
                    new ActionSequence
                    (
                        new ActionScaleTo(1.3f, 0.25f),
                        new ActionScaleTo(1, 0.25f)
                    )
                )),
                new ActionCallFunc(t =>
                {
                    card.Layer = LayerMask.NameToLayer("Default");
                    card.ActionsLocalMode = false;
                    OnCardTapped(card, Vector3.zero, Vector2.zero);
                })
            ));
        }
    }

    /// <summary>
    /// Показ нескольких карт.
    /// </summary>
    private void ShowSeveral(bool animate)
    {
        // Ten slots in rows of 2, 3, 3 and 2; card j takes slot j, so at most ten cards fit.
        Vector2[] positions = new[]
        {
            new Vector2(-100, 410), new Vector2(100, 410), new Vector2(-200, 155), new Vector2(0, 155),
            new Vector2(200, 155), 
            new Vector2(-200, -90), new Vector2(0, -90), new Vector2(200, -90), new Vector2(-100, -340),
            new Vector2(100, -340)
        };

        for (int j = 0; j < _cards.Count; j++)
        {
            var card = _cards[j];
            card.transform.parent = transform;

            // Each slot is moved by up to ±10 units and rotated by up to ±5 degrees, so the cards
            // look scattered.
            var p = new Vector3(positions[j].x + UnityEngine.Random.Range(-10f, 10f), positions[j].y + UnityEngine.Random.Range(-10f, 10f), -0.1f);
            var r = Quaternion.Euler(0, 0, UnityEngine.Random.Range(-5f, 5f));

            if (animate)
            {
                // Animated cards start below the screen and fly in one after another: card 3 waits
                // 0.3 + 0.04 × 3 = 0.42 s, then spins one full turn while moving to its slot.
                card.transform.localPosition = new Vector3(0, -Help.TargetScreenSize.y * 0.6f, -0.1f);
                card.transform.localRotation = r;

                card.ActionsLocalMode = true;
                card.RunAction(new ActionSequence
                (
                    new ActionDelay(0.3f + 0.04f * j),
                    new ActionEaseExponentialOut(new ActionUnion
                        (
                            new ActionPositionTo(p, 0.5f),
                            new ActionRotateBy(new Vector3(0, 0, -360), 0.5f)
                        )
                    ),
                    new ActionCallFunc(t => t.ActionsLocalMode = false)
                ));
            }
            else
            {
                card.transform.localPosition = p;
                card.transform.localRotation = r;
            }
        }
    }

    /// <summary>
    /// Создания клона уже открытой карты.
    /// Можно показать подпись новый уровень или новая карта.
    /// </summary>
    private CardView CreateOpenedView(Card card, CardStatus status)
    {
        // Builds an opened view of the card. For NewCard and LevelUp it adds a fading-in caption
        // and flame particles.
        var cardView = card.CreateView();

        if (status != CardStatus.Opened)
        {
            var status_ = new GameObject("Status").AddComponent<KText>();
            status_.transform.parent = cardView.transform;
            status_.transform.localPosition = new Vector3(0, -100, -4);
            status_.transform.rotation = new Quaternion();
            status_.FontPath = "Fonts/Rodchenko";
            status_.Color = Palette.WhiteTransparent;
            status_.FontSize = 26;
            status_.Text = LangLibrary.GetText(status == CardStatus.NewCard ? "Cards.NewCard" : "Cards.NewLevel");
            status_.Load();
            status_.RunAction(new ActionColorTo(Color.white, 0.7f));

            var flames = (Instantiate(Resources.Load("Particles/CardFlames")) as GameObject).GetComponent<CardFlames>();

            flames.transform.parent = cardView.transform;
            flames.transform.localPosition = new Vector3(0, 0, 0.01f);

            // Level-up flames use the green colour; new-card flames keep the prefab's colour.
            if (status == CardStatus.LevelUp)
                flames.Color = Palette.MoneyGreen;
        }

        // Tapping an opened view shows the upgrade dialog again, through the three-argument Show
        // call.
        cardView.OnTap += (c, d, s) =>
            SceneController.Instance.DialogsPool.ShowDialog(UnitUpgradeDialog.Show(c, null, true));

        return cardView;
    }

    /// <summary>
    /// Restores the quest button, runs the callback once, then destroys the controller after the
    /// exit animation, or at once when animate is false.
    /// </summary>
    private void Close(DialogResult result, bool animate = true)
    {
        if (_questControlVisible) QuestControl.Instance.ShowButton(animate);

        if (_beforeClose != null)
        {
            _beforeClose(result);
            _beforeClose = null;
        }

        if (animate)
        {
            // With a background, destruction waits 0.5 s plus a 0.5 s fade; without one it is
            // delayed by 1 s.
            if (_back)
                _back.RunAction(new ActionSequence(
                    new ActionDelay(0.5f),
                    new ActionOpacityTo(0, 0.5f),
                    new ActionDestroy(gameObject)));
            else
                Destroy(gameObject, 1f);

            if (_button != null)
                Animations.HorizontalFlipOut(_button);

            SoundManager.Instance.PlaySfx("Audio/SFX/window_open", false);

            // Cards fall off below the screen with delays of (Count − i) × 0.01 s, so the last
            // card leaves first.
            for (int i = 0; i < _cards.Count; i++)
                _cards[i].RunAction(new ActionSequence(
                    new ActionDelay((_cards.Count - i)*0.01f),
                    new ActionEaseExponentialIn(new ActionUnion
                    (
                        new ActionPositionTo(new Vector3(Help.ScreenCenter.x, -300, -25), 0.7f),
                        new ActionRotateBy(new Vector3(0, 0, Help.Random.Next(-8, 8)), 0.7f)
                    ))));
        }
        else
        {
            Destroy(gameObject);
        }
    }
    #endregion

    #region Обработчики
    /// <summary>
    /// Обработчик нажатия и взаимодействия с картой.
    /// </summary>
    private void OnCardTapped(CardView card, Vector3 dragDelta, Vector2 screenPosition)
    {
        // The status is worked out at tap time, before the dialog changes anything: level 0 means
        // NewCard; Collected equal to Level − 1 with Level − 1 below HP.Length means LevelUp. For
        // example, Level 3, Collected 2 and HP.Length 5 give LevelUp.
        int idx = _cards.IndexOf(card);
        var status = card.Card.Data.Level == 0 ? CardStatus.NewCard : 
                     card.Card.Data.Collected == (card.Card.Level - 1) && card.Card.Level - 1 < card.Card.Data.HP.Length 
                     ? CardStatus.LevelUp : CardStatus.Opened;

        var dlg = UnitUpgradeDialog.Show(card);
        dlg.OpenSfx =
            Resources.Load<AudioClip>(status == CardStatus.NewCard
                ? "Audio/SFX/card_unlock_new"
                : "Audio/SFX/card_unlock");

        // The status is stored only once the dialog has actually opened.
        dlg.OnOpened += () =>
        {
            _isOpened[idx] = status;
            dlg.AddCardCopy();
        };

        dlg.OnBeforeClose += res =>
        {
            // When the dialog closes, the card's level is synced with its data, and the tapped
            // view is replaced by an opened view at the same index.
            if (card.Card.Level != card.Card.Data.Level)
                card.Card.Level = card.Card.Data.Level;

            var newCardView = CreateOpenedView(card.Card, status);
            newCardView.transform.parent = transform;

            dlg.CardView = newCardView;
            _cards[idx] = newCardView;

            if (AllOpened)
            {
                // For a single card, the new view is destroyed and taken off the dialog.
                if (_cards.Count == 1 && dlg.CardView != null)
                {
                    Destroy(dlg.CardView.gameObject);
                    dlg.CardView = null;
                }

                // With several cards, the button flips over into OK; a single card has no button,
                // so the dialog closes with a positive result.
                if (_button != null)
                {
                    Action a = () => ShowOkButton();

                    Animations.HorizontalFlip(_button, 0, a);
                }
                else
                {
                    Close(DialogResult.Positive);
                }
            }
        };

        SceneController.Instance.DialogsPool.ShowDialog(dlg);
    }
    #endregion

    #region Сохранение и загрузка состояния
    /// <summary>
    /// Stores the card count, then for each index the card type and the status, both as integers.
    /// </summary>
    public void SaveState(GameSession session)
    {
        session.AddValue("CSpl_CardsCount", _cards.Count);

        for (int i = 0; i < _cards.Count; i++)
        {
            session.AddValue(string.Format("CSpl_Card{0}", i), (int) _cards[i].Card.Data.Type);
            session.AddValue(string.Format("CSpl_CardOpened{0}", i), (int) _isOpened[i]);
        }
    }

    /// <summary>
    /// Reads the keys written by SaveState. The stored type is used as an index into
    /// CardsLibrary.Cards.
    /// </summary>
    public void LoadState(GameSession session)
    {
        int cardsCount = (int) session.StateValues["CSpl_CardsCount"].Value;

        _cards = new List<CardView>(cardsCount);
        _isOpened = new List<CardStatus>(cardsCount);

        for (int i = 0; i < cardsCount; i++)
        {
            var id = (Card.Type) (int) session.StateValues[string.Format("CSpl_Card{0}", i)].Value;
            var isOpened = (CardStatus) (int) session.StateValues[string.Format("CSpl_CardOpened{0}", i)].Value;

            // Closed cards get a fresh view that can be tapped; opened ones are rebuilt with their
            // saved caption and flames.
            var c = isOpened == CardStatus.Closed
                ? CreateCardView(CardsLibrary.Cards[(int) id])
                : CreateOpenedView(new Card(CardsLibrary.Cards[(int) id]), isOpened);

            _cards.Add(c);
            _isOpened.Add(isOpened);
        }

        // Load adds the background and button, and LoadButton switches straight to OK if every
        // restored card is open.
        Load();
    }

    /// <summary>
    /// Closes at once with Cancel and no animation, then runs callBack.
    /// </summary>
    public void Close(Action callBack)
    {
        Close(DialogResult.Cancel, false);

        if (callBack != null)
            callBack();
    }
    #endregion
}
