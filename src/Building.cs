/*
 * Base class for buildings: it keeps a level that cannot become negative, computes upgrade costs
 * that double with each level, and saves only the level. Subclasses write the level first and
 * append their own data after it.
 */
using System.IO;
using UnityEngine;

public class Building : ISerializable
{
	protected const string OIL_DERRICKS = "OilDerricks";

	protected const string BANK = "Bank";

	protected const string JAIL = "Jail";

	protected const string AGITPROP_TOWER = "Agitprop";

	public string KeyName;

	private int _level;

	public int Level
	{
		get
		{
			return this._level;
		}
		set
		{
			// Negative values are ignored, so the level stays as it was.
			if (value >= 0)
			{
				this._level = value;
			}
		}
	}

	public int UpgradeMoneyCost
	{
		get
		{
			// Level 1 costs 500000 and level 3 costs 2000000. Level 0 gives 2^-1, which is 250000.
			return (int)(Mathf.Pow(2f, this.Level - 1) * 500000f);
		}
	}

	public int UpgradeStarsCost
	{
		get
		{
			return (int)(Mathf.Pow(2f, this.Level - 1) * 50f);
		}
	}

	public Building()
	{
	}

	public Building(BinaryReader reader)
	{
		this.Deserialize(reader);
	}

	public virtual BuildingParam GetInfo(out int count, out string info)
	{
		count = 0;
		info = string.Empty;
		return BuildingParam.Time;
	}

	public virtual void Deserialize(BinaryReader reader)
	{
		// Sets the field directly, bypassing the setter's check against negative values.
		this._level = reader.ReadInt32();
	}

	public virtual void Serialize(BinaryWriter writer)
	{
		writer.Write(this._level);
	}
}
