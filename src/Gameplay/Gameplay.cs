
/// <summary>
/// String keys naming achievements, kept as constants. Each value spells exactly the same text as
/// its field name. Because they are const, their values are copied into calling code when it is
/// compiled, so an assembly that uses them keeps the old text after a value changes until that
/// assembly is rebuilt. Renaming a value changes the key callers pass, while renaming only the
/// field leaves the stored text as before.
/// </summary>
public static class Achievements
{
    public const string Favorite = "Favorite";
    public const string Mediator = "Mediator";
    public const string Tyrant = "Tyrant";
    public const string Visionary = "Visionary";
    public const string Righteous = "Righteous";
    public const string Straight = "Straight";
    public const string Oligarch = "Oligarch";
    public const string Militaristic = "Militaristic";
    public const string Freedom = "Freedom";
    public const string Risk = "Risk";
    public const string RichMan = "RichMan";
    public const string GoodBadCop = "GoodBadCop";
    public const string Overbudget = "Overbudget";
    public const string Unyielding = "Unyielding";
    public const string Monarch = "Monarch";
    public const string Anarchist = "Anarchist";
    public const string Patriot = "Patriot";
    public const string Fabulously = "Fabulously";
    public const string Conqueror = "Conqueror";
    public const string Brain = "Brain";
    public const string Performer = "Performer";
    public const string Adored = "Adored";
    public const string Castro = "Castro";
    public const string Untouchable = "Untouchable";
    public const string TrueLeader = "TrueLeader";
    public const string Victory = "Victory";
    public const string StoneWall = "StoneWall";
    public const string Punisher = "Punisher";
    public const string OilKing = "OilKing";
    public const string Armageddon = "Armageddon";
    public const string BlackGold = "BlackGold";
    public const string TexasTee = "TexasTee";
    public const string Invader = "Invader";
    public const string Willpower = "Willpower";
    public const string Manowner = "Manowner";
    public const string Journalist = "Journalist";
    public const string LuckyOne = "LuckyOne";
    public const string Researcher = "Researcher";
    public const string Leader = "Leader";
    public const string Starkeeper = "Starkeeper";
    public const string Commander = "Commander";
    public const string Backer = "Backer";
}
