/*
 * Shows one result statistic as an icon sprite followed by a coloured text label, both created as
 * children by the three-argument Load. The icon sits left of the parent's origin and the label
 * right of it, so the pair is roughly centred on the parent. The SortingOrder and Layer setters
 * pass their value down to both children once they exist.
 */
using UnityEngine;
using Alpha;

public class ResultParameter : KGUI
{
	const float MARGIN = 5f;

	KSprite _icon;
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
			if(_label != null)
			{
				_label.gameObject.layer = value;
			}
		}
	}

	/// <summary>
	/// Always throws; use the overload that takes an icon, a label and a colour.
	/// </summary>
	public override void Load ()
	{
		throw new System.NotImplementedException ("Loading ResultParameter without parameters doesn't supported!");
	}

	public void Load(string icon,string label,Color color)
	{
		_icon = new GameObject("Icon").AddComponent<KSprite>();
		_icon.transform.parent = gameObject.transform;
		_icon.gameObject.layer = gameObject.layer;
		_icon.SortingOrder = this.SortingOrder;
		_icon.Load("Atlases/Gameplay/Gameplay", icon);
		
		_label = new GameObject("Label").AddComponent<KText>();
		_label.transform.parent = this.transform;
		_label.gameObject.layer = gameObject.layer;
		_label.SortingOrder =  this.SortingOrder;
		_label.FontSize = 36;
		_label.FontPath = "Fonts/Rodchenko";
		_label.Text = label;
		_label.Color = color;
		_label.Load();
		// The label's position needs the icon's size and the icon's position needs the label's
		// size, so both are placed only after loading. The label also sits 3 units lower.
		_label.transform.localPosition = new Vector3(_icon.Size.x*0.5f+MARGIN,-3,0);
		
		_icon.transform.localPosition = new Vector3(_label.Size.x*-0.5f-MARGIN,0,0);
		
		base.Load ();
	}

	public override Vector2 Size 
	{
		get { return new Vector2(_label.Size.x+_icon.Size.x+MARGIN,Mathf.Max (_icon.Size.y,_label.Size.y)); }
		set
		{
			throw new System.NotImplementedException ("You can not set the size of BuildingInfo!");
		}
	}
}
