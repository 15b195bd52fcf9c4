/// <summary>
/// Holds faction status names as string constants whose values end in "Icon".
/// </summary>
public static class FactionStatus
{
	public const string Attempt = "AttemptIcon";
	public const string War = "WarIcon";
}
