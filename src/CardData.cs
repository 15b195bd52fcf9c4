/*
 * Holds a card's fixed stats; level and collected count live in the real player's save and are
 * loaded or saved on every property access.
 */
using System;

public struct CardData
{
	public Card.Type Type;

	public int Faction;

	public int[] HP;

	public int[] ATK;

	public int Cost;

	public Ability[] Abilities;

	public bool IsToken;

	public bool IsPromo;

	public bool AvailableOnStart;

	public int Level
	{
		get
		{
			return Alpha.Player.RealPlayer.LoadCardLevel(this);
		}
		set
		{
			Alpha.Player.RealPlayer.SaveCardLevel(this, value);
		}
	}

	public int Collected
	{
		get
		{
			return Alpha.Player.RealPlayer.LoadCardCollected(this);
		}
		set
		{
			Alpha.Player.RealPlayer.SaveCardCollected(this, value);
		}
	}

	public bool Locked
	{
		get
		{
			// Tokens are never locked; any other card is locked while its saved level is zero or
			// below.
			return Alpha.Player.RealPlayer.LoadCardLevel(this) <= 0 && !this.IsToken;
		}
	}

	public void Unlock()
	{
		Alpha.Player.RealPlayer.SaveCardLevel(this, 1);
	}
}
