using System;
using System.Text;
using System.Collections.Generic;

using UnityEngine;
using TouchScript.Gestures;
using TouchScript.Gestures.Simple;

public class CardPicker : KGUI
{
	private const float CARDS_MARGIN = 180;
	private Region _region;
	
	private List<CardView>[] _cards;
	
	private KText _repLeft;
	private KText _repSpent;
	
	private KSprite _left;
	private KSprite _right;
	
	/// <summary>
	/// Contorls the selection the faction menu
	/// </summary>
	public CarrouselMenu Factions;
	/// <summary>
	/// Controls the selection of the menu cards
	/// </summary>
	public CarrouselListBox CardsMenu;
	public int[] Reputation;

	/// <summary>
	/// Prepares the cards and the menu for display
	/// </summary>
	public override void Load()
	{
		_region = Regions.Instance.Home;
		
		Reputation = new int[6];
		for (int i = 0; i < 6; i++)
			Reputation[i] = GetFactionReputation(_region.Factions[i]);
		
		Factions = new GameObject("Factions").AddComponent<CarrouselMenu>();
		Factions.transform.parent = transform;
		Factions.transform.localPosition = new Vector3(0, 150, 0);
		Factions.ColliderSize = new Vector2(Help.TargetScreenSize.x, 200);
		Factions.DistanceStep = CARDS_MARGIN;
		Factions.ScaleStep = 0.2f;
		Factions.ScaleToAlpha = 1.56f;
		Factions.MaxScale = 0.8f;

		// Prepare faction buttons
		FactionButton[] buttons = new FactionButton[6];
		for (int i = 0; i < 6; i++)
		{
			var faction = new GameObject(i.ToString()).AddComponent<FactionButton>();
			faction.StatusAnimations = false;
			faction.Load(_region.Factions[i]);
			faction.ColorAffectOnIcon = true;
			faction.State = KButton.States.Disabled;
			buttons[i] = faction;
		}
		Factions.AddChilds(buttons);
		
		// Preload all cards
		_cards = new List<CardView>[6];
		for (int i = 0; i < 6; i++)
		{
			FactionButton button = Factions[i] as FactionButton;
			
			List<Card> cards = new List<Card>();
			for (int j = 0; j < button.Faction.Cards.Count; j++)
			{
				if (!button.Faction.Cards[j].Locked)
					cards.Add(new Card(button.Faction.Cards[j]));
			}

			_cards[i] = new List<CardView>(cards.Count + 1);
			
			// Create buy card
			var buyCard = new GameObject("BuyCard").AddComponent<CardView>();
			buyCard.transform.parent = transform;
			buyCard.Load(button.Faction, false);
			_cards[i].Add(buyCard);

			// Create card views
			for (int j = 0; j < cards.Count; j++)
			{
				var available = IsCardAvailable(cards[j], button.Faction);
				var view = cards[j].CreateView(false, available);
				view.transform.parent = transform;
				_cards[i].Add(view);
			}
		}
		
		// Prepare cards menu
		CardsMenu = new GameObject("Cards").AddComponent<CarrouselListBox>();
		CardsMenu.transform.parent = transform;
		CardsMenu.transform.localPosition = new Vector3(0, -110, 0);
		CardsMenu.ColliderSize = new Vector2(Help.TargetScreenSize.x, 200);
		CardsMenu.DistanceStep = 170;
		CardsMenu.ScaleStep = 0;
		CardsMenu.ScaleToAlpha = 0;
		CardsMenu.ChildsZMargin = -1;
		
		Factions.SelectedChanged += delegate(KGUI selected, int idx)
		{
			var newSelected = selected as FactionButton;
			UpdateCardsView(newSelected.Faction.Id);
			UpdateReputation(idx);
		};

		UpdateCardsView(0);
		CardsMenu.Start();
		
		// Arrows
		_left = new GameObject("Left").AddComponent<KSprite>();
		_left.transform.parent = transform;
		_left.transform.localPosition = new Vector3(-265, 150, -0.1f);
		_left.Color = Palette.WhiteTransparent;
		_left.Load("Atlases/Gameplay/Gameplay", "ArrowLeft");
		
		_right = new GameObject("Right").AddComponent<KSprite>();
		_right.transform.parent = transform;
		_right.transform.localPosition = new Vector3(265, 150, -0.1f);
		_right.Color = Palette.WhiteTransparent;
		_right.Load("Atlases/Gameplay/Gameplay", "ArrowRight");

		// Reputation
		_repLeft = new GameObject("RepLeft").AddComponent<KText>();
		_repLeft.transform.parent = transform;
		_repLeft.FontPath = "Fonts/Rodchenko";
		_repLeft.FontSize = 40;
		_repLeft.Color = Color.black;
		_repLeft.Load();

		_repSpent = new GameObject("RepSpent").AddComponent<KText>();
		_repSpent.transform.parent = transform;
		_repSpent.FontPath = "Fonts/Rodchenko";
		_repSpent.FontSize = 40;
		_repSpent.Color = Palette.MiddleGray;
		_repSpent.Load();
		
		UpdateReputation(0);
		
		base.Load();
	}

	/// <summary>
	/// Make sure cards are updated and refreshed
	/// </summary>
	public void UpdateCards()
	{
		bool recreate = false;
		for (int j = 0; j < _cards.Length; j++)
		{
			// Update current cards
			for (int k = 0; k < _cards[j].Count; k++)
			{
				if (_cards[j][k].Card == null)
					continue;

				_cards[j][k].Card.Level = _cards[j][k].Card.Data.Level;
				_cards[j][k].Card.Reset();
				_cards[j][k].Level = _cards[j][k].Card.Level;
				_cards[j][k].HP = _cards[j][k].Card.HP;
				_cards[j][k].ATK = _cards[j][k].Card.ATK;
			}
			
			bool add = false;
			Faction faction = (Factions[j] as FactionButton).Faction;
			
			// Look for new cards
			for (int i = 0; i < faction.Cards.Count; i++)
			{
				var card = faction.Cards[i];
				
				// Check if a card already exists
				if (card.Locked) continue;

				bool exists = false;
				for (int k = 0; k < _cards[j].Count; k++)
				{
					if (_cards[j][k].Card == null) continue;

					if (_cards[j][k].Card.Data.Type == faction.Cards[i].Type)
					{
						exists = true;
						break;
					}
				}

				if (!exists)
				{
					// Insert a new card
					add = true;

					var newCard = new Card(faction.Cards[i]);
					var available = IsCardAvailable(newCard, faction);
					var view = newCard.CreateView(false, available);
					view.transform.parent = transform;
					_cards[j].Add(view);
				}
			}
			
			// Do organize the cards
			if (add)
			{
				_cards[j].Sort(delegate(CardView a, CardView b)
				{
					if (a.Card == null) return -1;
					if (b.Card == null) return 1;

					if (a.Card.Data.Cost > b.Card.Data.Cost) return -1;
					if (a.Card.Data.Cost < b.Card.Data.Cost) return 1;
					return 0;
				});
				recreate = true;
			}
		}

		// Reload if we changed anything
		if (recreate)
			UpdateCardsView(Factions.SelectedId);
	}

	/// <summary>
	/// Check if a given card is available for purchase for the current player
	/// </summary>
	/// <returns><c>true</c> if the specified card is available; otherwise, <c>false</c>.</returns>
	/// <param name="card">Card.</param>
	/// <param name="faction">Faction.</param>
	private bool IsCardAvailable(Card card, Faction faction)
	{
		return faction.Jailed <= 0
			&& (faction.ActiveTrouble == null || faction.ActiveTrouble.Type != FactionTrouble.Types.War)
			&& !(card.Data.Cost > Reputation[faction.Id]);
	}

	/// <summary>
	/// Enables or disables pan on all cards
	/// </summary>
	/// <param name="enabled">If set to <c>true</c> enabled.</param>
	public void PanOnCardsEnabled(bool enabled)
	{
		for (int i = 0; i < _cards.Length; i++)
		{
			for (int j = 0; j < _cards[i].Count; j++)
			{
				var pan = _cards[i][j].GetComponent<SimplePanGesture>();
				if (pan != null)
					pan.enabled = enabled;
			}
		}
	}

	/// <summary>
	/// Sets activates the cards of the given factions and deactivates the rest
	/// </summary>
	/// <param name="activeFactionId">Active faction identifier.</param>
	private void UpdateCardsView(int activeFactionId)
	{
		for (int i = 0; i < _cards.Length; i++)
		{
			for (int j = 0; j < _cards[i].Count; j++)
			{
				_cards[i][j].gameObject.SetActive(i == activeFactionId);
			}
		}
		
		CardsMenu.Clear(false, transform);
		CardsMenu.AddChilds(_cards[activeFactionId].ToArray());
		CardsMenu.SetSelection(_cards[activeFactionId].Count - 2);
		CardsMenu.CorrectSelection();
	}

	private int GetFactionReputation(Faction faction)
	{
		if (Alpha.Player.RealPlayer.WarTutorialEnabled)
			return 7;
		
		return faction.Reputation;
	}

	public void UpdateReputation(int selected)
	{
		StringBuilder str = new StringBuilder();
		
		for (int i = 0; i < Reputation[selected]; i++)
			str.Append("X");
			
		_repLeft.Text = str.ToString();
		_repLeft.transform.localPosition = new Vector3(0, 45, -4);
			
		str = new StringBuilder();
		
		for (int i = 0; i < GetFactionReputation(_region.Factions[selected]) - Reputation[selected]; i++)
			str.Append("X");
			
		_repSpent.Text = str.ToString();
		_repSpent.transform.localPosition = new Vector3(0, 45, -4);

		_repLeft.transform.Translate(_repSpent.Size.x * -0.5f, 0, 0);
		_repSpent.transform.Translate(_repLeft.Size.x * 0.5f + 1, 0, 0);
	}

	/// <summary>
	/// Sets or overrides the tap acion on all cards
	/// </summary>
	/// <param name="action">Action.</param>
	public void SetCardsTap(CardInputHandler action, bool add = false)
	{
		for (int i = 0; i < _cards.Length; i++)
		{
			for (int j = 0; j < _cards[i].Count; j++)
			{
				if (add)
					_cards[i][j].OnTap += action;
				else
					_cards[i][j].OnTap = action;
			}
		}
	}

	/// <summary>
	/// Sets or overrides the drag action on all cards
	/// </summary>
	/// <param name="action">Action.</param>
	public void SetCardsDrag(CardInputHandler action, bool add = false)
	{
		for (int i = 0; i < _cards.Length; i++)
		{
			for (int j = 0; j < _cards[i].Count; j++)
			{
				if (add)
					_cards[i][j].OnDrag += action;
				else
					_cards[i][j].OnDrag = action;
			}
		}
	}

	/// <summary>
	/// Sets or overrides the drop action on all cards
	/// </summary>
	/// <param name="action">Action.</param>
	public void SetCardsDrop(CardInputHandler action, bool add = false)
	{
		for (int i = 0; i < _cards.Length; i++)
		{
			for (int j = 0; j < _cards[i].Count; j++)
			{
				if (add)
					_cards[i][j].OnDrop += action;
				else
					_cards[i][j].OnDrop = action;
			}
		}
	}

	/// <summary>
	/// Sets or overrides the drag failed action on all cards
	/// </summary>
	/// <param name="action">Action.</param>
	public void SetCardsDragFailed(CardInputHandler action, bool add = false)
	{
		for (int i = 0; i < _cards.Length; i++)
		{
			for (int j = 0; j < _cards[i].Count; j++)
			{
				if (add)
					_cards[i][j].OnDragFailed += action;
				else
					_cards[i][j].OnDragFailed = action;
			}
		}
	}

	public void RecalculateCardsAvailability()
	{
		for (int i = 0; i < _cards.Length; i++)
			RecalculateCardsAvailability(i);
	}

	public void RecalculateCardsAvailability(int faction)
	{
		for (int i = 0; i < _cards[faction].Count; i++)
		{
			if (_cards[faction][i].Card != null)
				_cards[faction][i].SetAvailability(IsCardAvailable(_cards[faction][i].Card, Regions.Instance.Home.Factions[faction]));
		}
	}

	/// <summary>
	/// Perform all the animations for in card pick
	/// </summary>
	public float AnimateIn()
	{
		float delay = 0.3f;
		
		Animations.HorizontalFlipIn(Factions, 0);

		for (int i = _cards[0].Count - 1; i >= 0; i--)
			Animations.VerticalFlipIn(_cards[0][i], (delay += 0.1f));

		Animations.HorizontalFlipIn(_repLeft, delay += 0.1f);
		Animations.HorizontalFlipIn(_repSpent, delay);
		
		Animations.ApplyColor(_left, Palette.MiddleGray, delay);
		Animations.ApplyColor(_right, Palette.MiddleGray, delay);

		return delay += 0.1f;
	}

	/// <summary>
	/// Perform all the animations for out card pick
	/// </summary>
	/// <param name="callback">Callback.</param>
	public float AnimateOut(Action callback = null)
	{
		float delay = 0;
		
		Animations.ApplyColor(_left, Palette.WhiteTransparent, delay);
		Animations.ApplyColor(_right, Palette.WhiteTransparent, delay);
		
		Animations.HorizontalFlipOut(_repLeft, delay += 0.1f);
		Animations.HorizontalFlipOut(_repSpent, delay);
		
		for (int i = 0; i < _cards[Factions.SelectedId].Count; i++)
			Animations.VerticalFlipOut(_cards[Factions.SelectedId][i], (delay += 0.1f));
		
		Animations.HorizontalFlipOut(Factions, delay, callback);

		return delay;
	}
	
	protected override void OnDestroy()
	{
		// Destroy cards
		for (int i = 0; i < _cards.Length; i++)
		{
			for (int j = 0; j < _cards[i].Count; j++)
			{
				if (_cards[i][j] != null)
					GameObject.Destroy(_cards[i][j].gameObject);
			}
		}

		base.OnDestroy();
	}
}
