using System;

/// <summary>
/// The icons a map region shows over it
/// </summary>
[Flags]
public enum MapRegionIcons
{
	None = 0,
	War = 1,
	Cataclysm = 2,
	Plague = 4,

	Revolts = War,
	Disasters = Cataclysm,
	Epidemics = Plague
}

/// <summary>
/// The pin a map region shows
/// </summary>
public enum MapRegionPins
{
	None,
	Info,
	Notification,
	Danger
}
