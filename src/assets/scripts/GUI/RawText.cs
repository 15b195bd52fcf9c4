/// <summary>
/// Numbers of the region management tutorial's steps, among those no other caller uses
/// (TutorialControl.AddStep reads the text "Tutorial.TextNN" and the voice of step NN)
/// </summary>
public static class RawText
{
    public static class BaseTutorial
    {
        public const int AfterBackgroundChoice = 39;
        public const int EnterregionFirstLevel = 40;
        public const int EnterregionFirstPart = 41;
        public const int EnterregionSecondMessage = 42;
        public const int SecurityHint = 43;
        public const int MayorHint = 47;
    }
}
