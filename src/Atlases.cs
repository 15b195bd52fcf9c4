/// <summary>
/// Holds the atlas paths as string constants. Each path repeats its folder name as the final
/// segment, e.g. "Atlases/Cards/Cards". Being const, the values are compiled into calling code, so
/// callers must be rebuilt after a change.
/// </summary>
public static class Atlases
{
    public const string MainMenu = "Atlases/MainMenu/MainMenu";
    public const string Gameplay = "Atlases/Gameplay/Gameplay";
    public const string Dialogs = "Atlases/Dialogs/Dialogs";
    public const string PromotionDialogs = "Atlases/PromotionDialogs/PromotionDialogs";
    public const string Cards = "Atlases/Cards/Cards";
    public const string CardsBig = "Atlases/CardsBig/CardsBig";
    public const string Achievements = "Atlases/Achievements/Achievements";
    public const string Tutorial = "Atlases/Tutorial/Tutorial";
    public const string Free = "Atlases/Free/Free";
    public const string Map = "Atlases/Map/Map";
}
