/*
 * Holds one army's hand or party. A hand is a growable list ordered by the positions the hand view
 * reports. A party is a four-slot list in which null marks an empty slot, and positions stay
 * fixed. Add, Insert and Remove change the list and, when the owning army has the matching view,
 * copy the change onto it, forcing card views as needed. The other members go through the present
 * cards to query attack, stealth and taunt state, to act on all, neighbouring or random units, and
 * to save or restore contents through GameSession keys.
 */
using System;
using System.Collections.Generic;

public class CardsCollection
{
    public enum Type
    {
        Hand, Party
    }
    public List<Card> Cards;
    public Army Army;
    private Type _type;
    public CardsCollection(Army army, Type type)
    {
        Army = army;
        _type = type;
        if(type == Type.Hand)
        {
            Cards = new List<Card>();
        }
        else
        {
            // GetRandomCard and Card.Destroy also assume exactly four party slots.
            int length = 4;
            Cards = new List<Card>(length);
            for(int i = 0; i < length; i++)
            {
                Cards.Add(null);
            }
        }
    }
    public Card this[int i]
    {
        get
        {
            return Cards[i];
        }
    }
    public void Add(Card c)
    {
        // A null entry is appended as it is, with no view work; for a party this adds a fifth or
        // later slot.
        if(c == null)
        {
            Cards.Add(c);
            return;
        }
        c.Army = Army;
        if(_type == Type.Party)
        {
            // Fills the first empty slot, or appends when none is free. Example: [A, null, B,
            // null] puts the card at index 1.
            int slot = Cards.IndexOf(null);
            if(slot < 0)
            {
                Cards.Add(c);
            }
            else
            {
                Cards[slot] = c;
            }
            if(Army == null || Army.PartyView == null)
            {
                return;
            }
            int index = GetCardIndex(c);
            Army.PartyView.AddCard(index, c.ForceView(true));
        }
        else
        {
            if(Army != null && Army.HandView != null)
            {
                // The hand view decides the position; a negative index means the card goes at the
                // end.
                int index = Army.HandView.AddCard(c.ForceView(false));
                if(index < 0)
                {
                    Cards.Add(c);
                }
                else
                {
                    Cards.Insert(index, c);
                }
            }
            else
            {
                Cards.Add(c);
            }
        }
    }
    /// <summary>
    /// For a party, overwrites the slot without checking whether it is occupied. For a hand, later
    /// cards shift up one place and the view receives the same index.
    /// </summary>
    public void Insert(int index, Card c)
    {
        c.Army = Army;
        if(_type == Type.Party)
        {
            Cards[index] = c;
            if(Army == null || Army.PartyView == null)
            {
                return;
            }
            Army.PartyView.AddCard(index, c.ForceView(true));
        }
        else
        {
            Cards.Insert(index, c);
            if(Army == null || Army.HandView == null)
            {
                return;
            }
            Army.HandView.AddCard(c.ForceView(false), index);
        }
    }
    public void Remove(Card c)
    {
        if(_type == Type.Party)
        {
            // The card must be in the party; an index of -1 would make the assignment throw
            // ArgumentOutOfRangeException. The slot becomes null, so other cards keep their
            // positions.
            int index = GetCardIndex(c);
            Cards[index] = null;
            if(Army == null || Army.PartyView == null)
            {
                return;
            }
            Army.PartyView.RemoveCard(index, (CardView)c.View);
        }
        else
        {
            Cards.Remove(c);
            if(Army == null || Army.HandView == null)
            {
                return;
            }
            // Removes only the first view whose Card matches this card.
            for(int i = 0; i < Army.HandView.Cards.Count; i++)
            {
                if(Army.HandView.Cards[i].Card == c)
                {
                    Army.HandView.RemoveCard(Army.HandView.Cards[i]);
                    return;
                }
            }
        }
    }
    public int Count
    {
        get
        {
            return Cards.Count;
        }
    }
    public bool IsEmpty
    {
        get
        {
            // A party whose slots are all null also counts as empty.
            if(Cards.Count == 0)
            {
                return true;
            }
            for (int i = 0; i < Cards.Count; i++)
            {
                if(Cards[i] != null)
                {
                    return false;
                }
            }
            return true;
        }
    }
    public bool AbleToAttack
    {
        get
        {
            // A hand is never able to attack.
            if(_type != Type.Party)
            {
                return false;
            }
            for (int i = 0; i < Cards.Count; i++)
            {
                if(Cards[i] != null && Cards[i].AbleToAttack)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Each view is told whether the card is affordable, which means its Cost is no more than the
    /// army's current Power.
    /// </summary>
    public void SetAbleToPlay(bool value)
    {
        for (int i = 0; i < Cards.Count; i++)
        {
            if(Cards[i].View != null)
            {
                (Cards[i].View as CardView).SetAbleToPlay(value, Cards[i].Data.Cost <= Army.Power);
            }
        }
    }
    public void Disable()
    {
        for (int i = 0; i < Cards.Count; i++)
        {
            if(Cards[i] != null)
            {
                Cards[i].AbleToAttack = false;
            }
        }
    }
    public void Untap()
    {
        for (int i = 0; i < Cards.Count; i++)
        {
            if(Cards[i] != null)
            {
                Cards[i].Untap();
            }
        }
    }
    public void Unfreeze()
    {
        for (int i = 0; i < Cards.Count; i++)
        {
            if(Cards[i] != null)
            {
                Cards[i].Freezed = false;
            }
        }
    }
    /// <summary>
    /// Recalculates each present card and returns how many can attack.
    /// </summary>
    public int UpdateAttackAvailability()
    {
        int res = 0;
        for (int i = 0; i < Cards.Count; i++)
        {
            if(Cards[i] != null && Cards[i].UpdateAttackAvailability())
            {
                res ++;
            }
        }
        return res;
    }
    /// <summary>
    /// Returns true once any present card lacks Stealth. It returns false for an empty party or one
    /// that holds only stealthed cards.
    /// </summary>
    public bool CanBeAttacked()
    {
        bool stealth;
        for (int i = 0; i < Cards.Count; i++)
        {
            if(Cards[i] == null)
            {
                continue;
            }
            stealth = false;
            for (int j = 0; j < Cards[i].Abilities.Count; j++)
            {
                if(Cards[i].Abilities[j] == Ability.Stealth)
                {
                    stealth = true;
                    break;
                }
            }
            if(!stealth)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Scans only the first four slots and picks one card evenly from those that pass the filter.
    /// idx is that card's slot index, or -1 with a null result.
    /// </summary>
    public Card GetRandomCard(out int idx, Func<Card, bool> filter = null)
    {
        List<Card> results = new List<Card>();
        for (int i = 0; i < 4; i++)
        {
            if(Cards[i] != null)
            {
                if(filter == null || filter(Cards[i]))
                    results.Add(Cards[i]);
            }
        }

        if(results.Count > 0)
        {
            int c = Help.Random.Next(results.Count);
            idx = GetCardIndex(results[c]);
            return results[c];
        }
        idx = -1;
        return null;
    }
    /// <summary>
    /// Returns the index of one randomly chosen empty slot, or -1 when none is empty.
    /// </summary>
    public int GetRandomEmptySlot()
    {
        List<int> options = new List<int>();
        for (int i = 0; i < Cards.Count; i++)
        {
            if(Cards[i] == null)
                options.Add(i);
        }

        if(options.Count > 0)
            return options[Help.Random.Next(options.Count)];
        return -1;
    }
    public List<IUnit> GetCards()
    {
        List<IUnit> res = new List<IUnit>();
        for (int i = 0; i < Cards.Count; i++)
        {
            if(Cards[i] != null)
            {
                res.Add(Cards[i]);
            }
        }
        return res;
    }
    public int GetCardIndex(Card card)
    {
        int index = -1;
        for (int i = 0; i < Cards.Count; i++)
        {
            // Card does not override ==, so this compares references.
            if(Cards[i] != null && card == Cards[i])
            {
                index = i;
                break;
            }
        }
        return index;
    }

    public bool CanPlayCard()
    {
        for (int i = 0; i < Cards.Count; i++)
        {
            if((Cards[i].View as CardView).Available)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Stealthed taunters are left out, and the result is null, not an empty list, when none
    /// remain.
    /// </summary>
    public List<Card> GetTaunters()
    {
        List<Card> res = new List<Card>();
        for (int i = 0; i < Cards.Count; i++)
        {
            if(Cards[i] != null && Cards[i].Have(Ability.Taunt) && !Cards[i].Have(Ability.Stealth))
            {
                res.Add(Cards[i]);
            }
        }
        if(res.Count == 0)
        {
            return null;
        }
        return res;
    }
    /// <summary>
    /// Returns whether the action ran at least once.
    /// </summary>
    public bool ApplyToAllUnits(Action<Card> action, Func<Card, bool> filter = null)
    {
        bool res = false;
        for (int i = 0; i < Cards.Count; i++)
        {
            if(Cards[i] != null)
            {
                if(filter == null || filter(Cards[i]))
                {
                    action(Cards[i]);
                    res = true;
                }
            }
        }
        return res;
    }
    /// <summary>
    /// Acts only on the slots directly next to the source. Example: a source in slot 0 affects only
    /// slot 1; a source not in the collection affects nothing.
    /// </summary>
    public void ApplyToNeighbourUnits(Card source, Action<Card> action, Func<Card, bool> filter = null)
    {
        int index = GetCardIndex(source);
        if(index < 0)
        {
            return;
        }

        if(index > 0 && Cards[index - 1] != null)
        {
            if(filter == null || filter(Cards[index - 1]))
                action(Cards[index - 1]);
        }

        if(index < Cards.Count - 1 && Cards[index + 1] != null)
        {
            if(filter == null || filter(Cards[index + 1]))
                action(Cards[index + 1]);
        }
    }
    public int ApplyToRandomUnit(Action<Card> action, Func<Card, bool> filter = null, int force = -1)
    {
        int index = -1;
        
        // A non-negative force picks that slot directly and leaves the returned index at -1; an
        // empty forced slot runs no action.
        Card c = force < 0 ? GetRandomCard(out index, filter) : Cards[force];
        if(c != null)
        {
            action(c);
        }
        return index;
    }
    /// <summary>
    /// Replaces, rather than adds to, the play handler of each present card.
    /// </summary>
    public void SetCardsPlayHandler(CardBattleHandler onPlay)
    {
        for (int i = 0; i < Cards.Count; i++)
        {
            if(Cards[i] != null)
                Cards[i].OnPlay = onPlay;
        }
    }
    /// <summary>
    /// Replaces each present card's death handler; Card.Reset later clears it.
    /// </summary>
    public void SetCardsDeathHandler(CardBattleHandler onDeath)
    {
        for (int i = 0; i < Cards.Count; i++)
        {
            if(Cards[i] != null)
                Cards[i].OnDeath = onDeath;
        }
    }
    /// <summary>
    /// Runs trigger activation for each present card against the enemy army.
    /// </summary>
    public void ActivateInbornDeathHandlers(Army enemy)
    {
        for (int i = 0; i < Cards.Count; i++)
        {
            if(Cards[i] != null)
            {
                Abilities.ActivateTriggers(Cards[i], enemy);
            }
        }
    }
    /// <summary>
    /// Party clones go into the same slot numbers and hand clones keep their order. The clones have
    /// no views, so the new army's views, if any, force new ones.
    /// </summary>
    public CardsCollection Clone(Army newArmy)
    {
        CardsCollection res = new CardsCollection(newArmy, _type);
        for (int i = 0; i < Cards.Count; i++)
        {
            if(_type == Type.Party)
            {
                if(Cards[i] != null)
                {
                    res.Insert(i, Cards[i].Clone());
                }
            }
            else
            {
                res.Add(Cards[i].Clone());
            }
        }
        return res;
    }

    /// <summary>
    /// Example: prefix "Hand" writes "HandLength", "Hand0" as the presence flag, and the card under
    /// "HandCard0Type" and so on.
    /// </summary>
    public void SaveState(GameSession session, string prefix)
    {
        session.AddValue(prefix + "Length", Cards.Count);
        for (int i = 0; i < Cards.Count; i++)
        {
            bool exists = Cards[i] != null;
            session.AddValue(prefix + i, exists);
            if(exists)
            {
                Cards[i].SaveState(session, prefix + "Card" + i);
            }
        }
    }

    /// <summary>
    /// Reads the keys that SaveState wrote. Absent hand entries are skipped, so the loaded hand is
    /// compacted and appended after any cards already held. Party cards go back into their original
    /// slot, so the four slots must already exist.
    /// </summary>
    public void LoadState(GameSession session, string prefix)
    {
        int length = (int)session.StateValues[prefix + "Length"].Value;
        if(length <= 0)
        {
            return;
        }
        for (int i = 0; i < length; i++)
        {
            if(!((bool)session.StateValues[prefix + i].Value))
                continue;
            Card loaded = Card.Create(session, Army, prefix + "Card" + i);
            if(_type == Type.Hand)
            {
                Cards.Add(loaded);
                if(Army == null || Army.HandView == null)
                {
                    continue;
                }
                CardView view = loaded.CreateView(forceUnlock: true);
                if(!Army.IsPlayer)
                {
                    // The opponent's hand cards are hidden.
                    view.Hide();
                }
                Army.HandView.AddCard(view);
            }
            else
            {
                Cards[i] = loaded;
                if(Army == null || Army.PartyView == null)
                {
                    continue;
                }
                // Party views redraw shield, stealth, taunt and freeze from the restored state.
                CardView view = loaded.CreateView(true, restoreEffects: true, forceUnlock: true);
                Army.PartyView.AddCard(i, view);
                // Places the view just in front of its slot along z.
                view.transform.localPosition = Army.PartyView.Slots[i].transform.localPosition + new UnityEngine.Vector3(0, 0, -0.1f);
            }
        }
    }
}
