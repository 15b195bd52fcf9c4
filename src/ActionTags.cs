/// <summary>
/// Tags of the quest controls' actions, to stop a running animation before starting it again.
/// </summary>
public enum ActionTags
{
	/// <summary>
	/// Each animation kind needs a tag of its own, so stopping one by tag leaves the other running.
	/// </summary>
	MoveAnimation = 1,
	PulseAnimation = 2
}
