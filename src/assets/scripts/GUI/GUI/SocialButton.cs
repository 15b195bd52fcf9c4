/*
 * A square sliced button in the Facebook colour. Its Waiting flag swaps the label for a spinner
 * and disables the button until cleared.
 */
using UnityEngine;
using Alpha;

public class SocialButton : KSlicedButton
{
	public const int SIZE = 114;
	
	UIWaitingIndicator _waitingIndicator;
	
	public override void Load ()
	{
		Size = new Vector3(SocialButton.SIZE,SocialButton.SIZE);
		NormalColor = Palette.Facebook;
		
		base.Load ();
	}

	public bool Waiting
	{
		get
		{
			return _waitingIndicator != null;
		}
		set
		{
			// Waiting is derived from whether the indicator exists, so setting the same value
			// twice does nothing.
			if(value == Waiting)
				return;
			if(value)
			{
				if(Label != null)
					Label.gameObject.SetActive(false);
				_waitingIndicator = UIWaitingIndicator.Create();
				_waitingIndicator.transform.parent = transform;
				_waitingIndicator.transform.localPosition = new Vector3(0,-20,-0.1f);
				_waitingIndicator.LayerId = Layer;
				_waitingIndicator.SortingOrder = SortingOrder;
				State = States.Disabled;
			}
			else
			{
				if(Label != null)
					Label.gameObject.SetActive(true);
				Destroy(_waitingIndicator.gameObject);
				State = States.Normal;
			}
		}
	}
}
