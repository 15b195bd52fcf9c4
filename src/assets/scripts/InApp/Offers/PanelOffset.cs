using UnityEngine;
using Alpha;

public class PanelOffset : KGUI
{
	// Public methods

	public override Vector2 Size
	{
		get
		{
			// Width is always zero.
			return new Vector2(0.0f, Height);
		}
		set
		{
			// Only y is kept, truncated toward zero: 12.9 becomes 12.
			Height = (int)value.y;
		}
	}



	// Public variables

	public int Height;	// Offset height
}
