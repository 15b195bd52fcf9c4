/*
 * A building whose yield is its level times 50000; both constructors set the same key name, and
 * the reader one then loads saved state.
 */
using System.IO;

public class OilDerrick : Building
{
	public OilDerrick()
	{
		this.KeyName = "OilDerricks";
	}

	public OilDerrick(BinaryReader reader)
	{
		this.KeyName = "OilDerricks";
		this.Deserialize(reader);
	}

	public override BuildingParam GetInfo(out int count, out string info)
	{
		count = base.Level * 50000;
		// Shows the yield now and after one more level, e.g. level 2 gives 100000 → 150000.
		info = string.Format("{0} → {1}", Help.FormatMoney(base.Level * 50000), Help.FormatMoney((base.Level + 1) * 50000));
		return BuildingParam.Money;
	}

	public int Mine()
	{
		return base.Level * 50000;
	}
}
