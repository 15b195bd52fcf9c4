/*
 * Shows a pop-up with an avatar portrait and a text bubble that slides open sideways. The layout
 * is built once in Load(Avatar). After that, ExpandFactor (0 to 1) drives the current width
 * between a square that fits only the avatar and a 500-unit-wide panel. UpdateView resizes the
 * background and moves a mask so that only the uncovered part of the text shows. ShowPopup and
 * HidePopup run tagged action sequences, and the nested ActionExpandTo animates ExpandFactor. Both
 * sequences end by destroying the pop-up.
 */
using System;
using Alpha;
using UnityEngine;

public class AvatarMessage: KGUI
{
	
	private KSlicedSprite _back;
	private Transform _mask;
	
	private KSprite _avatar_back;
	private Avatar _avatar;
	
	private KText _text;
	
	private Vector2 _minSize;
	private Vector2 _maxSize;
	private float _expand = 0;
	
	/// <summary>
	/// avatar, when given, holds four indices in the order skin, top, centre, bottom. The colours
	/// and text are set after Load because Load creates the _text and _back objects they write to.
	/// </summary>
	public static AvatarMessage CreatePopup(string text, Color textColor, Color backColor, int[] avatar = null)
	{
		AvatarMessage retVal = new GameObject("AvatarMessage").AddComponent<AvatarMessage>();
		
		if(avatar == null)
		{
			retVal.Load();
		}
		else
		{
			retVal.Load(avatar);
		}
		
		retVal.BackColor = backColor;
		retVal.TextColor = textColor;
		retVal.Text = text;
		
		return retVal;
	}
	
	public override void Load()
	{
		Avatar avatar = new GameObject("Avatar").AddComponent<Avatar>();
		avatar.LoadRandom();
		
		Load( avatar );
	}
	
	public void Load(int[] avatar)
	{
		Avatar a = new GameObject("Avatar").AddComponent<Avatar>();
		a.Load( avatar[ 0 ], avatar[ 1 ], avatar[ 2 ], avatar[ 3 ] );
		
		Load( a );
	}

	public void Load(Avatar avatar)
	{
		_avatar_back = new GameObject("avt_back").AddComponent<KSprite>();
		_avatar_back.Load("Atlases/Gameplay/Gameplay", "AvatarButtonQuad");
		_avatar_back.transform.parent = transform;
		
		// Example: a 100-unit avatar backing gives _minSize (120, 120) and _maxSize (500, 120), so
		// expanding changes only the width.
		_minSize = _avatar_back.Size + new Vector2(20, 20);
		_maxSize = _minSize;
		_maxSize.x = 500;
		_avatar_back.transform.localPosition = new Vector3(_minSize.x * 0.5f, 0, -0.1f);
		
		//avatar
		_avatar = avatar;
		_avatar.transform.parent = transform;
		_avatar.transform.localPosition = new Vector3(_minSize.x * 0.5f, -2, -0.2f);
		_avatar.transform.localScale = new Vector3(0.47f, 0.47f, 0.47f);
		
		_back = new GameObject("Back").AddComponent<KSlicedSprite>();
		_back.Load("Atlases/Gameplay/Gameplay", "AvatarBackground");
		
		Bounds backRect = _back.Sprite.GetBounds();
		
		// The pixel border sizes are divided by the sprite's bounds to give fractions; the second
		// value is 64 and the others are 44.
		_back.SetBorder(44 / backRect.size.x, 64 / backRect.size.y, 44 / backRect.size.x, 44 / backRect.size.y);
		(_back.Sprite as tk2dSlicedSprite).anchor = tk2dBaseSprite.Anchor.UpperLeft;
		
		_back.transform.parent = transform;
		_back.transform.localPosition = new Vector3(-9, _minSize.x * 0.5f, 0);
		
		_text = new GameObject("Text").AddComponent<KText>();
		_text.FontPath = "Fonts/MyriadPro";
		_text.FontSize = 26;
		_text.HorizontalAlignment = TextLabel.HorizontalAlignment.Left;
		_text.VerticalAlignment = TextLabel.VerticalAlignment.Center;
		_text.Color = Color.black;
		_text.Load();
		_text.transform.parent = transform;
		_text.transform.localPosition = new Vector3(_minSize.x + 10, 0, -2);
		// With _minSize.x of 120, the text starts at x = 130 and may wrap at 500 - 120 - 40 = 340
		// units wide.
		_text.MaxWidth = _maxSize.x - _minSize.x - 40;
		
		_mask = ((GameObject) Instantiate(Resources.Load<GameObject>("Prefabs/Mask"))).transform;
		_mask.transform.parent = transform;
		
		_size = _minSize;
		
		base.Load();
		
		// _expand is still 0 here, so the pop-up starts collapsed to the avatar square.
		UpdateView();
	}
	
	private void UpdateView()
	{
		// The mask spans from the later of the text's left edge and the background's inner right
		// edge (_size.x - 30) to the text's right edge. Continuing the example: at factor 0 the
		// mask covers 130..470; at factor 1, _size.x - 30 = 470 reaches the right edge, so the
		// mask turns off and the whole text shows.
		_size = Vector2.Lerp(_minSize, _maxSize, ExpandFactor);
		
		_back.Size = _size + new Vector2(19, 21);
		
		float min = _text.transform.localPosition.x;
		float max = min + _text.MaxWidth;
		
		if(_size.x - 30 > min)
		{
			min = _size.x - 30;
		}
		
		if(min >= max)
		{
			_mask.gameObject.SetActive(false);
		}
		else
		{
			_mask.gameObject.SetActive(true);
			
			_mask.transform.localScale = new Vector3(max - min, 100, 0.4f);
			_mask.transform.localPosition = new Vector3(min + (max - min) * 0.5f, 0, -1.9f);
		}
	}
	
	public Color TextColor
	{
		get
		{
			return _text.Color;
		}
		set
		{
			_text.Color = value;
		}
	}
	
	public string Text
	{
		get
		{
			return _text.Text;
		}
		set
		{
			_text.Text = value;
		}
	}
	
	public float ExpandFactor
	{
		get
		{
			
			return _expand;
		}
		set
		{
			// Values outside 0..1 are clamped, and every assignment relayouts at once.
			_expand = Mathf.Clamp01(value);
			
			UpdateView();
		}
	}
	
	public void ShowPopup(Action callback = null)
	{
		// Tag 1 marks the pop-up sequences, so a new show or hide cancels one already running.
		StopAction(1);
		
		// The vertical scale starts at 0 and grows to 1. The sequence then opens the bubble, holds
		// it for 4 seconds, closes it, shrinks it, calls back and destroys the pop-up.
		Scale = new Vector3(1, 0, 1);
		
		ActionInterval action = new ActionSequence(
			new ActionEaseExponentialOut(new ActionScaleTo( 1, 0.3f, Axes.All )),
			new ActionCallFunc(delegate(IActionTarget arg) {
				SoundManager.Instance.PlaySfx("Audio/SFX/push_message", false);
			}),
			new ActionEaseRateIn(new ActionExpandTo(1, 0.5f), 4),
			new ActionDelay(4),
			new ActionEaseExponentialOut(new ActionExpandTo(0, 0.5f)),
			new ActionEaseExponentialIn(new ActionScaleTo(new Vector3(1, 0, 1), 0.3f, Axes.All)),
			new ActionCallFunc(delegate(IActionTarget arg) {
				if(callback != null)
   				{
					callback();
				}
			}),
			new ActionDestroy(gameObject)
		);
		
		action.Tag = 1;
		
		RunAction(action);
	}
	
	public void HidePopup(Action callback = null)
	{
		StopAction(1);
		
		// Same closing tail as ShowPopup, starting from whatever ExpandFactor it has now.
		ActionInterval action = new ActionSequence(
			new ActionEaseExponentialOut(new ActionExpandTo(0, 0.5f)),
			new ActionEaseExponentialIn(new ActionScaleTo(new Vector3(1, 0, 1), 0.3f, Axes.All)),
			new ActionCallFunc( delegate(IActionTarget arg) {
				if(callback != null)
   				{
					callback();
				}
			}),
			new ActionDestroy(gameObject)
		);
		
		action.Tag = 1;
		
		RunAction(action);
	}
	
	public Color BackColor
	{
		get
		{
			return _back.Color;
		}
		set
		{
			_back.Color = value;
		}
	}
	
	public class ActionExpandTo : ActionInterval
	{
		private float _startValue;
		private float _delta;
		
		/// <summary>
		/// _delta holds the target value until Start converts it to the distance from the current
		/// factor.
		/// </summary>
		public ActionExpandTo(float value, float duration) : base(duration)
		{
			_delta = value;
		}
		
		internal override void Start (IActionTarget target)
		{
			base.Start (target);
			
			_startValue = (_target as AvatarMessage).ExpandFactor;
			// Example: a current factor of 0.25 and a target of 1 give _delta 0.75, so f = 0.5
			// sets 0.625.
			_delta = _delta - _startValue;
		}
		
		internal override void Update (float f)
		{
			(_target as AvatarMessage).ExpandFactor = _startValue + _delta * f;
		}
	}
}
