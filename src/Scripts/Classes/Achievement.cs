using System;
using UnityEngine;

namespace Alpha
{
	/**
	 * @brief Object to store information about player's current achievement progress.  
	 */
	public class Achievement
	{
		private string _id;
		private string _caption;
		private string _description;
		private int _count;
		private string _name;
		private bool _oneSession;
		private int[] _answerIds;
		private SynchronizationState _syncstate;
		private float _percent;

		/**
		 * @brief Initialize object for this achievement.
		 * 
		 * @note ID in Google Play Games and GameCenter should be different. That's why you should call 
		 * 'Achievement(string id)' constructor to declare platform specific ID.
		 */
		public Achievement(string id)
		{
            _id = id;
		}
		
        public Achievement(string name, int count, bool oneSession, params int[] answers)
        {
            _id = uxAssembly.Instance.GetAchievementId(name);
            _caption = string.Format("Ach.{0}.Title", name);
            _description = string.Format("Ach.{0}.Description", name);
            _count = count;
            _name = name;
            _oneSession = oneSession;
            _answerIds = answers;
        }

		/**
		 * @brief Archievement's ID (platform specific). 
		 */
		public string Id
		{ get { return _id; } }

		/**
		 * @brief Achievement's title.  
		 */
		public string Caption
		{
			get { return _caption; }
			set { _caption = value; }
		}

		/**
		 * @brief Achievement's description.  
		 */
		public string Desctiption
		{
			get { return _description; }
			set { _description = value; }
		}

		/**
		 * @brief Amount of points to complete this achievement. 
		 */
		public int Count
		{
			get { return _count; }
			set { _count = value; }
		}

		/**
		 * @brief Achievement's name.  
		 */
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		/**
		 * @brief Setting up achievement to count points in one session only or count in common. 
		 */
		public bool OneSession
		{
			get { return _oneSession; }
			set { _oneSession = value; }
		}

		public int[] AnswerIds
		{ get { return _answerIds; } }

        public bool IsGained
        {
            get { return AchievementProgress.GetData(this) >= Count; }
        }

		/**
		 * @brief Object's synchronization state with server. 
		 */
		public SynchronizationState SynchronizationState
		{
			get { return _syncstate; }
			internal set { _syncstate = value; }
		}
        
        public float PercentComplete
        { get { return _percent; } }
        
        protected internal void SetPercentComplete(float percent, bool raiseEvents=true)
        {
			percent = Mathf.Clamp(percent, 0, 100);
			if (_percent == percent)
				return;
			_percent = percent;

			_syncstate = SynchronizationState.NotSynchronized;
			if (raiseEvents && _percent == 100)
				Player.RealPlayer.OnAchievementComplete(this);
		}
			
		/**
		 * @brief Saving object to data tree node.
		 */
		public void Serialize(DataTreeNode node)
		{
			node.SetFloat("percent", _percent);
			node.SetByte("syncstate", _syncstate == SynchronizationState.Pending ? (byte)0 : (byte)_syncstate);
		}

		/**
		 * @brief Loading object from data tree node.
		 */
		public void Deserialize(DataTreeNode node)
		{
			if (node == null)
				return;
			_percent = node.GetFloat("percent", 0);
			_syncstate = (SynchronizationState)node.GetByte("syncstate", 0);
		}
	}
}
