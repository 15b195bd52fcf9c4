/// <summary>
/// Structure contains data about answer to card event
/// </summary>

public struct Answer
{
    public string Text;
    public int Cost;
    public string Mark;
    public int[] Reputation;
};
