/*
 * Shows a number on a red badge sprite next to a text label. The count text is a child of the
 * badge and can be changed later through UpdateCounter. Load builds the three children and lays
 * them out either centred on the parent's origin or left-aligned from it. The SortingOrder and
 * Layer setters forward their value to every child that exists.
 */
using UnityEngine;
using Alpha;

public class SimpleCounter : KGUI
{
	const float MARGIN = 5f;
	
	KSprite _icon;
	KText _counter;
	KText _label;
	
	public override int SortingOrder 
	{
		get {  return base.SortingOrder; }
		set
		{
			base.SortingOrder = value;
			if(_icon != null)
			{
				_icon.SortingOrder = value;
			}
			if(_counter != null)
			{
				_counter.SortingOrder = value;
			}
			if(_label != null)
			{
				_label.SortingOrder = value;
			}
		}
	}
	
	public override int Layer
	{
		get { return base.Layer; }
		set 
		{
			gameObject.layer = value;
			if(_icon != null)
			{
				_icon.gameObject.layer = value;
			}
			if(_counter != null)
			{
				_counter.gameObject.layer = value;
			}
			if(_label != null)
			{
				_label.gameObject.layer = value;
			}
		}
	}
	
	public override void Load ()
	{
		throw new System.NotImplementedException ("Loading SimpleCounter without parameters doesn't supported!");
	}
	
	public void Load(int counter,string label,bool centered = true)
	{
		_icon = new GameObject("CounterBack").AddComponent<KSprite>();
		_icon.transform.parent = gameObject.transform;
		_icon.gameObject.layer = gameObject.layer;
		_icon.SortingOrder = this.SortingOrder;
		_icon.Color = Palette.Red;
		_icon.transform.localPosition = Vector3.zero;
		_icon.Load("Atlases/Gameplay/Gameplay", "ButtonCounter");

		_counter = new GameObject("Counter").AddComponent<KText>();
		_counter.transform.parent = _icon.transform;
		_counter.gameObject.layer = gameObject.layer;
		_counter.SortingOrder =  this.SortingOrder;
		_counter.FontPath = "Fonts/Rodchenko";
		_counter.HorizontalAlignment = TextLabel.HorizontalAlignment.Center;
		_counter.VerticalAlignment = TextLabel.VerticalAlignment.Center;
		_counter.FontSize = 36;
		_counter.Color = Color.white;
		_counter.Text = counter.ToString();
		_counter.transform.localPosition = new Vector3(0,-4,-4);

		_label = new GameObject("Label").AddComponent<KText>();
		_label.transform.parent = this.transform;
		_label.gameObject.layer = gameObject.layer;
		_label.SortingOrder =  this.SortingOrder;
		_label.transform.localPosition = Vector3.zero;
		_label.FontSize = 36;
		_label.FontPath = "Fonts/MyriadPro";
		_label.Text = label;
		_label.Color = Color.black;
		_label.Load();

		// Centred: the badge shifts left by half the label's width plus 5, and the label shifts
		// right by half the badge's width plus 5, leaving a 10-unit gap at the origin. Otherwise,
		// the badge's left edge is at the origin and the left-aligned label starts 10 units past
		// the badge's right edge. Both cases raise the label by 3.
		if(centered)
		{
			_icon.transform.Translate(_label.Size.x*-0.5f-MARGIN,0,0);
			_label.transform.Translate(_icon.Size.x*0.5f+MARGIN,3,-2);
		}
		else
		{
			_icon.transform.Translate(_icon.Size.x*0.5f,0,0);
			_label.transform.Translate(_icon.Size.x+10,3,-2);
			_label.HorizontalAlignment = TextLabel.HorizontalAlignment.Left;
		}

		base.Load();
	}

	public void UpdateCounter(int count)
	{
		_counter.Text = count.ToString();
	}
	
	public override Vector2 Size 
	{
		// The width is the two widths plus both margins, matching the 10-unit gap of the centred
		// layout.
		get { return new Vector2(_label.Size.x+_icon.Size.x+2*MARGIN,Mathf.Max (_icon.Size.y,_label.Size.y)); }
		set
		{
			throw new System.NotImplementedException ("You can not set the size of SimpleCounter!");
		}
	}
}
