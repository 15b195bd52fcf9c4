namespace Alpha
{
	/**
	 * @brief State of an achievement's or a leaderboard's progress against the game center server.
	 * NotSynchronized is what is saved for a change not yet sent (a pending sending is saved as not synchronized).
	 */
	public enum SynchronizationState : byte
	{
		NotSynchronized = 0,
		Pending = 1,
		Synchronized = 2
	}
}
