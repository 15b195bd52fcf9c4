/// <summary>
/// Names the two tabs a black market view can switch between: tyrants and cards.
/// </summary>
public enum BlackMarketTab
{
    Tyrants,
    Cards
}
