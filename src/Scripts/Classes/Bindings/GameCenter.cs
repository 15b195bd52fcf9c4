/*
 * Defines the data carried by achievement and score requests, and an abstract singleton component
 * for game-service calls. Instance looks for an existing GameCenter in the scene and, if there is
 * none, creates a GameObject with the GameCenter_NA implementation. Awake keeps a first instance
 * across scene loads and rejects later ones. OnDestroy releases the native side and clears the
 * singleton only for the registered instance. Subclasses report sign-in results through
 * OnPlayerAuthenticated, which raises PlayerAuthenticated.
 */
using System;
using UnityEngine;

namespace Alpha.Bindings
{
	public class GameCenterAchievement
    {
		public GameCenterAchievement(string id)
        {
			_id = id;
        }

		public string AchievementId
        { get { return _id; } }

		/// <summary>
		/// Progress is kept between 0 and 1, so completion means reaching 1.
		/// </summary>
		public bool IsCompleted
		{ get { return _progress >= 1; } }
        
        public float Progress
        { 
        	get { return _progress; }
        	// Out-of-range values are clamped: 1.5 becomes 1 and -0.2 becomes 0.
        	set { _progress = Mathf.Clamp(value, 0, 1); }
        }

        private string _id;
        private float _progress;
    }
    
	public class GameCenterScore
    {
		public GameCenterScore(string boardId)
        {
			_boardId = boardId;
        }

		public string BoardId
        { get { return _boardId; } }
        
		public long Score
		{
			get { return _score; }
			set { _score = value; }
		}

		public int Rank
		{
			get { return _rank; }
			set { _rank = value; }
		}

		private string _boardId;
		private long _score;
		private int _rank;
    }
    
    public abstract class GameCenter : uxLib.uxUnityBridgeBehaviour
    {
        public delegate void PlayerAuthenticatedDelegate(bool authenticated);
        public event PlayerAuthenticatedDelegate PlayerAuthenticated;

        public delegate void RequestPlayerScoreDelegate(bool succeeded, GameCenterScore score);
        public delegate void RequestPlayerAchievementsDelegate(bool succeeded, GameCenterAchievement[] achievements);
        public delegate void SubmittingDelegate(bool succeeded);

        public static GameCenter Instance
        {
            get 
            { 
			if (_instance == null)
			{
				_instance = FindObjectOfType<GameCenter>();

				/* If it is still null, create a new instance */
				if (_instance == null)
				{
					GameObject obj = new GameObject("GameCenterWrapper");
					_instance  = obj.AddComponent<GameCenter_NA>();
				}
			}

			return _instance; 
            }
        }
        
        protected override void Awake()
		{
			// This passes while no instance is registered, including for the component added by
			// Instance, because Unity runs Awake inside AddComponent before the field is assigned.
			if (_instance == null)
			{	
				base.Awake();
				DontDestroyOnLoad(gameObject);
			}
			else
			{
				// A second instance removes only itself, then throws to report the misuse.
				Destroy(this);
				throw new UnityException("You're try to make new instance of singleton object. Use Instance method instead");
			}
		}
		
		protected override void OnDestroy()
		{
			// Only the registered singleton tears down native state, so destroying a rejected
			// duplicate leaves the live instance untouched.
			if (_instance == this)
			{
				DestroyNativeInstance();
				_instance = null;
			}
		}
		
		protected void OnPlayerAuthenticated(bool auth)
		{
            // With no handler attached, the authentication result is dropped.
            if (PlayerAuthenticated != null)
                PlayerAuthenticated(auth);
		}

		public abstract void Authenticate();

        public abstract bool IsAuthenticated { get; }

        public abstract bool IsSupported { get; }

        public abstract void RequestPlayerScore(string leaderboardId, RequestPlayerScoreDelegate callback);

        public abstract void SubmitPlayerScore(string leaderboardId, long score, SubmittingDelegate callback);

        public abstract void RequestPlayerAchievements(RequestPlayerAchievementsDelegate callback);

        public abstract void SubmitPlayerAchievements(GameCenterAchievement[] achievements, SubmittingDelegate callback);

        private static GameCenter _instance;
    }
}
