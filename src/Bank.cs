/*
 * Multiplies income by 5% per level, rounded to the nearest integer, so level 2 turns 1000 into
 * 1100. Level 0 returns the value unchanged.
 */
using System.IO;
using UnityEngine;

public class Bank : Building
{
	public Bank()
	{
		this.KeyName = "Bank";
	}

	public Bank(BinaryReader reader)
	{
		this.KeyName = "Bank";
		this.Deserialize(reader);
	}

	public override BuildingParam GetInfo(out int count, out string info)
	{
		// Shows the current bonus percentage. The cast truncates the value.
		count = (int)(5f * base.Level);
		info = string.Format("{0}% → {1}%", 5f * base.Level, 5f * (base.Level + 1));
		return BuildingParam.Money;
	}

	public int Income(int value)
	{
		if (base.Level == 0)
		{
			return value;
		}
		return Mathf.RoundToInt(value * (1f + 0.05f * base.Level));
	}
}
