/*
 * Runs a turn counter that, once it reaches a level-dependent threshold, raises the reputation of
 * randomly chosen factions in a region and then starts counting again. Higher levels shorten the
 * wait and raise more points. GetInfo describes the next upgrade: turns below level 3, reputation
 * from level 3 on. The counter is saved after the base level, so Deserialize must read in the same
 * order.
 */
using Alpha;
using System;
using System.IO;
using UnityEngine;

public class AgitpropTower : Building
{
	private int _progress;

	public AgitpropTower()
	{
		this.KeyName = "Agitprop";
	}

	public AgitpropTower(BinaryReader reader)
	{
		this.KeyName = "Agitprop";
		this.Deserialize(reader);
	}

	public override BuildingParam GetInfo(out int count, out string info)
	{
		if (base.Level < 3)
		{
			// Level 1 gives count 3 and "3 → 2": the wait in turns before and after upgrading.
			count = 4 - base.Level;
			info = string.Format("{0} → {1} {2}", 4 - base.Level, 3 - base.Level, LangLibrary.GetNumeral(3 - base.Level, "Building.Turn"));
			return BuildingParam.Time;
		}
		count = base.Level - 2;
		info = string.Format("{0} → {1} {2}", base.Level - 2, base.Level - 1, LangLibrary.GetNumeral(base.Level - 1, "Building.Cross"));
		return BuildingParam.Reputation;
	}

	public void Agitate(Region region)
	{
		// An unbuilt tower keeps no partial progress, so the count restarts from zero once it is
		// built.
		if (base.Level <= 0)
		{
			this._progress = 0;
			return;
		}
		this._progress++;
		// Level 1 waits 3 calls and level 2 waits 2. From level 3 on, the clamp makes it fire on
		// every call.
		int turnsNeeded = 4 - base.Level;
		if (turnsNeeded < 1)
		{
			turnsNeeded = 1;
		}
		if (this._progress >= turnsNeeded)
		{
			this._progress = 0;
			// Raises one point up to level 3 and Level - 2 points above it, so level 5 gives 3.
			int raised = base.Level - 2;
			if (raised < 1)
			{
				raised = 1;
			}
			for (int i = 0; i < raised; i++)
			{
				// Draws an index from 0 to 5, so Factions needs at least six entries. The same
				// faction can be picked more than once.
				region.Factions[Help.Random.Next(6)].Reputation++;
			}
		}
	}

	public override void Serialize(BinaryWriter writer)
	{
		base.Serialize(writer);
		writer.Write(this._progress);
	}

	public override void Deserialize(BinaryReader reader)
	{
		base.Deserialize(reader);
		this._progress = reader.ReadInt32();
	}
}
