/*
 * Stands in for the service where it is not available: it reports itself as unsupported and
 * unauthenticated, and authentication and native setup do nothing. Every request answers at once
 * with failure and null data, so the caller's callback still runs.
 */
using UnityEngine;

namespace Alpha.Bindings
{
    public class GameCenter_NA : GameCenter
    {
        #region Implementation

        public GameCenter_NA()
        { }

        public override void Authenticate()
        { }

        public override bool IsAuthenticated
        { get { return false; } }

        public override bool IsSupported
        { get { return false; } }

        protected override void CreateNativeInstance()
        { }

        protected override void DestroyNativeInstance()
        { }

        public override void RequestPlayerScore(string leaderboardId, RequestPlayerScoreDelegate callback)
        {
			// The callback runs before this method returns, with succeeded false and a null score.
			if (callback != null)
				callback(false, null);
        }

        public override void SubmitPlayerScore(string leaderboardId, long score, SubmittingDelegate callback)
        {
			if (callback != null)
				callback(false);
        }

        public override void RequestPlayerAchievements(RequestPlayerAchievementsDelegate callback)
        {
			if (callback != null)
				callback(false, null);
        }

        public override void SubmitPlayerAchievements(GameCenterAchievement[] achievements, SubmittingDelegate callback)
        {
			if (callback != null)
				callback(false);
        }

        #endregion
    }
}
