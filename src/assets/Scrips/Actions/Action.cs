using UnityEngine;

namespace Alpha
{
	/**
	 * @brief Base of every action (cocos2d style).
	 * An action is started on its target, then driven with its progress
	 * until it is done, then stopped. Actions are run by the ActionManager
	 * (SceneController.Instance.ActionManager) through IActionTarget.RunAction.
	 */
	public abstract class Action
	{
		protected IActionTarget _target;
		private int _tag = -1;

		public int Tag
		{
			get { return _tag; }
			set { _tag = value; }
		}

		public virtual bool IsDone
		{ get { return true; } }

		internal virtual void Start(IActionTarget target)
		{
			_target = target;
		}

		internal virtual void Stop()
		{
		}

		/** Advances the action by dt seconds (called once a frame by the manager). */
		internal virtual void Step(float dt)
		{
		}

		/** Applies the action at the given progress: 0 is the start, 1 the end (eases may go beyond). */
		internal virtual void Update(float f)
		{
		}
	}


	/**
	 * @brief Action with a known duration: it can be put into sequences, unions and repeats.
	 */
	public abstract class ActionFiniteTime : Action
	{
		private float _duration;

		protected ActionFiniteTime(float duration)
		{
			_duration = duration < 0.0f ? 0.0f : duration;
		}

		public float Duration
		{
			get { return _duration; }
			protected set { _duration = value < 0.0f ? 0.0f : value; }
		}
	}


	/**
	 * @brief Action that runs over its duration: its Update gets the plain progress 0..1.
	 */
	public abstract class ActionInterval : ActionFiniteTime
	{
		// Frames of 1/30 s do not always add up to the exact duration.
		private const float TimeEpsilon = 1e-5f;

		private float _elapsed;

		protected ActionInterval(float duration) : base(duration)
		{
		}

		internal float Elapsed
		{ get { return _elapsed; } }

		public override bool IsDone
		{ get { return _elapsed >= Duration - TimeEpsilon; } }

		internal override void Start(IActionTarget target)
		{
			base.Start(target);
			_elapsed = 0.0f;
		}

		internal override void Step(float dt)
		{
			_elapsed += dt;
			float f = IsDone ? 1.0f : Mathf.Clamp01(_elapsed / Duration);
			Update(f);
		}
	}


	/**
	 * @brief Action that happens at once.
	 */
	public abstract class ActionInstant : ActionFiniteTime
	{
		private bool _done;

		protected ActionInstant() : base(0.0f)
		{
		}

		public override bool IsDone
		{ get { return _done; } }

		internal override void Start(IActionTarget target)
		{
			base.Start(target);
			_done = false;
		}

		internal override void Step(float dt)
		{
			Update(1.0f);
		}

		internal override void Update(float f)
		{
			if (_done)
				return;
			_done = true;
			Execute();
		}

		/** What the action does, once per start. */
		protected abstract void Execute();
	}
}
