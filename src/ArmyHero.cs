/*
 * Represents an army's hero as a unit with hit points, attack fixed at 0 and no shield. Setting HP
 * or Active updates the attached view when one exists. Death only runs the OnDeath callback, and
 * the hero's state is saved as a single HP value under the army's prefix.
 */
using Alpha;
using System;
using UnityEngine;

public class ArmyHero : IUnit
{
	private int _hp;
	private bool _active;
	private ArmyHeroView _view;

	public Action OnDeath;

	public bool IsPlayer;

	public Army Army { get; set; }

	public int ATK
	{
		get
		{
			return 0;
		}
	}

	public int HP
	{
		get
		{
			return this._hp;
		}
		set
		{
			this._hp = value;
			if (this._view != null)
			{
				// The constructor sets HP before any view exists, so the label is first filled
				// when the view loads.
				this._view.HpText.Text = this._hp.ToString();
			}
		}
	}

	public bool HaveShield
	{
		get
		{
			return false;
		}
	}

	public bool Active
	{
		get
		{
			return this._active;
		}
		set
		{
			this._active = value;
			if (this._view != null)
			{
				// Fades the outline fully in or out over 0.3 when the hero is activated or
				// deactivated.
				this._view.Stroke.RunAction(new ActionOpacityTo(value ? 1 : 0, 0.3f));
			}
		}
	}

	public KGUI View
	{
		get
		{
			return this._view;
		}
		set
		{
			// The explicit cast throws if the value is not an ArmyHeroView.
			this._view = (ArmyHeroView)value;
		}
	}

	public ArmyHero(bool player, int hp)
	{
		this.IsPlayer = player;
		this.HP = hp;
	}

	public ArmyHeroView CreateView(Region region = null)
	{
		ArmyHeroView armyHeroView = new GameObject("Hero").AddComponent<ArmyHeroView>();
		// Load runs before _view is assigned, so HP changes made during Load do not update the
		// view.
		armyHeroView.Load(this, region);
		this._view = armyHeroView;
		return armyHeroView;
	}

	public void Destroy(Army enemy)
	{
		// The enemy argument is not used. Death only runs the callback.
		if (this.OnDeath != null)
		{
			this.OnDeath();
		}
	}

	public ArmyHero Clone(Army newArmy)
	{
		// Copies only HP. The view and the OnDeath callback are not carried over to the clone.
		return new ArmyHero(newArmy.IsPlayer, this.HP)
		{
			Army = newArmy
		};
	}

	public void SaveState(GameSession session, string prefix)
	{
		session.AddValue(prefix + "HeroHP", this.HP);
	}

	public void LoadState(GameSession session, string prefix)
	{
		this.HP = (int)session.StateValues[prefix + "HeroHP"].Value;
	}
}
