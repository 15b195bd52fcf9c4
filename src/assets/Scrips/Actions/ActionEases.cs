using UnityEngine;

namespace Alpha
{
	/**
	 * @brief Wraps an action and maps its progress through an easing curve.
	 * The ends stay exact: progress 0 and 1 (and anything outside, from an outer ease) pass as they are.
	 */
	public abstract class ActionEase : ActionInterval
	{
		protected ActionInterval _action;

		protected ActionEase(ActionInterval action) : base(action.Duration)
		{
			_action = action;
		}

		internal override void Start(IActionTarget target)
		{
			base.Start(target);
			_action.Start(target);
		}

		internal override void Stop()
		{
			_action.Stop();
			base.Stop();
		}

		internal override void Update(float f)
		{
			_action.Update(f <= 0.0f || f >= 1.0f ? f : Ease(f));
		}

		protected abstract float Ease(float t);
	}


	public class ActionEaseExponentialIn : ActionEase
	{
		public ActionEaseExponentialIn(ActionInterval action) : base(action)
		{
		}

		protected override float Ease(float t)
		{
			return Mathf.Pow(2.0f, 10.0f * (t - 1.0f));
		}
	}


	public class ActionEaseExponentialOut : ActionEase
	{
		public ActionEaseExponentialOut(ActionInterval action) : base(action)
		{
		}

		protected override float Ease(float t)
		{
			return 1.0f - Mathf.Pow(2.0f, -10.0f * t);
		}
	}


	public class ActionEaseExponentialInOut : ActionEase
	{
		public ActionEaseExponentialInOut(ActionInterval action) : base(action)
		{
		}

		protected override float Ease(float t)
		{
			t *= 2.0f;
			if (t < 1.0f)
				return 0.5f * Mathf.Pow(2.0f, 10.0f * (t - 1.0f));
			return 0.5f * (2.0f - Mathf.Pow(2.0f, -10.0f * (t - 1.0f)));
		}
	}


	public class ActionEaseSinIn : ActionEase
	{
		public ActionEaseSinIn(ActionInterval action) : base(action)
		{
		}

		protected override float Ease(float t)
		{
			return 1.0f - Mathf.Cos(t * Mathf.PI * 0.5f);
		}
	}


	public class ActionEaseSinOut : ActionEase
	{
		public ActionEaseSinOut(ActionInterval action) : base(action)
		{
		}

		protected override float Ease(float t)
		{
			return Mathf.Sin(t * Mathf.PI * 0.5f);
		}
	}


	public class ActionEaseSinInOut : ActionEase
	{
		public ActionEaseSinInOut(ActionInterval action) : base(action)
		{
		}

		protected override float Ease(float t)
		{
			return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1.0f);
		}
	}


	/** Goes back a little (by the overshoot) before moving to the end. */
	public class ActionEaseBackIn : ActionEase
	{
		private float _overshoot;

		public ActionEaseBackIn(ActionInterval action, float overshoot = 1.70158f) : base(action)
		{
			_overshoot = overshoot;
		}

		protected override float Ease(float t)
		{
			return t * t * ((_overshoot + 1.0f) * t - _overshoot);
		}
	}


	/** Goes a little past the end (by the overshoot) and comes back. */
	public class ActionEaseBackOut : ActionEase
	{
		private float _overshoot;

		public ActionEaseBackOut(ActionInterval action, float overshoot = 1.70158f) : base(action)
		{
			_overshoot = overshoot;
		}

		protected override float Ease(float t)
		{
			t -= 1.0f;
			return t * t * ((_overshoot + 1.0f) * t + _overshoot) + 1.0f;
		}
	}


	public class ActionEaseBounceOut : ActionEase
	{
		public ActionEaseBounceOut(ActionInterval action) : base(action)
		{
		}

		protected override float Ease(float t)
		{
			if (t < 1.0f / 2.75f)
				return 7.5625f * t * t;
			if (t < 2.0f / 2.75f)
			{
				t -= 1.5f / 2.75f;
				return 7.5625f * t * t + 0.75f;
			}
			if (t < 2.5f / 2.75f)
			{
				t -= 2.25f / 2.75f;
				return 7.5625f * t * t + 0.9375f;
			}
			t -= 2.625f / 2.75f;
			return 7.5625f * t * t + 0.984375f;
		}
	}


	/** Swings with growing amplitude before moving to the end; period of the swing in progress units. */
	public class ActionEaseElasticIn : ActionEase
	{
		private float _period;

		public ActionEaseElasticIn(ActionInterval action, float period = 0.3f) : base(action)
		{
			_period = period;
		}

		protected override float Ease(float t)
		{
			float s = _period / 4.0f;
			t -= 1.0f;
			return -Mathf.Pow(2.0f, 10.0f * t) * Mathf.Sin((t - s) * Mathf.PI * 2.0f / _period);
		}
	}


	/** Moves to the end and swings around it with a fading amplitude. */
	public class ActionEaseElasticOut : ActionEase
	{
		private float _period;

		public ActionEaseElasticOut(ActionInterval action, float period = 0.3f) : base(action)
		{
			_period = period;
		}

		protected override float Ease(float t)
		{
			float s = _period / 4.0f;
			return Mathf.Pow(2.0f, -10.0f * t) * Mathf.Sin((t - s) * Mathf.PI * 2.0f / _period) + 1.0f;
		}
	}


	/** Progress to the power of the rate. */
	public class ActionEaseRateIn : ActionEase
	{
		private float _rate;

		public ActionEaseRateIn(ActionInterval action, float rate) : base(action)
		{
			_rate = rate;
		}

		protected override float Ease(float t)
		{
			return Mathf.Pow(t, _rate);
		}
	}


	/** Progress to the power of one over the rate. */
	public class ActionEaseRateOut : ActionEase
	{
		private float _rate;

		public ActionEaseRateOut(ActionInterval action, float rate) : base(action)
		{
			_rate = rate;
		}

		protected override float Ease(float t)
		{
			return Mathf.Pow(t, 1.0f / _rate);
		}
	}
}
