/*
 * Shows a party of LENGTH fixed slots in a row, each of which may hold a card view. Cards and
 * Slots are parallel by index, and an empty slot is null in Cards; AddCard and RemoveCard update
 * both lists and reparent the card. The other methods set input handlers, snap cards to their slot
 * positions and run staggered flip animations over the slots and cards.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class ArmyPartyView : KGUI {

	public const int LENGTH = 4;
	const float CARDS_MARGIN = 150;

	public List<CardView> Cards;

	public PartySlot[] Slots;


	public ArmyPartyView() : base() {}

	public override void Load() {
		throw new NotSupportedException("ArmyHandView: Loading without parameters doesn't supported!");
	}

	public void Load(CardsCollection cards) {
		Cards = new List<CardView>(LENGTH);
		for(int i = 0; i < LENGTH; i++) {
			// Indexes the collection at 0 to LENGTH-1, so it must answer all four indexes, giving
			// null for an empty place.
			Cards.Add(cards[i] == null ? null : cards[i].CreateView(true, true, 0, false, false));
		}

		Slots = new PartySlot[LENGTH];
		float x = 450;
		for(int i = 0; i < LENGTH; i++) {
			Slots[i] = new GameObject("Slot" + i).AddComponent<PartySlot>();
			Slots[i].transform.parent = transform;
			// Slot x is -225 + 150*i, so -225, -75, 75 and 225, centered on the party.
			Slots[i].transform.localPosition = new Vector3(x * -.5f + CARDS_MARGIN * i, 0, 0);
			Slots[i].Load();
		}

		base.Load();
	}

	public void AddCard(int i, CardView cv) {
		Cards[i] = cv;
		Slots[i].CardView = cv;
		cv.transform.parent = transform;
	}

	public void RemoveCard(int i, CardView cv) {
		Cards[i] = null;
		Slots[i].CardView = null;
		// Detached to the scene root; the caller takes over its placement.
		cv.transform.parent = null;
	}

	public bool CanAttack() {
		// True if any occupied slot holds a card with positive ATK; an empty party gives false.
		for(int i = 0; i < LENGTH; i++) if(Cards[i] != null && Cards[i].ATK > 0) return true;
		return false;
	}

	public void SortImmediate() {
		float x = 450;
		for(int i = 0; i < LENGTH; i++) {
			if(Cards[i] != null) {
				// Same x layout as the slots, applied in world space with no animation.
				Cards[i].transform.position = transform.position + 
					new Vector3(x * -.5f + CARDS_MARGIN * i, 0, 0);
			}
		}
	}

	public void SetCardsTapHandler(CardInputHandler onTap) {
		for(int i = 0; i < LENGTH; i++) {
			if(Cards[i] != null) {
				Cards[i].OnTap = onTap;
			}
		}
	}

	public void SetCardsDragHandler(CardInputHandler onDrag) {
		for(int i = 0; i < LENGTH; i++) {
			if(Cards[i] != null) {
				Cards[i].OnDrag = onDrag;
			}
		}
	}

	public void SetCardsDropHandler(CardInputHandler onDrop) {
		for(int i = 0; i < LENGTH; i++) {
			if(Cards[i] != null) {
				Cards[i].OnDrop = onDrop;
			}
		}
	}

	public void AnimateIn(float delay = 0, Action callback = null) {
		for(int i = 0; i < ArmyPartyView.LENGTH; i++) {
			if(Slots != null && i < ArmyPartyView.LENGTH && Slots[i] != null) {
				// Only the last slot's flip carries the callback; slots and cards share a 0.1 s
				// stagger per index.
				if(i == ArmyPartyView.LENGTH - 1) {
					Animations.VerticalFlipIn(Slots[i], delay + i * .1f, callback);
				} else {
					Animations.VerticalFlipIn(Slots[i], delay + i * .1f);
				}
			}
			if(Cards != null && Cards[i] != null) {
				Animations.VerticalFlipIn(Cards[i], delay + i * .1f);
			}
		}
	}


	public float AnimateOut(float delay = 0, Action callback = null) {
		for(int i = 0; i < ArmyPartyView.LENGTH; i++) {
			if(Slots != null && Slots[i] != null) {
				if(i == ArmyPartyView.LENGTH - 1) {
					Animations.VerticalFlipOut(Slots[i], delay + i * .1f, null, callback);
				} else {
					Animations.VerticalFlipOut(Slots[i], delay + i * .1f);
				}
			}
			if(Cards != null && i < ArmyPartyView.LENGTH && Cards[i] != null) {
				Animations.VerticalFlipOut(Cards[i], delay + i * .1f);
			}
		}
		// Returns a fixed 0.4, whatever delay was passed.
		return .4f;
	}
}
