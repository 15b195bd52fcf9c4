using UnityEngine;

namespace Alpha
{
	/**
	 * @brief Changes the target's colour (all four channels) to a value.
	 */
	public class ActionColorTo : ActionInterval
	{
		protected Color _startValue;
		protected Color _endValue;
		protected Color _delta;

		public ActionColorTo(Color color, float duration) : base(duration)
		{
			_endValue = color;
		}

		internal override void Start(IActionTarget target)
		{
			base.Start(target);
			_startValue = target.Color;
			_delta = _endValue - _startValue;
		}

		internal override void Update(float f)
		{
			_target.Color = f == 1.0f ? _endValue : _startValue + _delta * f;
		}
	}


	/**
	 * @brief Changes the target's opacity (the colour's alpha) to a value.
	 */
	public class ActionOpacityTo : ActionInterval
	{
		private float _startValue;
		private float _endValue;

		public ActionOpacityTo(float opacity, float duration) : base(duration)
		{
			_endValue = opacity;
		}

		internal override void Start(IActionTarget target)
		{
			base.Start(target);
			_startValue = target.Color.a;
		}

		internal override void Update(float f)
		{
			Color color = _target.Color;
			color.a = f == 1.0f ? _endValue : _startValue + (_endValue - _startValue) * f;
			_target.Color = color;
		}
	}


	/**
	 * @brief Dyes the target: changes the colour's red, green and blue to a value,
	 * leaving its opacity as it is.
	 */
	public class ActionDyeHard : ActionInterval
	{
		private Color _startValue;
		private Color _endValue;

		public ActionDyeHard(Color color, float duration) : base(duration)
		{
			_endValue = color;
		}

		internal override void Start(IActionTarget target)
		{
			base.Start(target);
			_startValue = target.Color;
		}

		internal override void Update(float f)
		{
			Color color = _target.Color;
			if (f == 1.0f)
			{
				color.r = _endValue.r;
				color.g = _endValue.g;
				color.b = _endValue.b;
			}
			else
			{
				color.r = _startValue.r + (_endValue.r - _startValue.r) * f;
				color.g = _startValue.g + (_endValue.g - _startValue.g) * f;
				color.b = _startValue.b + (_endValue.b - _startValue.b) * f;
			}
			_target.Color = color;
		}
	}
}
