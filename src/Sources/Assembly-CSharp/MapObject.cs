/*
 * Map objects form a parent/child tree that follows the transform hierarchy. Each node passes
 * action requests to the scene controller's action manager. Each node also works out a displayed
 * color from its own color and the displayed color of its nearest MapObject ancestor. A change to
 * the color recomputes the node, then walks down through _children when this node's CascadeColor
 * or CascadeOpacity flag allows it. AddChild and RemoveChild keep _children, _parent and
 * transform.parent in step and recompute the moved child's color. OnDestroy stops the node's
 * actions and takes it out of its parent.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapObject : UnityObject, Alpha.IActionTarget
{
	public bool CascadeColor;
	
	public virtual bool Visible {
		get { return transform.gameObject.activeSelf; }
		set { transform.gameObject.SetActive(value); }
	}
	
	#region Actions
	
	[SerializeField]
	private bool _actionsLocalMode = true;
	public virtual bool ActionsLocalMode
	{
		get { return _actionsLocalMode; }
		set { _actionsLocalMode = value; }
	}
	
	public virtual Vector3 Scale
	{
		get { return transform.localScale; }
		set { transform.localScale = value; }
	}

	/// <summary>
	/// Position and Rotation use local transform values when _actionsLocalMode is on (the default)
	/// and world values when it is off, so actions that drive these properties follow that mode.
	/// </summary>
	public virtual Vector3 Position
	{
		get { return _actionsLocalMode ? transform.localPosition : transform.position; }
		set
		{
			if (_actionsLocalMode)
				transform.localPosition = value;
			else
				transform.position = value;
		}
	}
	
	public virtual Vector3 Rotation
	{
		// The getter turns the stored quaternion back into euler angles, so the value read can
		// differ from the value set; for example, setting -90 on an axis reads back as 270.
		get { return _actionsLocalMode ? transform.localRotation.eulerAngles : transform.rotation.eulerAngles; }
		set
		{
			if (_actionsLocalMode)
				transform.localRotation = Quaternion.Euler(value);
			else
				transform.rotation = Quaternion.Euler(value);
		}
	}

	// Actions
	public virtual void RunAction(Alpha.Action action)
	{
		// Each action call is skipped while the scene controller is shutting down, so teardown,
		// including OnDestroy, does not reach the action manager at that time.
		if (!Alpha.SceneController.IsShuttingDown)
			Alpha.SceneController.Instance.ActionManager.AddAction(this, action);
	}
	
	public void StopAction(Alpha.Action action)
	{
		if (!Alpha.SceneController.IsShuttingDown)
			Alpha.SceneController.Instance.ActionManager.RemoveAction(this, action);
	}

	public void StopAction(int tag)
	{
		if (!Alpha.SceneController.IsShuttingDown)
			Alpha.SceneController.Instance.ActionManager.RemoveAction(this, tag);
	}
	
	public void StopAllActions()
	{
		if (!Alpha.SceneController.IsShuttingDown)
			Alpha.SceneController.Instance.ActionManager.RemoveTarget(this);
	}
	
	protected virtual void OnDestroy()
	{
		// Actions are stopped before detaching, so the action manager keeps no entry for a
		// destroyed object; the node is then removed from its parent's child list.
		StopAllActions();
		RemoveFromParent();
	}

	#endregion
	
	#region Cascaded values
	
	public bool CascadeOpacity = true;
	
	[SerializeField] protected Color _color = Color.white;
	
	[HideInInspector]
	[SerializeField] protected Color _displayedColor = Color.white;
	
	protected virtual void OnValidate()
	{
		UpdateAndCascadeColor();
	}

	public float Opacity
	{
		get { return Color.a; }
		// This goes through the Color setter, so a change to opacity also starts the cascade.
		set { Color = Help.SetOpacity(Color, value); }
	}
	
	public virtual Color Color
	{
		get { return _color; }
		set
		{
			// An equal color returns early, which skips recomputing this node and everything below
			// it.
			if (_color == value)
				return;
			_color = value;
			UpdateAndCascadeColor();
		}
	}
	
	public Color DisplayedColor
	{
		get { return _displayedColor; }
	}
	
	public float DisplayedOpacity
	{
		get { return _displayedColor.a; }
	}
	
	protected MapObject GetParent(bool force = false)
	{
		// The parent is cached; when it is not set, the code walks up the transform ancestors to
		// the first one that has a MapObject.
		if (_parent != null)
			return _parent;
		
		_parent = null;
		for (Transform t = transform.parent; t != null; t = t.parent) {
			_parent = t.gameObject.GetComponent<MapObject>();
			if (_parent != null)
				break;
		}
		
		return _parent;
	}
	
	/// <summary>
	/// The parent's CascadeColor and CascadeOpacity flags decide whether this node multiplies its
	/// color into the parent's displayed color or replaces it. With no MapObject parent, the
	/// displayed color is just _color. Example: a parent displayed color of (0.5, 0.5, 0.5, 0.8)
	/// and an own color of (1, 0, 0, 0.5), with both parent flags on, gives (0.5, 0, 0, 0.4).
	/// </summary>
	protected virtual void UpdateAndCascadeColor()
	{
		var parent = GetParent();
		var newColor = Color.white;
		if (parent != null) {
			newColor = parent.DisplayedColor;
			if (parent.CascadeColor) {
				newColor.r *= _color.r;
				newColor.g *= _color.g;
				newColor.b *= _color.b;
			} else {
				newColor.r = _color.r;
				newColor.g = _color.g;
				newColor.b = _color.b;
			}
			
			if (parent.CascadeOpacity)
				newColor.a *= _color.a;
			else
				newColor.a = _color.a;
		} else {
			newColor = _color;
		}
		
		bool rgbChanged = _displayedColor.r != newColor.r || _displayedColor.g != newColor.g || _displayedColor.b != newColor.b;
		bool opacityChanged = _displayedColor.a != newColor.a;
		
		if (rgbChanged || opacityChanged) {
			_displayedColor = newColor;
			OnColorChanged();
			
			// Children are recomputed only when a channel changed and this node's own flag for
			// that channel is set, so the recursion stops at the first node that does not change.
			if (rgbChanged && CascadeColor || opacityChanged && CascadeOpacity)
				for (int i = 0; i < _children.Count; i++)
					_children[i].UpdateAndCascadeColor();
		}
	}
	
	protected virtual void OnColorChanged() {}
	
	#endregion
	
	#region Children
	
	[SerializeField]
	protected List<MapObject> _children = new List<MapObject>();
	
	private MapObject _parent;
	
	public void AddChild(MapObject child)
	{
		// Detaching from the previous parent first keeps the child in only one _children list.
		var oldParent = child.GetParent(false);
		if (oldParent != null)
			oldParent.RemoveChild(child);
		
		_children.Add(child);
		child._parent = this;
		child.transform.parent = transform;
		// The color is recomputed after _parent is set, so the new parent's displayed color is the
		// one used.
		child.UpdateAndCascadeColor();
	}
	
	public bool RemoveChild(MapObject child)
	{
		// Returns false without changing anything when the child belongs to another parent or to
		// none.
		if (child.GetParent(false) != this)
			return false;
		
		bool ok = _children.Remove(child);
		if (ok) {
			child._parent = null;
			// Clearing the transform parent makes the child a scene root, so its recompute falls
			// back to its own color.
			child.transform.parent = null;
			child.UpdateAndCascadeColor();
		}
		return ok;
	}
	
	public void RemoveFromParent()
	{
		var parent = GetParent(false);
		if (parent == null)
			return;
		
		parent.RemoveChild(this);
	}
	
	public MapObject[] GetChildren()
	{
		// Returns a copy, so callers can add or remove children while they loop over it.
		return _children.ToArray();
	}
	
	#endregion
}
