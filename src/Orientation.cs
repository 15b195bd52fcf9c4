/// <summary>
/// Direction in which a StackPanel lays out its children.
/// </summary>
public enum Orientation
{
    /// <summary>
    /// Horizontal is the enum's zero and therefore its default value.
    /// </summary>
    Horizontal,
    Vertical
}
