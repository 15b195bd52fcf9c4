namespace ApplicationLogic
{
	/// <summary>
	/// Raised by Alpha.Player (event AchievementComplete) when an achievement reaches 100%.
	/// </summary>
	public delegate void AchievementCompleteDelegate(Alpha.Achievement achievement);
}
