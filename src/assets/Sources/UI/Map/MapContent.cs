/*
 * MapContent pans and zooms a 2D content rectangle under touch gestures. Awake attaches a
 * MapGesture and a trigger BoxCollider2D to the parent object, or to this object when there is no
 * parent, and its handlers write the position, scale and velocity fields. Each Update eases the
 * scale toward _scaleTo. It then either coasts on inertia or eases toward _snapTo, optionally
 * clamps against the view with padding, and writes the transform only when _dirty is set, raising
 * Changed. _position is the view-space location of the anchor point, and the anchor is a fraction
 * of _contentSize.
 */
using UnityEngine;
using System;


public class MapContent : MonoBehaviour
{
	public event Action<MapContent> Changed;
	/// <summary>
	/// Release speed, in units per second, below which the Ended handler discards inertia.
	/// </summary>
	public float InertionThreshold = 10f;
	/// <summary>
	/// Fraction of the inertia removed per second of frame time in ApplyInertion.
	/// </summary>
	public float InertionAttenuation = 10f;
	/// <summary>
	/// Padding is in content units; the constraints multiply it by the current scale.
	/// </summary>
	public float Padding = 100f;
	public float SnappingSpeed = 6f;
	public float ScalingSpeed = 6f;
	/// <summary>
	/// When true, the constraints move _position back at once past a hard edge instead of only
	/// retargeting _snapTo.
	/// </summary>
	public bool LockPositionInViewRect = true;
	/// <summary>
	/// When false, SnapTo switches the constraints off until a gesture moves or scales again.
	/// </summary>
	public bool LockSnapInViewRect = true;

	[SerializeField]
	Vector2 _contentSize;
	[SerializeField]
	Vector2 _minScale = new Vector2(1, 1);
	[SerializeField]
	Vector2 _maxScale = new Vector2(2, 2);
	[SerializeField]
	BoxCollider2D _collider;

	public Vector2 ViewSize = Vector2.zero;

	/// <summary>
	/// Anchor as a fraction of _contentSize; values between 0 and 1 lie inside the content.
	/// </summary>
	Vector2 _anchorPoint = Vector2.zero;
	Vector2 _position = Vector2.zero;
	Vector2 _snapTo = Vector2.zero;
	Vector2 _scale = new Vector2(1,1);
	Vector2 _scaleTo = Vector2.zero;
	/// <summary>
	/// In Moved this briefly holds the previous position, then the velocity in units per second.
	/// </summary>
	Vector2 _inertion = Vector2.zero;

	/// <summary>
	/// True while touches are active; scaling, snapping and inertia all return early while it is
	/// set.
	/// </summary>
	bool _manual;
	/// <summary>
	/// Constraints stay off until a gesture actually moves or scales the content.
	/// </summary>
	bool _enablePositionConstrains;
	bool _dirty = true;
	/// <summary>
	/// Touch world position and _position captured at touch start; Moved offsets from both.
	/// </summary>
	Vector2 _touchWorldPos = Vector2.zero;
	Vector2 _touchPos = Vector2.zero;

	Transform _transform;
	MapGesture _mapGesture;



	/// <summary>
	/// Hides Component.transform and caches the lookup.
	/// </summary>
	public Transform transform
	{
		get
		{
			if (_transform == null)
			{
				_transform = GetComponent<Transform>();
			}
			return _transform;
		}
	}


	public MapGesture MapGesture { get { return _mapGesture; } }


	void Awake()
	{
		ViewSize = Help.TargetScreenSize;


		// If we have a parent, make it the content
		if (transform.parent != null)
		{
			// Configure the gameobject for content
			GameObject content = transform.parent.gameObject;
			content.transform.localPosition = new Vector3(Help.TargetScreenZero.x, Help.TargetScreenZero.y, content.transform.localPosition.z);


			// Attach the gestures to the content game object
			_mapGesture = content.AddComponent<MapGesture>();
			if (_collider == null)
			{
				// Based on the view port size
				_collider = content.AddComponent<BoxCollider2D>();
				_collider.size = ViewSize;
				// Offsetting by half the size makes the collider span from the local origin to
				// size, not centered on it.
				_collider.offset = _collider.size / 2;
				_collider.isTrigger = true;
			}


			CheckRenderer(content);

		}
		else
		{
			_mapGesture = gameObject.AddComponent<MapGesture>();
			if (_collider == null)
			{
				// Based on the actual content size
				_collider = gameObject.AddComponent<BoxCollider2D>();
				_collider.size = _contentSize;
				_collider.offset = _contentSize / 2;
				_collider.isTrigger = true;
			}

			CheckRenderer(this.gameObject);
		}


		// Listen for the maps gesture events
		_mapGesture.MultitouchSupport = true;
		// On each change of touches, the anchor moves under the finger so zooming pivots there.
		// Because MoveAnchorPoint compensates _position, nothing jumps on screen, and resetting
		// _snapTo stops any easing.
		_mapGesture.ActiveTouchesChanged += (mapGesture, pos)=>
		{
			_touchWorldPos = Camera.main.ScreenToWorldPoint(pos);
			MoveAnchorPoint(transform.worldToLocalMatrix.MultiplyPoint3x4(_touchWorldPos));
			_touchPos = _position;
			_snapTo = _position;
			_manual = true;
			_dirty = true;
		};

		_mapGesture.Moved += (mapGesture, pos, scale, dt)=>
		{
			Vector2 worldPos = (Camera.main.ScreenToWorldPoint(pos));

			_inertion = _position;
			// Position follows the finger's world delta since touch start.
			_position = worldPos - _touchWorldPos + _touchPos;
			_snapTo = _position;

			// Scale is multiplied per event by the incremental pinch factor, then clamped.
			_scale.x = Mathf.Clamp(_scale.x * scale, _minScale.x, _maxScale.x);
			_scale.y = Mathf.Clamp(_scale.y * scale, _minScale.y, _maxScale.y);
			_scaleTo = _scale;

			if (scale != 1 || _position != _inertion)
			{
				_enablePositionConstrains = true;
			}

			// Velocity: a 5 unit move with dt 0.02 gives 250 units per second.
			_inertion = (_position - _inertion) / dt;
			_dirty = true;
		};

		_mapGesture.Ended += (mapGesture, dt)=>
		{
			_manual = false;
			// A reported dt above 0.1 or a slow release leaves no coasting.
			if (dt > 0.1f || _inertion.magnitude < InertionThreshold)
			{
				_inertion = Vector2.zero;
			}
		};



		_position = new Vector2(-Padding, -Padding);
		_snapTo = _position;

		// Starting scale is at least 1 and at least _minScale; it is not clamped to _maxScale.
		_scale = Vector2.Max(new Vector2(1, 1), _minScale);
		_scaleTo = _scale;
	}


	void Update()
	{
		// Scaling runs first so the constraints use this frame's scale. Inertia and snapping never
		// both run in one frame.
		ApplyScaling();

		if (!ApplyInertion())
		{
			ApplySnapping();
		}

		if (_enablePositionConstrains)
		{
			ApplyPositionConstrains();
		}

		UpdateTransform();
	}




	void OnValidate()
	{
		// Needed for editor to go back and forth between content sizes
		if (!Application.isPlaying)
		{
			UpdateTransform();
		}
	}

	void OnDrawGizmosSelected()
	{
		Gizmos.matrix = transform.localToWorldMatrix;


		// Visualize content rect
		Vector2 contentPos = Vector2.zero;
		contentPos.x += _contentSize.x / 2;
		contentPos.y += _contentSize.y / 2;

		Gizmos.color = Color.yellow;
		Gizmos.DrawWireCube(contentPos, _contentSize);


		// Visualize padding
		Gizmos.color = Color.green;
		// Green rect is the content inset by Padding on every side.
		Gizmos.DrawWireCube(contentPos, new Vector3(_contentSize.x - (Padding * 2), _contentSize.y - (Padding * 2)));


		// Visualize view rect
		Rect viewRect = GetViewRect();

		Gizmos.color = Color.black;
		Gizmos.DrawWireCube(viewRect.center, viewRect.size);

		Gizmos.color = Color.white;
		Gizmos.matrix = Matrix4x4.identity;
	}




	void CheckRenderer(GameObject owner)
	{
		// Returns early if this GameObject has a Renderer; otherwise it adds a MeshRenderer to
		// owner.
		Renderer renderer = GetComponent<Renderer>();
		if (renderer != null)
		{
			return;
		}



		owner.AddComponent<MeshRenderer>();
	}




	public Rect GetViewRect()
	{
		// Guards the divisions by scale below.
		if (_scale.x == 0 || _scale.y == 0)
		{
			return new Rect(_position.x, _position.y, 0, 0);
		}

		// View rect in content units: with content 1000, anchor 0.5, position 200 and scale 2, x =
		// 500 - 100 = 400 and width = ViewSize.x / 2.
		return new Rect(_contentSize.x * _anchorPoint.x - (_position.x / _scale.x), _contentSize.y * _anchorPoint.y - (_position.y / _scale.y), ViewSize.x / _scale.x, ViewSize.y / _scale.y);
	}




	// Accessors

	public Vector2 ContentSize { get { return _contentSize; } set { _contentSize = value; _collider.size = _contentSize; _collider.offset = _contentSize / 2; _dirty = true; } }
	/// <summary>
	/// Setting both values makes the change immediate instead of eased.
	/// </summary>
	public Vector2 Scale { get { return _scale; } set { _scale = value; _scaleTo = value; _dirty = true; } }
	public Vector2 Position { get { return _position; } set { _position = value; _snapTo = value; _dirty = true; } }
	public Vector2 AnchorPoint
	{
		get { return _anchorPoint; }
		set
		{
			_anchorPoint = value;
			_dirty = true;
		}
	}
	public Vector2 MinScale
	{
		get { return _minScale; }
		set
		{
			_minScale = value;
			// Only the current scale is clamped here.
			_scale.x = Mathf.Clamp(_scale.x, _minScale.x, _maxScale.x);
			_scale.y = Mathf.Clamp(_scale.y, _minScale.y, _maxScale.y);
			_dirty = true;
		}
	}
	public Vector2 MaxScale
	{
		get { return _maxScale; }
		set
		{
			_maxScale = value;
			_scale.x = Mathf.Clamp(_scale.x, _minScale.x, _maxScale.x);
			_scale.y = Mathf.Clamp(_scale.y, _minScale.y, _maxScale.y);
			_dirty = true;
		}
	}



	/// <summary>
	/// point is in content-local units. diff is the transform origin; it is kept fixed while the
	/// anchor changes. Example: content 1000, scale 2, anchor 0 and position 0 with point 250 give
	/// anchor 0.25 and position 500, so the origin stays at 0.
	/// </summary>
	public void MoveAnchorPoint(Vector2 point)
	{
		Vector2 diff = _position;
		diff.x = _position.x - (_contentSize.x * _anchorPoint.x * _scale.x);
		diff.y = _position.y - (_contentSize.y * _anchorPoint.y * _scale.y);

		_anchorPoint = point;
		_anchorPoint.x /= _contentSize.x;
		_anchorPoint.y /= _contentSize.y;

		_position.x = diff.x + (_contentSize.x * _anchorPoint.x * _scale.x);
		_position.y = diff.y + (_contentSize.y * _anchorPoint.y * _scale.y);
	}


	public void SnapTo(Vector2 point)
	{
		SnapTo(point, new Vector2(0.5f, 0.5f));
	}

	public void SnapTo(Vector2 point, float scale)
	{
		SnapTo(point, new Vector2(0.5f, 0.5f), new Vector2(scale, scale));
	}

	public void SnapTo(Vector2 point, Vector2 screenAnchor, float scale)
	{
		SnapTo(point, screenAnchor, new Vector2(scale, scale));
	}

	public void SnapTo(Vector2 point, Vector2 screenAnchor, Vector2 scale)
	{
		SnapTo(point, screenAnchor);

		// The clamped target scale is eased in by ApplyScaling.
		_scaleTo.x = Mathf.Clamp(scale.x, _minScale.x, _maxScale.x);
		_scaleTo.y = Mathf.Clamp(scale.y, _minScale.y, _maxScale.y);
	}

	/// <summary>
	/// Anchors at point and targets it to rest at a fraction of the view; (0.5, 0.5) means the view
	/// centre.
	/// </summary>
	public void SnapTo(Vector2 point, Vector2 screenAnchor)
	{
		MoveAnchorPoint(point);
		_snapTo.x = ViewSize.x * screenAnchor.x;
		_snapTo.y = ViewSize.y * screenAnchor.y;

		if (!LockSnapInViewRect)
		{
			_enablePositionConstrains = false;
		}
	}



	bool ApplyInertion()
	{
		// Returning false lets Update fall back to snapping.
		if (_manual || _inertion == Vector2.zero)
		{
			return false;
		}

		_position += _inertion * Time.deltaTime;
		_snapTo = _position;

		// Decay per frame; components at or below a fixed 10 are zeroed, independent of
		// InertionThreshold.
		_inertion -= (_inertion * InertionAttenuation * Time.deltaTime);
		if (Mathf.Abs(_inertion.x) <= 10f)
		{
			_inertion.x = 0;
		}
		if (Mathf.Abs(_inertion.y) <= 10f)
		{
			_inertion.y = 0;
		}

		_dirty = true;

		return true;
	}

	bool ApplySnapping()
	{
		if (_manual || _snapTo == _position)
		{
			return false;
		}

		Vector2 move = _snapTo - _position;
		// Within 1 unit it jumps straight to the target.
		if (move.magnitude > 1)
		{
			// Each frame covers SnappingSpeed * deltaTime of the remaining gap: 100 * 6 * 0.016 =
			// 9.6. Max and Min prevent overshoot.
			move = move * SnappingSpeed * Time.deltaTime;
			if (_position.x > _snapTo.x)
			{
				_position.x = Mathf.Max(_position.x + move.x, _snapTo.x);
			}
			else if (_position.x < _snapTo.x)
			{
				_position.x = Mathf.Min(_position.x + move.x, _snapTo.x);
			}
			if (_position.y > _snapTo.y)
			{
				_position.y = Mathf.Max(_position.y + move.y, _snapTo.y);
			}
			else if (_position.y < _snapTo.y)
			{
				_position.y = Mathf.Min(_position.y + move.y, _snapTo.y);
			}
		}
		else
		{
			_position = _snapTo;
		}

		_dirty = true;

		return true;
	}

	bool ApplyScaling()
	{
		if (_manual || _scaleTo == _scale)
		{
			return false;
		}

		Vector2 move = _scaleTo - _scale;
		// Below 0.01 the scale jumps to its target.
		if (move.magnitude > 0.01f)
		{
			move = move * ScalingSpeed * Time.deltaTime;
			if (_scale.x > _scaleTo.x)
			{
				_scale.x = Mathf.Max(_scale.x + move.x, _scaleTo.x);
			}
			else if (_scale.x < _scaleTo.x)
			{
				_scale.x = Mathf.Min(_scale.x + move.x, _scaleTo.x);
			}
			if (_scale.y > _scaleTo.y)
			{
				_scale.y = Mathf.Max(_scale.y + move.y, _scaleTo.y);
			}
			else if (_scale.y < _scaleTo.y)
			{
				_scale.y = Mathf.Min(_scale.y + move.y, _scaleTo.y);
			}
		}
		else
		{
			_scale = _scaleTo;
		}

		_dirty = true;

		return true;
	}




	// see: http://answers.unity3d.com/questions/303692/2d-camera-view-padding.html
	void ApplyPositionConstrains()
	{
		if (!_dirty)
		{
			return;
		}


		Vector2 pos;
		// pos is how far the content's scaled left or bottom edge lies before the view origin; a
		// negative value means a gap.
		pos.x = -_position.x + (_contentSize.x * _anchorPoint.x * _scale.x);
		pos.y = -_position.y + (_contentSize.y * _anchorPoint.y * _scale.y);

		Vector2 size;
		size.x = _contentSize.x * _scale.x;
		size.y = _contentSize.y * _scale.y;

		Vector2 pad;
		pad.x = Padding * _scale.x;
		pad.y = Padding * _scale.y;

		float bound;



		// Left/Right
		if (size.x > ViewSize.x)
		{
			// Inside the padding zone the snap target pulls pos back to pad. Past the edge it
			// clamps when locked and kills inertia on that axis.
			if (pos.x < pad.x)
			{
				_snapTo.x = _position.x + pos.x - pad.x;
				if (pos.x < 0)
				{
					if (LockPositionInViewRect)
					{
						_position.x += pos.x;
					}
					_inertion.x = 0;
				}

			}


			// bound is the largest pos that still keeps the far edge covering the view.
			bound = size.x - ViewSize.x;
			if (pos.x > bound - pad.x)
			{
				_snapTo.x = _position.x + pos.x - bound + pad.x;
				if (pos.x > bound)
				{
					if (LockPositionInViewRect)
					{
						_position.x += pos.x - bound;
					}
					_inertion.x = 0;
				}
			}

		}

		// Content narrower than the view plus its padding is centred; bound is the shift needed.
		// If the content fits entirely, the shift applies at once when locked.
		if (size.x - pad.x * 2 < ViewSize.x)
		{
			bound = pos.x + (ViewSize.x - size.x) / 2;
			_snapTo.x = _position.x + bound;
			if (size.x <= ViewSize.x)
			{
				if (LockPositionInViewRect)
				{
					_position.x += bound;
					_snapTo.x = _position.x;
				}
				_inertion.x = 0;
			}
		}



		// Bottom/Top
		if (size.y > ViewSize.y)
		{
			// Same rules as the horizontal axis.
			if (pos.y < pad.y)
			{
				_snapTo.y = _position.y + pos.y - pad.y;
				if (pos.y < 0)
				{
					if (LockPositionInViewRect)
					{
						_position.y += pos.y;
					}
					_inertion.y = 0;
				}
			}


			bound = size.y - ViewSize.y;
			if (pos.y > bound - pad.y)
			{
				_snapTo.y = _position.y + pos.y - bound + pad.y;
				if (pos.y > bound)
				{
					if (LockPositionInViewRect)
					{
						_position.y += pos.y - bound;
					}
					_inertion.y = 0;
				}
			}

		}


		if (size.y - pad.y * 2 < ViewSize.y)
		{
			bound = pos.y + (ViewSize.y - size.y) / 2;
			_snapTo.y = _position.y + bound;
			if (size.y <= ViewSize.y)
			{
				if (LockPositionInViewRect)
				{
					_position.y += bound;
					_snapTo.y = _position.y;
				}
				_inertion.y = 0;
			}
		}
	}



	void UpdateTransform()
	{
		if (!_dirty)
		{
			return;
		}


		// Update position and scale, we precalculated those values in Update() already to only have to set them here
		Vector3 position = transform.localPosition;
		// The transform origin is the anchor position minus the scaled anchor offset.
		position.x = _position.x - (_contentSize.x * _anchorPoint.x * _scale.x);
		position.y = _position.y - (_contentSize.y * _anchorPoint.y * _scale.y);
		transform.localPosition = position;
		transform.localScale = new Vector3(_scale.x, _scale.y, 1);


		// Cleared before Changed, so a listener that sets a property marks the content dirty for
		// the next frame.
		_dirty = false;

		// Notify any listener
		if (Changed != null)
		{
			Changed(this);
		}
	}
}
