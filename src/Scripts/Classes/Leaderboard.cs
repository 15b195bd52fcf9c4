using System;
using UnityEngine;

namespace Alpha
{
	/**
	 * @brief Object to store information about player's leaderboard progress.  
	 */
	public class Leaderboard
	{
		private string _id;
		private string _caption;
		private long _score;
		private SynchronizationState _syncstate;
		
		/**
		 * @brief Initialize object for this leaderboard.
		 * 
		 * @note ID in Google Play Games and GameCenter should be different. 
		 * @note That's why you should call 'Leaderboard(string id)' constructor to declare platform specific ID.
		 */
		public Leaderboard(string id)
		{
			_id = id;
		}
		
		/**
		 * @brief Leaderboard's ID (platform specific). 
		 */
		public string Id
		{ get { return _id; } }

		/**
		 * @brief Leaderboard's title.  
		 */
		public string Caption
		{
			get { return _caption; }
			set { _caption = value; }
		}

		/**
		 * @brief Current up to time score value.  
		 */
		public long Score
		{ 
			get { return _score; }
		}
		
		/**
		 * @brief Object's synchronization state with server. 
		 */
		public SynchronizationState SynchronizationState
		{
			get { return _syncstate; }
			internal set { _syncstate = value; }
		}
        
        protected internal void SetScore(long score)
        {
			if (_score == score)
				return;
			_score = score;
			
			_syncstate = SynchronizationState.NotSynchronized;
		}
			
		/**
		 * @brief Saving object to data tree node.
		 */
		public void Serialize(DataTreeNode node)
		{
			node.SetInt64("score", _score);
			node.SetByte("syncstate", _syncstate == SynchronizationState.Pending ? (byte)0 : (byte)_syncstate);
		}

		/**
		 * @brief Loading object from data tree node.
		 */
		public void Deserialize(DataTreeNode node)
		{
			if (node == null)
				return;
			_score = node.GetInt64("score", 0);
			_syncstate = (SynchronizationState)node.GetByte("syncstate", 0);
		}
	}
}
