/*
 * Keeps declared leaderboards keyed by exact ID, raises their stored score only upward, and saves
 * or loads them through data tree nodes. Each accepted score sets a modified flag that Serialize
 * and Deserialize clear. Declaration is refused while synchronization is in progress or when the
 * ID is already present.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Alpha
{
    public class LeaderboardsCollection
    {
		public bool IsInProgress
		{ get { return _inProgress; } }
			
		public bool IsModified
		{ get { return _isModified; } }
        
        protected internal LeaderboardsCollection()
        {
        }
        
        /// <summary>
        /// Matches the exact key only, with no fallback ID lookup as the achievements collection
        /// has.
        /// </summary>
        public Leaderboard FindLeaderboard(string id)
        {
			Leaderboard lb = null;
			_leaderboards.TryGetValue(id, out lb);
			return lb;
		}
        
        public void DeclareLeaderboard(Leaderboard lb)
        {
			if (_inProgress)
				throw new Exception("Can't declare leaderboard when synchronization in progress");
			
			var tmp = FindLeaderboard(lb.Id);
			if (tmp != null)
				throw new Exception(string.Format("Leaderboard '{0}' already exists", lb.Id));
				
			_leaderboards.Add(lb.Id, lb);
		}
        
        public void UpdateLeaderboard(string id, long score)
        {
			Leaderboard lb = FindLeaderboard(id);
			if (lb == null)
			{
				Debug.Log(string.Format("Leaderboard '{0}' is not declared", id));
				return;
			}
			UpdateLeaderboard(lb, score);
        }
        
        public void UpdateLeaderboard(Leaderboard lb, long score)
        {
			if (lb == null)
				return;
			// Keeps the best score: 500 then 300 leaves 500 and the modified flag unchanged, and
			// an equal score is ignored too.
			if (score > lb.Score)
			{
				lb.SetScore(score);
				_isModified = true;
			}
		}
        
        internal virtual void Synchronize() 
        {}
        
        public void Serialize(DataTreeNode node)
        {
			foreach (var kp in _leaderboards)
			{
				// Keys containing '.' or '/' become nested nodes through GetNode; Deserialize
				// follows the same path.
				kp.Value.Serialize(node.GetNode(kp.Key, true));
			}
			_isModified = false;
		}
		
        public void Deserialize(DataTreeNode node)
        {
			if (node != null)
			{
				foreach (var kp in _leaderboards)
				{
					// Leaderboards missing from the saved node keep their in-memory score and
					// state.
					kp.Value.Deserialize(node.GetNode(kp.Key, false));
				}
			}
			_isModified = false;
		}

        protected bool _isModified;
		protected bool _inProgress;
		
		protected Dictionary<string, Leaderboard> _leaderboards 
            = new Dictionary<string, Leaderboard>();
    }
}
