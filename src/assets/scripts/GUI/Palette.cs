/*
 * Holds the shared colours of the screens as static readonly fields, built once when the class is
 * first used; they are not const because a Color struct cannot be a C# constant. Color32 takes
 * 0-255 bytes per channel, which Unity converts to 0-1 floats on assignment to Color. Most entries
 * are opaque (alpha 255); the haze, fog and see-through entries carry lower alpha. Nothing here
 * changes after start-up, so callers read the values directly.
 */
using UnityEngine;

/// <summary>
/// The named colours of the game's screens
/// </summary>
public static class Palette {
    /// <summary>
    /// White with zero alpha: a fade to or from it changes only transparency, whereas Color.clear
    /// is black and would darken the colour midway.
    /// </summary>
    public static readonly Color WhiteTransparent = new Color(1f, 1f, 1f, 0f);
    public static readonly Color AlmostBlack = new Color32(34, 30, 31, 255);
    /// <summary>
    /// Alpha 230 of 255 is about 0.9, so whatever lies behind shows through faintly.
    /// </summary>
    public static readonly Color Darkness = new Color32(20, 16, 26, 230);

    public static readonly Color Red = new Color32(218, 37, 29, 255);
    public static readonly Color DarkRed = new Color32(140, 20, 22, 255);
    public static readonly Color HighlightRed = new Color32(255, 72, 60, 255);
    public static readonly Color Orange = new Color32(245, 130, 32, 255);

    public static readonly Color Gold = new Color32(212, 175, 55, 255);
    public static readonly Color LightGold = new Color32(240, 214, 130, 255);
    public static readonly Color FreeYellow = new Color32(255, 212, 0, 255);
    public static readonly Color LightYellow = new Color32(255, 240, 150, 255);

    public static readonly Color MoneyGreen = new Color32(118, 190, 67, 255);
    public static readonly Color LightGreen = new Color32(160, 215, 110, 255);
    public static readonly Color VungleGreen = new Color32(90, 200, 80, 255);
    public static readonly Color PlagueGreen = new Color32(120, 160, 40, 255);
    public static readonly Color Millitary = new Color32(86, 100, 60, 255);

    public static readonly Color Teal = new Color32(0, 150, 150, 255);
    public static readonly Color DarkTeal = new Color32(0, 95, 100, 255);
    public static readonly Color LightTeal = new Color32(110, 200, 200, 255);

    public static readonly Color ButtonsBlue = new Color32(80, 160, 220, 255);
    public static readonly Color Facebook = new Color32(59, 89, 152, 255);
    public static readonly Color RankBlue = new Color32(60, 110, 200, 255);
    public static readonly Color RankGreen = new Color32(70, 170, 90, 255);
    public static readonly Color SecurityButton = new Color32(150, 110, 200, 255);
    public static readonly Color Invade = new Color32(190, 50, 40, 255);
    public static readonly Color Leader = new Color32(255, 200, 60, 255);
    public static readonly Color Rate = new Color32(255, 180, 40, 255);

    public static readonly Color Gray = new Color32(128, 128, 128, 255);
    public static readonly Color ButtonsGray = new Color32(200, 200, 200, 255);
    public static readonly Color LightGray = new Color32(211, 211, 211, 255);
    public static readonly Color MiddleGray = new Color32(150, 150, 150, 255);
    public static readonly Color SoftGray = new Color32(110, 110, 110, 255);
    public static readonly Color SoftBrown = new Color32(150, 120, 90, 255);
    public static readonly Color InactiveMayor = new Color32(170, 160, 180, 255);

    /// <summary>
    /// Alpha 200 is about 0.78, so the fog stays translucent.
    /// </summary>
    public static readonly Color Fog = new Color32(180, 190, 200, 200);
    public static readonly Color PlagueFog = new Color32(130, 160, 60, 200);

    /// <summary>
    /// Same bytes as Red, but a separate field, so either can be changed without touching the
    /// other.
    /// </summary>
    public static readonly Color AttackIcon = new Color32(218, 37, 29, 255);
    /// <summary>
    /// Same bytes as MoneyGreen, kept apart in the same way.
    /// </summary>
    public static readonly Color HealthIcon = new Color32(118, 190, 67, 255);

    /// <summary>
    /// Every channel falls from one entry to the next, so index 0 is the lightest of the six and
    /// index 5 the darkest.
    /// </summary>
    public static readonly Color[] SkinColors = {
        new Color32(255, 224, 189, 255),
        new Color32(241, 194, 125, 255),
        new Color32(224, 172, 105, 255),
        new Color32(198, 134, 66, 255),
        new Color32(141, 85, 36, 255),
        new Color32(92, 56, 30, 255)
    };
}
