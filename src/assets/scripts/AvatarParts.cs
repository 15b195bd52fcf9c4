/*
 * Stores part names for three avatar slots as static string arrays, top, center and bottom, each
 * split into three groups by blank lines.
 */
using UnityEngine;

public static class AvatarParts
{
    /// <summary>
    /// 35 names; readonly fixes only the array reference, so its entries can still be changed at
    /// run time.
    /// </summary>
    public static readonly string[] Top = new string[]
    {
        "Hair_Abdula", "Hair_Castro", "Hair_Ceausescu", "Hair_Chavez",
        "Hair_Gingerbeard", "Hair_Mao", "Hair_Mussolini", "Hair_Pinochet",
        "Hair_Rebel", "Hair_Stalin", "Hair_Tramp",
		
        "Hair_Bat", "Hair_Darth", "Hair_Tiara", "Hair_Conchita", "Hair_Dandy",
        "Hair_Ice", "Hair_Merkel", "Hair_Zulu",
		
        "Hair_01", "Hair_02", "Hair_03", "Hair_04",
        "Hair_05", "Hair_06", "Hair_07", "Hair_08",
        "Hair_09", "Hair_10", "Hair_11", "Hair_12",
        "Hair_13", "Hair_14", "Hair_15", "Hair_16"
    };

    /// <summary>
    /// 26 names, fewer than Top or Bottom, so an index taken for those arrays may be out of range
    /// here; the numbered group is not in numeric order, so position, not the number in the name,
    /// decides which name an index picks.
    /// </summary>
    public static readonly string[] Center = new string[]
    {
        "Eye_Abdula", "Eye_Castro", "Eye_Ceausescu", "Eye_Gingerbeard",
        "Eye_Gingerbeard_2", "Eye_Mao", "Eye_Pinochet", "Eye_Swag",
        "Eye_Swag_2", "Eye_Tramp",
		
        "Eye_Darth", "Eye_Conchita", "Eye_Dandy", "Eye_Ice", "Eye_Merkel", "Eye_Zulu",
		
        "Eye_01", "Eye_02", "Eye_03", "Eye_Bat", "Eye_Krang", "Eye_05", "Eye_06", "Eye_07", "Eye_08", "Eye_04"
    };

    /// <summary>
    /// 29 names, in groups of 11, 6 and 12.
    /// </summary>
    public static readonly string[] Bottom = new string[]
    {
        "Bottom_Abdula", "Bottom_Castro", "Bottom_Ceausescu",
        "Bottom_Chavez", "Bottom_Gang", "Bottom_Gingerbeard",
        "Bottom_Gingerbeard_2",	"Bottom_Mao",
        "Bottom_Mussolini", "Bottom_Pinochet", "Bottom_Stalin",
		
        "Bottom_Darth", "Bottom_Trump", "Bottom_Conchita", "Bottom_Dandy", "Bottom_Merkel", "Bottom_Zulu",
		
        "Bottom_01", "Bottom_02", "Bottom_03", "Bottom_04", "Bottom_05", "Bottom_06", "Bottom_07", "Bottom_08", "Bottom_09", "Bottom_10", "Bottom_11", "Bottom_12"
    };
}
