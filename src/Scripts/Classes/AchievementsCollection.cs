/*
 * Keeps declared achievements keyed by ID, raises their progress when answer events arrive, and
 * saves or loads their state through data tree nodes. The constructor subscribes to answer events,
 * and each event walks every achievement and adds one step per matching answer ID.
 * UpdateAchievement only raises a percentage, never lowers it, and sets a modified flag that
 * Serialize and Deserialize clear. Declaration is refused while synchronization is in progress or
 * when the ID is already present.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Alpha
{
    public class AchievementsCollection
    {
		public bool IsInProgress
		{ get { return _inProgress; } }
			
		public bool IsModified
		{ get { return _isModified; } }

		public Dictionary<string, Achievement> All
		{
			get 
			{ 
				// While the dictionary stays empty, every read of All calls Help.LoadAchievements
				// again.
				if (_achievements.Count == 0)
					Help.LoadAchievements(); 
				return _achievements; 
			}
		}
        
        protected internal AchievementsCollection()
        {
            Events.Instance.AddListener<AnswerEvent>(OnAnswerEvent);
        }

        private void OnAnswerEvent(AnswerEvent e)
        {
            foreach (var ach_info in All.Values)
            {
                if (ach_info.AnswerIds == null)
                    continue;

                // An answer ID listed twice in one achievement increments it twice for a single
                // event.
                foreach (var id in ach_info.AnswerIds)
                {
                    if (id == e.AnswerId)
                    {
                        AchievementProgress.IncreaseBy(ach_info, 1);
                    }
                }
            }
        }
        
        public Achievement FindAchievement(string id)
        {
			Achievement achv = null;
			_achievements.TryGetValue(id, out achv);
			// When the direct key lookup misses, retries with the ID that GetAchievementId returns
			// for the given string.
			if (achv == null)
				_achievements.TryGetValue(uxAssembly.Instance.GetAchievementId(id), out achv);
			return achv;
		}
        
        public void DeclareAchievement(Achievement achv)
        {
			if (_inProgress)
				throw new Exception("Can't declare achievement when synchronization in progress");
			
			var tmp = FindAchievement(achv.Id);
			if (tmp != null)
				throw new Exception(string.Format("Achievement '{0}' already exists", achv.Id));
				
			_achievements.Add(achv.Id, achv);
		}
        
        public void UpdateAchievement(string id, float percent, bool raiseEvents=true)
        {
			Achievement achv = FindAchievement(id);
            if (achv == null)
            {
                Debug.Log(string.Format("Achievement '{0}' is not declared", id));
                return;
            }
            UpdateAchievement(achv, percent, raiseEvents);
        }
        
        public void UpdateAchievement(Achievement achv, float percent, bool raiseEvents=true)
        {
			if (achv == null)
				return;
			// Clamping before the comparison turns 150 into 100; once 100 is stored, no update
			// passes, and a lower value such as 40 after 60 is ignored.
			percent = Mathf.Clamp(percent, 0, 100);
			if (achv.PercentComplete < percent)
			{
				achv.SetPercentComplete(percent, raiseEvents);
				_isModified = true;
			}
		}
        
        internal virtual void Synchronize() 
        {}
        
        public void Serialize(DataTreeNode node)
        {
			foreach (var kp in _achievements)
			{
				// GetNode splits keys on '.' or '/', so an ID such as "a.b" is stored as nested
				// nodes; Deserialize uses the same path, so the two match.
				kp.Value.Serialize(node.GetNode(kp.Key, true));
			}
			_isModified = false;
		}
		
        public void Deserialize(DataTreeNode node)
        {
			if (node != null)
			{
				foreach (var kp in _achievements)
				{
					// Achievements without a saved node keep their current values, because
					// Achievement.Deserialize returns on a null node.
					kp.Value.Deserialize(node.GetNode(kp.Key, false));
				}
			}
			_isModified = false;
		}

        protected bool _isModified;
		protected bool _inProgress;
		
		protected Dictionary<string, Achievement> _achievements 
            = new Dictionary<string, Achievement>();
    }
}
