/// <summary>
/// iPhone6Plus has the same value as FullHd, so the two compare equal and cannot both be switch
/// cases.
/// </summary>
public enum DeviceFamily
{
	Unknown,
	//Android
	HdReady,	//720
	FullHd,		//1080
	//Apple
	iPhone4,		//960
	iPhone5,		//1136
	iPhone6,	//1334
	iPhone6Plus = FullHd,
	iPad,
	//Windows
	WinWXGA,	//800/1280
	WinWVGA
}
