using UnityEngine;

namespace Alpha
{
	/**
	 * @brief Runs its actions one after another on the same target.
	 * Every action is started when its turn comes and finished (updated to 1, stopped)
	 * when its time is over, so each one runs once and in order, whatever the progress
	 * an outer ease gives.
	 */
	public class ActionSequence : ActionInterval
	{
		private ActionFiniteTime[] _actions;
		private float[] _starts;
		private int _current = -1;

		public ActionSequence(params ActionFiniteTime[] actions) : base(TotalDuration(actions))
		{
			_actions = actions ?? new ActionFiniteTime[0];
			_starts = new float[_actions.Length];
			float time = 0.0f;
			for (int i = 0; i < _actions.Length; i++)
			{
				_starts[i] = time;
				time += _actions[i].Duration;
			}
		}

		private static float TotalDuration(ActionFiniteTime[] actions)
		{
			float time = 0.0f;
			if (actions != null)
			{
				for (int i = 0; i < actions.Length; i++)
					time += actions[i].Duration;
			}
			return time;
		}

		internal override void Start(IActionTarget target)
		{
			base.Start(target);
			_current = -1;
		}

		internal override void Stop()
		{
			if (_current >= 0)
				_actions[_current].Stop();
			_current = -1;
			base.Stop();
		}

		internal override void Update(float f)
		{
			if (_actions.Length == 0)
				return;

			float time = f * Duration;
			int last = _actions.Length - 1;

			if (_current < 0)
				StartAction(0);

			// Finish the actions whose time is over and start the next ones.
			while (_current < last && (f >= 1.0f || time >= _starts[_current] + _actions[_current].Duration))
			{
				ActionFiniteTime done = _actions[_current];
				done.Update(1.0f);
				if (_current < 0)
					return; // stopped from a callback
				done.Stop();
				StartAction(_current + 1);
			}

			ActionFiniteTime action = _actions[_current];
			float local;
			if (action.Duration <= 0.0f || (f == 1.0f && _current == last))
				local = 1.0f;
			else
				local = (time - _starts[_current]) / action.Duration;

			// Only the first action may see an ease going below 0, only the last one above 1.
			if (_current > 0 && local < 0.0f)
				local = 0.0f;
			if (_current < last && local > 1.0f)
				local = 1.0f;

			action.Update(local);
		}

		private void StartAction(int index)
		{
			_current = index;
			_actions[index].Start(_target);
		}
	}


	/**
	 * @brief Runs its actions together on the same target; it lasts as long as the longest one.
	 */
	public class ActionUnion : ActionInterval
	{
		private ActionFiniteTime[] _actions;
		private bool _running;

		public ActionUnion(params ActionFiniteTime[] actions) : base(LongestDuration(actions))
		{
			_actions = actions ?? new ActionFiniteTime[0];
		}

		private static float LongestDuration(ActionFiniteTime[] actions)
		{
			float time = 0.0f;
			if (actions != null)
			{
				for (int i = 0; i < actions.Length; i++)
					time = Mathf.Max(time, actions[i].Duration);
			}
			return time;
		}

		internal override void Start(IActionTarget target)
		{
			base.Start(target);
			_running = true;
			for (int i = 0; i < _actions.Length; i++)
				_actions[i].Start(target);
		}

		internal override void Stop()
		{
			_running = false;
			for (int i = 0; i < _actions.Length; i++)
				_actions[i].Stop();
			base.Stop();
		}

		internal override void Update(float f)
		{
			float time = f * Duration;
			for (int i = 0; i < _actions.Length && _running; i++)
			{
				ActionFiniteTime action = _actions[i];
				float local;
				if (action.Duration <= 0.0f)
					local = 1.0f;
				else if (action.Duration >= Duration)
					local = f;
				else
					local = Mathf.Min(time / action.Duration, 1.0f);
				action.Update(local);
			}
		}
	}


	/**
	 * @brief Runs an action the given number of times.
	 */
	public class ActionRepeat : ActionInterval
	{
		private ActionFiniteTime _action;
		private int _times;
		private int _count;
		private bool _running;

		public ActionRepeat(ActionFiniteTime action, int times) : base(action.Duration * Mathf.Max(times, 0))
		{
			_action = action;
			_times = Mathf.Max(times, 0);
		}

		internal override void Start(IActionTarget target)
		{
			base.Start(target);
			_count = 0;
			_running = _times > 0;
			if (_running)
				_action.Start(target);
		}

		internal override void Stop()
		{
			if (_running)
				_action.Stop();
			_running = false;
			base.Stop();
		}

		internal override void Update(float f)
		{
			if (!_running)
				return;

			float runs = f >= 1.0f ? _times : f * _times;
			while (_count < _times - 1 && runs >= _count + 1)
			{
				_action.Update(1.0f);
				if (!_running)
					return; // stopped from a callback
				_action.Stop();
				_count++;
				_action.Start(_target);
			}

			float local = runs - _count;
			if (_count < _times - 1 && local > 1.0f)
				local = 1.0f;
			_action.Update(local);
		}
	}


	/**
	 * @brief Runs an action again and again until it is stopped.
	 */
	public class ActionRepeatForever : Action
	{
		private ActionInterval _action;
		private bool _running;

		public ActionRepeatForever(ActionInterval action)
		{
			_action = action;
		}

		public override bool IsDone
		{ get { return false; } }

		internal override void Start(IActionTarget target)
		{
			base.Start(target);
			_running = true;
			_action.Start(target);
		}

		internal override void Stop()
		{
			_running = false;
			_action.Stop();
			base.Stop();
		}

		internal override void Step(float dt)
		{
			_action.Step(dt);
			while (_running && _action.IsDone)
			{
				float over = _action.Elapsed - _action.Duration;
				_action.Stop();
				_action.Start(_target);
				if (_action.Duration <= 0.0f || over <= 0.0f)
					break;
				_action.Step(over);
			}
		}
	}


	/**
	 * @brief Does nothing for its duration (a pause in a sequence).
	 */
	public class ActionDelay : ActionInterval
	{
		public ActionDelay(float duration) : base(duration)
		{
		}
	}
}
