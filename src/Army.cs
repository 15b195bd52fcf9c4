using Alpha;
using System;
using System.Collections.Generic;

public class Army
{
	public const string PLAYER = "P";
	public const string ENEMY = "E";
	public const string HAND = "HND";
	public const string PARTY = "PRT";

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
			this._power = ((value >= 0) ? ((value <= 9) ? value : 9) : 0);
		}
	}

	public int Weight
	{
		get
		{
			int num;
			if (this.Hero.HP == 0 || (this.Hand.IsEmpty && this.Party.IsEmpty))
			{
				num = -2147483648;
			}
			else
			{
				num = this.Hero.HP / 4;
				num += this.Party.Count * 4;
				num += this.Hand.Count * 2;
				for (int i = 0; i < this.Party.Count; i++)
				{
					if (this.Party[i] != null)
					{
						bool flag = false;
						if (this.Party[i].Abilities != null)
						{
							for (int j = 0; j < this.Party[i].Abilities.Count; j++)
							{
								switch (this.Party[i].Abilities[j])
								{
									case Ability.Stealth:
										num += 2;
										break;
									case Ability.Shield:
										num += this.Party[i].ATK;
										break;
									case Ability.DoubleTurn:
										num += this.Party[i].ATK;
										break;
									case Ability.Taunt:
										num += this.Party[i].HP;
										break;
									case Ability.Shot:
										num += this.Party[i].ATK + this.Party[i].HP;
										break;
									case Ability.Heal:
										num += this.Party[i].HP / 2;
										break;
									case Ability.Boom:
										num += 6;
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
										flag = true;
										break;
								}
							}
						}
						int num2 = this.Party[i].HP + ((!this.Party[i].AbleToAttack) ? 0 : this.Party[i].ATK);
						if (flag)
						{
							num2 /= 2;
						}
						num += num2 * 2;
					}
				}
			}
			return num;
		}
	}

	public bool[] GetTargetsMask()
	{
		bool[] array = new bool[this.Party.Count + 1];
		bool flag = false;
		for (int i = 0; i < this.Party.Count; i++)
		{
			if (this.Party[i] != null)
			{
				bool flag2 = false;
				bool flag3 = false;
				for (int j = 0; j < this.Party[i].Abilities.Count; j++)
				{
					if (this.Party[i].Abilities[j] == Ability.Stealth)
					{
						flag2 = true;
					}
					if (this.Party[i].Abilities[j] == Ability.Taunt)
					{
						flag3 = true;
					}
				}
				if (flag3 && !flag2)
				{
					if (!flag)
					{
						flag = true;
						for (int k = 0; k < i; k++)
						{
							array[k] = false;
						}
					}
					array[i] = true;
				}
				else if (!flag2 && !flag)
				{
					array[i] = true;
				}
			}
		}
		if (!flag && !Alpha.Player.RealPlayer.HomeInvasionTutorialEnabled)
		{
			array[array.Length - 1] = true;
		}
		return array;
	}

	public IUnit GetRandomTarget(Func<IUnit, bool> filter = null)
	{
		List<IUnit> list = new List<IUnit>();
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
