/*
 * Carries a card's move to the hand or the party, recording the target zone, whether the move is
 * the player's, and a play-trigger flag that defaults to off.
 */
using Alpha;
using UnityEngine;
using uxLib.Ads;

/// <summary>
/// Event for a card moving to another zone
/// </summary>
public class CardZoneChangedEvent : GameEvent
{
    public Card Card;
    public Zone TargetZone;
    public bool IsPlayer;
    public bool PlayTrigger;

    public enum Zone
    {
        Hand,
        Party
    }

    public CardZoneChangedEvent(Card card, Zone zone, bool isPlayer, bool playTrigger = false)
    {
        Card = card;
        TargetZone = zone;
        IsPlayer = isPlayer;
        PlayTrigger = playTrigger;
    }
}
