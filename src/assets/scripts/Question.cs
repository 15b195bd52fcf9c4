/// <summary>
/// A question a faction brings to the dictator: its text and the two answers
/// </summary>
public class Question
{
    public enum Types
    {
        Audience,
        Plot
    }

    public int Id;
    public string Text;
    public int FactionId;
    public Types Type;
    public Answer Positive;
    public Answer Negative;
}
