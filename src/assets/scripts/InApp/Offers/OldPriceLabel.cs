/*
 * Shows a text label with a cross-line sprite drawn over it. Load creates the line once the text
 * has loaded, and every later Text assignment resizes the line to the text's size, with a minimum
 * height of 20.
 */
using UnityEngine;
using Alpha;

public class OldPriceLabel : KText
{
	// Unity

	public override void Load()
	{
		base.Load();

		_line = new GameObject("Line").AddComponent<KSlicedSprite>();
		_line.Load(GameOffer.OfferAtlas, "offerLine");
		_line.transform.parent = transform;
		_line.transform.localPosition = new Vector3(0.0f, 0.0f, -0.1f);
		_line.SetBorder(0.0f, 0.0f, 0.0f, 0.0f);

		UpdateLineSize();
	}



	// Properties

	public new string Text
	{
		get { return base.Text; }
		set
		{
			base.Text = value;
			UpdateLineSize();
		}
	}

	public void UpdateLineSize()
	{
		// Text set before Load finds no line yet and is ignored here; Load then sizes the line.
		if(_line == null)
		{
			return;
		}

		Vector2 size = Size;

		if(size.y < 20.0f)
		{
			size.y = 20.0f;
		}

		_line.Size = size;
	}



	// Private variables

	private KSlicedSprite _line;	// Price cross line
}
