using UnityEngine;

namespace Alpha
{
	/**
	 * @brief The axes a scale action changes. Actions work in the screen plane:
	 * All is x and y; the depth scale is left as it is.
	 */
	[System.Flags]
	public enum Axes
	{
		X = 1,
		Y = 2,
		All = X | Y
	}


	/**
	 * @brief Moves the target to a position (local or world, as the target's ActionsLocalMode says).
	 */
	public class ActionPositionTo : ActionInterval
	{
		protected Vector3 _startValue;
		protected Vector3 _endValue;
		protected Vector3 _delta;

		public ActionPositionTo(Vector3 position, float duration) : base(duration)
		{
			_endValue = position;
		}

		public ActionPositionTo(float x, float y, float z, float duration) : this(new Vector3(x, y, z), duration)
		{
		}

		internal override void Start(IActionTarget target)
		{
			base.Start(target);
			_startValue = target.Position;
			_delta = _endValue - _startValue;
		}

		internal override void Update(float f)
		{
			_target.Position = f == 1.0f ? _endValue : _startValue + _delta * f;
		}
	}


	/**
	 * @brief Moves the target by an offset.
	 */
	public class ActionPositionBy : ActionInterval
	{
		protected Vector3 _startValue;
		protected Vector3 _endValue;
		protected Vector3 _delta;

		public ActionPositionBy(Vector3 delta, float duration) : base(duration)
		{
			_delta = delta;
		}

		public ActionPositionBy(float x, float y, float z, float duration) : this(new Vector3(x, y, z), duration)
		{
		}

		internal override void Start(IActionTarget target)
		{
			base.Start(target);
			_startValue = target.Position;
			_endValue = _startValue + _delta;
		}

		internal override void Update(float f)
		{
			_target.Position = f == 1.0f ? _endValue : _startValue + _delta * f;
		}
	}


	/**
	 * @brief Moves the target to a position as a thrown object falls onto it: one axis
	 * (y, or x when horizontal) accelerates like a falling body, the others move evenly.
	 * gravity 0 is a straight line, 1 a full parabola.
	 */
	public class ActionPositionDropTo : ActionInterval
	{
		private Vector3 _startValue;
		private Vector3 _endValue;
		private Vector3 _delta;
		private float _gravity;
		private bool _horizontal;

		public ActionPositionDropTo(Vector3 position, float duration, float gravity, bool horizontal) : base(duration)
		{
			_endValue = position;
			_gravity = Mathf.Clamp01(gravity);
			_horizontal = horizontal;
		}

		internal override void Start(IActionTarget target)
		{
			base.Start(target);
			_startValue = target.Position;
			_delta = _endValue - _startValue;
		}

		internal override void Update(float f)
		{
			if (f == 1.0f)
			{
				_target.Position = _endValue;
				return;
			}

			float fall = f * (1.0f - _gravity) + f * f * _gravity;
			Vector3 p = _startValue + _delta * f;
			if (_horizontal)
				p.x = _startValue.x + _delta.x * fall;
			else
				p.y = _startValue.y + _delta.y * fall;
			_target.Position = p;
		}
	}


	/**
	 * @brief Moves the target to a random point around a centre (within +-rangeX, +-rangeY),
	 * chosen when the action starts; the depth stays.
	 */
	public class ActionPositionRandom : ActionInterval
	{
		private Vector3 _center;
		private float _rangeX;
		private float _rangeY;
		private Vector3 _startValue;
		private Vector3 _endValue;
		private Vector3 _delta;

		public ActionPositionRandom(Vector3 center, float rangeX, float rangeY, float duration) : base(duration)
		{
			_center = center;
			_rangeX = Mathf.Abs(rangeX);
			_rangeY = Mathf.Abs(rangeY);
		}

		internal override void Start(IActionTarget target)
		{
			base.Start(target);
			_startValue = target.Position;
			_endValue = new Vector3(
				_center.x + Random.Range(-_rangeX, _rangeX),
				_center.y + Random.Range(-_rangeY, _rangeY),
				_startValue.z);
			_delta = _endValue - _startValue;
		}

		internal override void Update(float f)
		{
			_target.Position = f == 1.0f ? _endValue : _startValue + _delta * f;
		}
	}


	/**
	 * @brief Scales the target to a value along the given axes.
	 */
	public class ActionScaleTo : ActionInterval
	{
		protected Vector3 _startValue;
		protected Vector3 _endValue;
		protected Vector3 _delta;
		private Axes _axes;
		private Vector3 _to;

		public ActionScaleTo(Vector3 scale, float duration, Axes axes = Axes.All) : base(duration)
		{
			_endValue = scale;
			_axes = axes;
		}

		public ActionScaleTo(float scale, float duration, Axes axes = Axes.All) : this(new Vector3(scale, scale, scale), duration, axes)
		{
		}

		public ActionScaleTo(float x, float y, float duration, Axes axes = Axes.All) : this(new Vector3(x, y, 1.0f), duration, axes)
		{
		}

		internal override void Start(IActionTarget target)
		{
			base.Start(target);
			_startValue = target.Scale;
			_to = ScaleMask.Apply(_axes, _startValue, _endValue);
			_delta = _to - _startValue;
		}

		internal override void Update(float f)
		{
			_target.Scale = f == 1.0f ? _to : _startValue + _delta * f;
		}
	}


	/**
	 * @brief Scales the target by adding a value along the given axes.
	 */
	public class ActionScaleBy : ActionInterval
	{
		private Vector3 _startValue;
		private Vector3 _endValue;
		private Vector3 _delta;
		private float _by;
		private Axes _axes;

		public ActionScaleBy(float by, float duration, Axes axes) : base(duration)
		{
			_by = by;
			_axes = axes;
		}

		internal override void Start(IActionTarget target)
		{
			base.Start(target);
			_startValue = target.Scale;
			_endValue = ScaleMask.Apply(_axes, _startValue, _startValue + new Vector3(_by, _by, _by));
			_delta = _endValue - _startValue;
		}

		internal override void Update(float f)
		{
			_target.Scale = f == 1.0f ? _endValue : _startValue + _delta * f;
		}
	}


	internal static class ScaleMask
	{
		/** The scale to reach: the wanted value on the masked axes, the current one elsewhere. */
		public static Vector3 Apply(Axes axes, Vector3 current, Vector3 wanted)
		{
			Vector3 result = current;
			if ((axes & Axes.X) != 0)
				result.x = wanted.x;
			if ((axes & Axes.Y) != 0)
				result.y = wanted.y;
			return result;
		}
	}


	/**
	 * @brief Rotates the target to the given euler angles, each axis the shorter way round.
	 */
	public class ActionRotateTo : ActionInterval
	{
		private Vector3 _startValue;
		private Vector3 _endValue;
		private Vector3 _delta;

		public ActionRotateTo(Vector3 eulers, float duration) : base(duration)
		{
			_endValue = eulers;
		}

		internal override void Start(IActionTarget target)
		{
			base.Start(target);
			_startValue = target.Rotation;
			_delta = new Vector3(
				ShortAngle(_endValue.x - _startValue.x),
				ShortAngle(_endValue.y - _startValue.y),
				ShortAngle(_endValue.z - _startValue.z));
		}

		internal override void Update(float f)
		{
			_target.Rotation = f == 1.0f ? _startValue + _delta : _startValue + _delta * f;
		}

		private static float ShortAngle(float angle)
		{
			angle %= 360.0f;
			if (angle > 180.0f)
				angle -= 360.0f;
			else if (angle < -180.0f)
				angle += 360.0f;
			return angle;
		}
	}


	/**
	 * @brief Rotates the target by the given euler angles.
	 */
	public class ActionRotateBy : ActionInterval
	{
		private Vector3 _startValue;
		private Vector3 _delta;

		public ActionRotateBy(Vector3 eulers, float duration) : base(duration)
		{
			_delta = eulers;
		}

		internal override void Start(IActionTarget target)
		{
			base.Start(target);
			_startValue = target.Rotation;
		}

		internal override void Update(float f)
		{
			_target.Rotation = _startValue + _delta * f;
		}
	}
}
