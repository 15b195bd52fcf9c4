/*
 * A context button that can glide up to LABEL_POS to become a plain black label with a clear
 * background, and glide back to BUTTON_POS as a white, active button. Load must run first, because
 * it records the background colour and builds the colour-animation target that both transitions
 * use.
 */
using UnityEngine;
using System;

public class ManageButton: ContextButton
{
	
	public static readonly Vector3 BUTTON_POS = new Vector3(0, -280, -1);
	public static readonly Vector3 LABEL_POS = new Vector3(0, 375, -2);

	private Color _originalColor;
	private Alpha.ActionTk2dBaseSpriteTarget _backTarget;
	
	public override void Load ( string iconName, string labelKey )
	{
		base.Load (iconName, labelKey);
		
		// Saved after base.Load creates _sprite, so ToButton can restore this exact tint.
		_originalColor = _sprite.color;
		
		_backTarget = new Alpha.ActionTk2dBaseSpriteTarget( _sprite, false, true );
		
		ActionsLocalMode = true;
	}

	public void ToLabel(Action callback)
	{
		// The button stays disabled until ToButton's colour animation finishes.
		State = States.Disabled;
		
		RunAction( new Alpha.ActionEaseExponentialOut( new Alpha.ActionPositionTo(LABEL_POS, 0.5f) ) );
		Icon.RunAction ( new Alpha.ActionColorTo(Palette.WhiteTransparent, 0.5f) );
		Label.RunAction ( new Alpha.ActionColorTo(Color.black, 0.5f) );
		
		// Keeps the original RGB and drops only alpha to 0, so the return fade changes nothing but
		// opacity.
		Animations.ApplyColor( _backTarget, new Color( _originalColor.r, _originalColor.g, _originalColor.b, 0 ), 0, callback);
	}
	
	public void ToButton(Action callback)
	{
		RunAction( new Alpha.ActionEaseExponentialOut( new Alpha.ActionPositionTo(BUTTON_POS, 0.5f) ) );
		Icon.RunAction ( new Alpha.ActionColorTo(Color.white, 0.5f) );
		Label.RunAction ( new Alpha.ActionColorTo(Color.white, 0.5f) );
		
		Animations.ApplyColor(_backTarget, _originalColor, 0, delegate() {
			State = States.Normal;
			
			if(callback != null)
			{
				callback();
			}
		});
	}
	
	protected override void OnDestroy ()
	{
		// Stops colour actions on the wrapped sprite, which is separate from this button's own
		// actions.
		_backTarget.StopAllActions();
		
		base.OnDestroy ();
	}
}
