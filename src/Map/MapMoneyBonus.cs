/*
 * Shows a floating green "+amount" money bonus that flies away and removes itself. Awake builds
 * the centred text child and SetValue fills it in. OnColorChanged copies this object's displayed
 * alpha onto the text so fades reach it. Play gives FlyAway one callback that plays the bonus
 * sound and another that destroys the object.
 */
using UnityEngine;
using Alpha;

public class MapMoneyBonus : MapObject
{
	// Private Fields --------------------------------------------
	private KText _text = null;

	// Unity Lifecycle ------------------------------------------

	protected void Awake()
	{
		_text = new GameObject("Bonus").AddComponent<KText>();
		_text.VerticalAlignment = TextLabel.VerticalAlignment.Center;
		_text.HorizontalAlignment = TextLabel.HorizontalAlignment.Center;
		_text.FontPath = "Fonts/Rodchenko";
		_text.FontSize = 36;
		_text.transform.parent = this.transform;
		_text.transform.position = Vector3.zero;
	}

	// Public Metods ------------------------------------------

	public void SetValue(int value)
	{
		_text.Text = "+" + Help.FormatMoney(value);
		_text.Color = Palette.LightGreen;
	}

	protected override void OnColorChanged()
	{
		_text.Color = Help.SetOpacity(_text.Color, _displayedColor.a);
	}

	public void Play()
	{
		Animations.FlyAway(this, 0.0f, () =>
		{
			SoundManager.Instance.PlaySfx("Audio/SFX/ui_digit_bonus");
		}, () =>
		{
			Destroy(this.gameObject);
		});
	}
}
