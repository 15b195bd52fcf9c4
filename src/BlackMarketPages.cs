/// <summary>
/// Lists the black market's three pages: goods, waiting and alert.
/// </summary>
public enum BlackMarketPages
{
	Goods,
	Waiting,
	Alert
}
