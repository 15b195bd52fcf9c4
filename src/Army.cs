/*
 * Holds one side of a card battle: a hero, a hand and a party of cards, plus a power pool. Weight
 * scores how strong the side is, GetTargetsMask and GetRandomTarget choose who can be hit, and
 * SaveState and LoadState store the numbers in a GameSession under keys starting with "P" or "E".
 */
using Alpha;
using System;
using System.Collections.Generic;

public class Army
{
	public const string PLAYER = "P";
	public const string ENEMY = "E";
	public const string HAND = "HND";
	public const string PARTY = "PRT";

	/// <summary>
	/// Chooses the "P" or "E" key prefix used by SaveState and LoadState.
	/// </summary>
	public bool IsPlayer;
	public int MaxPower;

	private int _power;

	public ArmyHero Hero;
	public CardsCollection Hand;
	public CardsCollection Party;

	public ArmyHeroView HeroView;
	public ArmyHandView HandView;
	public ArmyPartyView PartyView;

	public int Power
	{
		get
		{
			return this._power;
		}
		set
		{
			// Clamps to the range 0 to 9, so -2 is stored as 0 and 12 as 9.
			this._power = ((value >= 0) ? ((value <= 9) ? value : 9) : 0);
		}
	}

	public int Weight
	{
		get
		{
			int weight;
			// A dead hero or an empty hand and party returns int.MinValue, so this side scores
			// below any living one.
			if (this.Hero.HP == 0 || (this.Hand.IsEmpty && this.Party.IsEmpty))
			{
				weight = int.MinValue;
			}
			else
			{
				weight = this.Hero.HP / 4;
				// Party.Count counts every slot, including the null slots the loop below skips.
				weight += this.Party.Count * 4;
				weight += this.Hand.Count * 2;
				for (int i = 0; i < this.Party.Count; i++)
				{
					if (this.Party[i] != null)
					{
						bool supports = false;
						if (this.Party[i].Abilities != null)
						{
							for (int j = 0; j < this.Party[i].Abilities.Count; j++)
							{
								switch (this.Party[i].Abilities[j])
								{
									case Ability.Stealth:
										weight += 2;
										break;
									case Ability.Shield:
										weight += this.Party[i].ATK;
										break;
									case Ability.DoubleTurn:
										weight += this.Party[i].ATK;
										break;
									case Ability.Taunt:
										weight += this.Party[i].HP;
										break;
									case Ability.Shot:
										weight += this.Party[i].ATK + this.Party[i].HP;
										break;
									case Ability.Heal:
										weight += this.Party[i].HP / 2;
										break;
									case Ability.Boom:
										weight += 6;
										break;
									case Ability.AttackUpAura:
									case Ability.ShieldsUpAura:
									case Ability.SoldierSummon:
									case Ability.BombSummon:
									case Ability.AttackUpAuraN2:
									case Ability.AttackDebuffAura1:
									case Ability.ReleaseBikers:
									case Ability.HasteAura:
									case Ability.DoubleTurnAura:
									case Ability.ReleaseLikes:
										supports = true;
										break;
								}
							}
						}
						// A unit with HP 3 and ATK 2 that can attack and has Taunt adds 3 from the
						// switch plus (3 + 2) * 2 = 10.
						int unitWeight = this.Party[i].HP + ((!this.Party[i].AbleToAttack) ? 0 : this.Party[i].ATK);
						if (supports)
						{
							// Support units count half their own stats (integer division), but
							// their ability bonuses above still count in full.
							unitWeight /= 2;
						}
						weight += unitWeight * 2;
					}
				}
			}
			return weight;
		}
	}

	public bool[] GetTargetsMask()
	{
		// Slots 0 to Party.Count - 1 mirror the party and the last slot is the hero.
		bool[] mask = new bool[this.Party.Count + 1];
		bool taunting = false;
		for (int i = 0; i < this.Party.Count; i++)
		{
			if (this.Party[i] != null)
			{
				bool stealth = false;
				bool taunt = false;
				for (int j = 0; j < this.Party[i].Abilities.Count; j++)
				{
					if (this.Party[i].Abilities[j] == Ability.Stealth)
					{
						stealth = true;
					}
					if (this.Party[i].Abilities[j] == Ability.Taunt)
					{
						taunt = true;
					}
				}
				// Units with stealth are never targetable, even if they also have Taunt.
				if (taunt && !stealth)
				{
					if (!taunting)
					{
						// The first targetable taunt unit clears all earlier entries. After that
						// only taunt units are marked.
						taunting = true;
						for (int k = 0; k < i; k++)
						{
							mask[k] = false;
						}
					}
					mask[i] = true;
				}
				else if (!stealth && !taunting)
				{
					mask[i] = true;
				}
			}
		}
		// The hero can be hit only when no unit taunts and the home-invasion tutorial is off.
		if (!taunting && !Alpha.Player.RealPlayer.HomeInvasionTutorialEnabled)
		{
			mask[mask.Length - 1] = true;
		}
		return mask;
	}

	public IUnit GetRandomTarget(Func<IUnit, bool> filter = null)
	{
		List<IUnit> list = new List<IUnit>();
		// The hero is always a candidate and the filter is not applied to it, so the list is never
		// empty.
		list.Add(this.Hero);
		for (int i = 0; i < this.Party.Count; i++)
		{
			if (this.Party[i] != null)
			{
				if (filter == null || filter(this.Party[i]))
				{
					list.Add(this.Party[i]);
				}
			}
		}
		return list[Help.Random.Next(list.Count)];
	}

	public void ApplyToRandomTarget(Action<IUnit> action, Func<IUnit, bool> filter = null)
	{
		action(this.GetRandomTarget(filter));
	}

	public void SaveState(GameSession session)
	{
		string prefix = (this.IsPlayer ? "P" : "E");
		session.AddValue(prefix + "MaxPower", this.MaxPower);
		session.AddValue(prefix + "Power", this.Power);
		this.Hero.SaveState(session, prefix);
		this.Hand.SaveState(session, prefix + "HND");
		this.Party.SaveState(session, prefix + "PRT");
	}

	/// <summary>
	/// Keys must match SaveState. Power goes through its setter, so a stored value is clamped
	/// again.
	/// </summary>
	public void LoadState(GameSession session)
	{
		string prefix = (this.IsPlayer ? "P" : "E");
		this.MaxPower = (int)session.StateValues[prefix + "MaxPower"].Value;
		this.Power = (int)session.StateValues[prefix + "Power"].Value;
		this.Hero.LoadState(session, prefix);
		this.Hand.LoadState(session, prefix + "HND");
		this.Party.LoadState(session, prefix + "PRT");
	}
}
