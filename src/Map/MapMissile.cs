/*
 * Draws a missile's path as a curve mesh with a sprite riding along it, a turns label above the
 * sprite and a pulsing marker at the curve's start. Factor picks the point along the curve, scaled
 * through StartingFactor, and Opacity fades every part together. Setters mark the view dirty so
 * Update repositions things only when needed, and the class runs in edit mode too. The nested
 * actions tween Opacity and Factor from whatever value they hold when started.
 */
using UnityEngine;
using System;
using Alpha;
using SmartLocalization;

[ExecuteInEditMode]
public class MapMissile : KGUI
{
	// Public Fields ------------------------------------------
	public CurveMesh Curve = null;
	public tk2dSprite Sprite = null;
	public tk2dSprite LabelSprite = null;
	public TextLabel TextLabel = null;

	// Private Fields ------------------------------------------
	private bool _dirty = false;

	private MapMissilePoint _point = null;




	// ------------------------------------------
	// Inspector Only
	// ------------------------------------------

	[NonSerialized]
	public Missile MissileData = null;

	[Range(0,1)]
	[SerializeField]
	private float _factor = 0.0f;

	public float SegmentShiftSpeed = 1.0f;
	public float StartingFactor = 0.1f;

	[SerializeField]
	private bool _turnsVisible = true;




	// Public Methods ------------------------------------------

	public static MapMissile Create()
	{
		return Instantiate(Resources.Load<MapMissile>("Prefabs/MapMissile"));
	}




	// Lifecycle ------------------------------------------

	private void Awake()
	{
		if (Curve != null)
		{
			var color = Palette.AlmostBlack;
			Curve.Color1 = color;
			color.a = 0.3f;
			Curve.Color2 = color;
		}

		// The marker is created only in play mode; in edit mode _point stays null and each use of
		// it is guarded.
		if (Application.isPlaying)
		{
			_point = new GameObject("Fx").AddComponent<MapMissilePoint>();
			_point.transform.parent = this.transform;
		}
	}

	protected override void Start()
	{
		base.Start();

		if (_point != null)
		{
			_point.Run();
		}
	}

	protected override void OnDestroy()
	{
		if (_point != null)
		{
			// Reparenting lets the marker outlive this object, and Stop(true) lets its current
			// pulses finish before it is destroyed.
			_point.transform.parent = this.transform.parent;
			_point.Stop(true);
		}
		
		base.OnDestroy();
	}

	private void OnValidate()
	{ _dirty = true; }

	private void Update()
	{
		if (Curve != null)
		{
			// Advances the dash offset and wraps it by the segment width. For example, with width
			// 10 and shift 9.5, adding 1.0 gives 10.5, which wraps to 0.5.
			float segShift = Curve.SegmentShift + SegmentShiftSpeed * Time.deltaTime;
			while (segShift > Curve.SegmentWidth)
			{ segShift -= Curve.SegmentWidth; }
			Curve.SegmentShift = segShift;
		}

		UpdateView();
	}

	public void UpdateView(bool force = false)
	{
		if (Curve == null)
		{ return; }

		if (!_dirty && !force)
		{ return; }

		Vector2 point;
		float rot;

		// Maps _factor 0..1 onto StartingFactor..1, so with the default 0.1 a factor of 0.5 draws
		// the curve up to 0.55.
		var factor = Mathf.Lerp(StartingFactor, 1, _factor);

		Curve.Interpolate(factor, out point, out rot);
		Curve.ColorFactor = factor;

		if (Sprite != null)
		{
			Sprite.transform.localPosition = new Vector3(point.x, point.y, -0.1f);
			Sprite.transform.localRotation = Quaternion.Euler(0, 0, rot * Mathf.Rad2Deg);
		}

		if (LabelSprite != null)
		{
			LabelSprite.transform.localPosition = new Vector3(point.x, point.y + 15f, -0.2f); // Add offset for icon height
			LabelSprite.transform.localRotation = Quaternion.Euler(0, 0, 0); // reset icon rotation
			LabelSprite.gameObject.SetActive(_turnsVisible);
		}

		if (_point != null)
		{
			_point.transform.localPosition = new Vector3(Curve.Point0.x, Curve.Point0.y, 0.1f);
		}

		_dirty = false;
	}

	// Public Properties ------------------------------------------

	public int Target { get; set; }
	public int TurnsRemain { get; set; }

	public float Factor
	{
		get { return _factor; }
		set
		{
			value = Mathf.Clamp01(value);
			// The value is clamped to 0..1 and ignored when unchanged, so only real changes mark
			// the view dirty.
			if (value == _factor)
			{ return; }
			_factor = value;
			_dirty = true;
		}
	}

	public string Text
	{
		get { return TextLabel.Text; }
		set { TextLabel.Text = value; }
	}

	public float Opacity
	{
		// Needs Curve, Sprite, LabelSprite and TextLabel to be assigned, because each is written
		// without a null check.
		get { return Curve.Opacity; }
		set
		{
			Curve.Opacity = value;
			Curve.UpdateMaterial();

			var color = Sprite.color;
			color.a = value;
			Sprite.color = color;

			color = LabelSprite.color;
			color.a = value;
			LabelSprite.color = color;

			color = TextLabel.Color;
			color.a = value;
			TextLabel.Color = color;

			if (_point)
			{ _point.Opacity = value; }
		}
	}

	public bool TurnsVisible
	{
		get { return _turnsVisible; }
		set
		{
			_turnsVisible = value;
			_dirty = true;
		}
	}




	// ------------------------------------------
	// Actions
	// ------------------------------------------

	public class ActionOpacityTo : ActionInterval
	{
		// Private Fields ------------------------------------------
		private float _startValue;
		private float _delta;

		// Ctor ------------------------------------------

		public ActionOpacityTo(float opacity, float duration) : base(duration)
		{
			// Holds the target value until Start turns it into the distance from the current
			// opacity; Update then adds that distance scaled by f. For example, going from 0.2 to
			// 1.0 gives a delta of 0.8, so f = 0.5 sets 0.6.
			_delta = opacity;
		}

		// Interface Methods ------------------------------------------

		internal override void Start(IActionTarget target)
		{
			base.Start(target);
			_startValue = (_target as MapMissile).Opacity;
			_delta -= _startValue;
		}

		internal override void Update(float f)
		{
			(_target as MapMissile).Opacity = _startValue + _delta * f;
		}
	}

	public class ActionFactorTo : ActionInterval
	{
		// Private Fields ------------------------------------------
		private float _startValue;
		private float _delta;

		// Ctor ------------------------------------------

		public ActionFactorTo(float factor, float duration) : base(duration)
		{
			// Uses the same start-relative scheme as ActionOpacityTo, but writes through the
			// clamping Factor setter, so each step marks the view dirty.
			_delta = factor;
		}

		// Interface Methods ------------------------------------------

		internal override void Start(IActionTarget target)
		{
			base.Start(target);
			_startValue = (_target as MapMissile).Factor;
			_delta -= _startValue;
		}

		internal override void Update(float f)
		{
			(_target as MapMissile).Factor = _startValue + _delta * f;
		}
	}
}
