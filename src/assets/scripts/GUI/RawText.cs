/// <summary>
/// Numbers of the tutorial's steps (TutorialControl.AddStep reads the text "Tutorial.TextNN" and the voice of step NN)
/// </summary>
public static class RawText
{
    public static class BaseTutorial
    {
        public const int AfterBackgroundChoice = 7;
        public const int EnterregionFirstLevel = 8;
        public const int EnterregionFirstPart = 9;
        public const int EnterregionSecondMessage = 10;
        public const int SecurityHint = 11;
        public const int MayorHint = 12;
    }
}
