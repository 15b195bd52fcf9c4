/*
 * Holds up to four factions in jail, each for a number of turns that depends on the level. Update
 * counts down every jailed faction's sentence and drops it once its count goes below zero.
 * CheckJailedFactions frees random factions whenever more are held than the level allows. The
 * jailed ids are saved after the base level as a count followed by the ids.
 */
using Alpha;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class Jail : Building
{
	private List<int> _jailedFactions = new List<int>();

	private int _jailedTime
	{
		get
		{
			// Six turns up to level 4, then 2 + Level, so level 5 gives 7.
			return (base.Level > 4) ? (2 + base.Level) : 6;
		}
	}

	private int _jailSize
	{
		get
		{
			// Capacity equals the level up to 4 and stays at 4 above it.
			return (base.Level > 4) ? 4 : base.Level;
		}
	}

	public Jail()
	{
		this.KeyName = "Jail";
	}

	public Jail(BinaryReader reader)
	{
		this.KeyName = "Jail";
		this.Deserialize(reader);
	}

	public override BuildingParam GetInfo(out int count, out string info)
	{
		// Below level 4 an upgrade adds a cell. From level 4 on it adds a turn of sentence, so
		// level 4 shows "6 → 7".
		if (base.Level < 4)
		{
			count = base.Level;
			info = string.Format("{0} → {1} {2}", base.Level, base.Level + 1, LangLibrary.GetNumeral(base.Level + 1, "Building.Jail"));
			return BuildingParam.Jail;
		}
		count = 2 + base.Level;
		info = string.Format("{0} → {1} {2}", count, count + 1, LangLibrary.GetNumeral(count + 1, "Building.Turn"));
		return BuildingParam.Time;
	}

	public void Update(Region region)
	{
		// With no level and factions still held, the countdown is skipped and they stay jailed.
		if (base.Level <= 0 && this._jailedFactions.Count > 0)
		{
			return;
		}
		int i = 0;
		while (i < this._jailedFactions.Count)
		{
			region.Factions[this._jailedFactions[i]].Jailed--;
			// A faction is removed only after its counter drops below zero, so it stays listed for
			// one Update more than its starting count. The index advances only when nothing was
			// removed.
			if (region.Factions[this._jailedFactions[i]].Jailed < 0)
			{
				this._jailedFactions.RemoveAt(i);
			}
			else
			{
				i++;
			}
		}
	}

	public bool IsLeftFreeWard()
	{
		return this._jailedFactions.Count < this._jailSize;
	}

	public bool JailFaction(Faction faction)
	{
		// Returns false and changes nothing when all cells are full.
		if (!this.IsLeftFreeWard())
		{
			return false;
		}
		this._jailedFactions.Add(faction.Id);
		faction.SetJailed(this._jailedTime);
		// Each successful jailing adds to the player's total and the "Punisher" achievement.
		Alpha.Player.RealPlayer.TotalJails++;
		AchievementProgress.IncreaseBy(Alpha.Player.RealPlayer.Achievements.FindAchievement("Punisher"), 1);
		return true;
	}

	public void CheckJailedFactions(Region region)
	{
		// Frees random factions until no more than Level remain; each freed faction has Jailed
		// cleared and Reputation set to 7. Above level 4 capacity stays at 4, so nothing is freed.
		while (this._jailedFactions.Count > base.Level)
		{
			int index = Help.Random.Next(this._jailedFactions.Count);
			int faction = this._jailedFactions[index];
			this._jailedFactions.RemoveAt(index);
			region.Factions[faction].Jailed = 0;
			region.Factions[faction].Reputation = 7;
		}
	}

	public override void Serialize(BinaryWriter writer)
	{
		base.Serialize(writer);
		writer.Write(this._jailedFactions.Count);
		for (int i = 0; i < this._jailedFactions.Count; i++)
		{
			writer.Write(this._jailedFactions[i]);
		}
	}

	public override void Deserialize(BinaryReader reader)
	{
		base.Deserialize(reader);
		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			// Appends to the list. The reader constructor starts with an empty one.
			this._jailedFactions.Add(reader.ReadInt32());
		}
	}
}
