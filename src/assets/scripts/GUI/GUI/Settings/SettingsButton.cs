/*
 * A sprite button that toggles between Normal and a Checked state on each press. It fades to half
 * opacity when checked and back to full otherwise, with an elastic scale bounce each time; the
 * click sound plays on release.
 */
using UnityEngine;
using Alpha;

public class SettingsButton : KSpriteButton
{
	public class SettingsButtonStates : KButton.States
	{
		protected SettingsButtonStates(string value) : base(value){}
		
		public static readonly SettingsButtonStates Checked = new SettingsButtonStates("Checked");
	}

	ActionTk2dBaseSpriteTarget _target;

	protected override void LoadSprite ()
	{
		base.LoadSprite ();
		// The State setter animates through _target, so state must not be set before LoadSprite
		// has created it.
		_target = new ActionTk2dBaseSpriteTarget(_sprite,false,true);
	}

	protected override void OnDestroy ()
	{
		if(_target != null)
			_target.StopAllActions();
		base.OnDestroy ();
	}

	protected override void OnPress ()
	{
		if(State == States.Normal)
			State = SettingsButtonStates.Checked;
		else
			State = States.Normal;
	}

	public override States State {
		get {
			return base.State;
		}
		set {
			_state = value;
			ActionInterval action = null;
			if(_state == SettingsButtonStates.Checked)
			{
				action = new ActionEaseExponentialOut(new ActionOpacityTo(0.5f,0.3f));
			}
			else
			{
				action = new ActionEaseExponentialOut(new ActionOpacityTo(1f,0.3f));
			}
			_target.Scale = new Vector3(1.2f,1.2f,1.2f);
			action = new ActionUnion(action,new ActionEaseElasticOut(new ActionScaleTo(1f,0.5f),0.7853982f));
			// The tag lets the next state change stop this animation before starting its own, so
			// quick presses never run two at once.
			action.Tag = 99;
			_target.StopAction(action.Tag);
			_target.RunAction(action);
		}
	}

	protected override void OnUnpress ()
	{
			SoundManager.Instance.PlaySfx(ClickSfx != null ? ClickSfx : ClickDefaultSfx);
	}
	
	#region implemented abstract members of  IColorable
	
	public override Color Color
	{
		get
		{
			// Both accessors load the button on first use so that _sprite exists.
			if(!_isLoaded)
				Load();
			return _sprite.color;
		}
		set
		{
			if(!_isLoaded)
				Load();
			_sprite.color = value;
			if(Label != null)
				Label.Color = TextColor;
		}
	}

	public bool TextVisible
	{
		get
		{
			return Label.gameObject.activeSelf;
		}
		set
		{
			Label.gameObject.SetActive(value);
		}
	}
	#endregion
}
