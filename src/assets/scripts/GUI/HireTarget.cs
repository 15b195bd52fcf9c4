/// <summary>
/// Whom a region's hire button hires
/// </summary>
public enum HireTarget
{
    Mayor,
    Security
}
