/// <summary>
/// Builds a fresh set of six factions whose Ids come from the Factions enum order, Police 0 through
/// Mafia 5, matching the faction numbers in CardsLibrary. Oligarchs uses the key name Riches for
/// its text lookup.
/// </summary>
public class FactionsFactory
{
    public enum Factions
    {
        Police,
        Military,
        People,
        Oligarchs,
        RightDefenders,
        Mafia
    }
    
    public static Faction[] CreateForRegion() 
    {
        var factions = new Faction[]
        {
            new Faction((int)Factions.Police,         "Police"),
            new Faction((int)Factions.Military,       "Military"),
            new Faction((int)Factions.People,         "People"),
            new Faction((int)Factions.Oligarchs,      "Riches"),
            new Faction((int)Factions.RightDefenders, "RightDefenders"),
            new Faction((int)Factions.Mafia,          "Mafia")
        };

        return factions;
    }
}
