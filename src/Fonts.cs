/// <summary>
/// Holds the paths of two fonts, both under the Fonts folder, as constants.
/// </summary>
public static class Fonts
{
    public const string Rodchenko = "Fonts/Rodchenko";
    public const string MyriadPro = "Fonts/MyriadPro";
}
