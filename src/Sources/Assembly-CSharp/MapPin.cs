/*
 * A map pin is a sprite button that shows one of three pin kinds (info, notification or danger) or
 * no pin. SetPin picks the sprite name and click sound for the kind. It then applies the change at
 * once or plays a vertical flip animation. Awake loads the atlas and starts the pin collapsed with
 * no kind.
 */
using UnityEngine;

public class MapPin : KSpriteButton
{
	/// <summary>
	/// The field starts at Info so that the Awake call to SetPin with None is not skipped as
	/// unchanged, and the pin really collapses.
	/// </summary>
	private MapRegionPins _pin = MapRegionPins.Info;

	#region Initialization
	protected void Awake()
	{
		CollectionPath = "Atlases/Map/Map";
		NormalSpritePath = "pinInfo";
		Load();
		SetPin(MapRegionPins.None, false, 0f, false);
		// Every constraint on this Rigidbody2D is frozen, so physics never moves or rotates the
		// pin.
		var body = gameObject.AddComponent<Rigidbody2D>();
		body.constraints = RigidbodyConstraints2D.FreezeAll;
	}
	#endregion
	
	#region Functions/Properties
	public MapRegionPins Pin
	{
		get { return _pin; }
		set
		{
			SetPin(value);
		}
	}
	
	public void SetPin(MapRegionPins pin, bool flip = true, float delay = 0, bool force = false)
	{
		// Setting the current pin again does nothing unless force is set. For None, name stays
		// null and the click sound is left as it was.
		if (_pin == pin && !force)
			return;
		
		_pin = pin;
		string name = null;

		switch (pin)
		{
			case MapRegionPins.Info:
				name = "pinInfo";
				ClickSfx = SoundManager.Instance.GetClip("Audio/SFX/question_mark");
				break;
			case MapRegionPins.Notification:
				name = "pinNotification";
				ClickSfx = SoundManager.Instance.GetClip("Audio/SFX/question_mark");
				break;
			case MapRegionPins.Danger:
				name = "pinDanger";
				ClickSfx = SoundManager.Instance.GetClip("Audio/SFX/exclamation_point");
				break;
		}
		
		// The button stays disabled during the change. Only a shown pin is enabled again, either
		// at once without a flip or in the flip's second callback.
		State = KButton.States.Disabled;
		
		if (!flip) {
			if (_pin == MapRegionPins.None) {
				// An X scale of 0 collapses the pin sideways rather than deactivating its object.
				Scale = new Vector3(0, 1, 1);
			} else {
				NormalSpritePath = name;
				Scale = new Vector3(1, 1, 1);
				State = KButton.States.Normal;
			}
		} else if (_pin == MapRegionPins.None) {
			Animations.VerticalFlipOut(this);
		} else {
			Animations.VerticalFlip(this, delay, () =>
			{
				    NormalSpritePath = name;
				    State = KButton.States.Disabled;
			    }, () =>
			    {
				    State = KButton.States.Normal;
			    });
		}
	}
	#endregion

	#region IOpacity interface
	public float Opacity
	{
		get { return Color.a; }
		set { Color = Help.SetOpacity(Color, value); }
	}
	#endregion
	
	#region Debug
	private void OnDrawGizmosSelected()
	{
		// Outlines the pin's 62 by 90 area in local space, centered across and rising up from the
		// pivot; the gizmo matrix is reset afterwards.
		var rect = new Rect(-31, 0, 62, 90);
		Gizmos.matrix = transform.localToWorldMatrix;
		
		Gizmos.color = new Color(0, 0, 0, 0.2f);
		Gizmos.DrawCube(rect.center, rect.size);
		
		Gizmos.color = Color.white;
		
		Gizmos.matrix = Matrix4x4.identity;
	}
	#endregion
}
