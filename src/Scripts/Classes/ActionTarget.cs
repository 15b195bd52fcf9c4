/*
 * Adapts Unity components to IActionTarget so actions can scale, move, rotate, tint and show or
 * hide them. The base class works on a Transform, choosing local or world position and rotation by
 * a mode flag. It hands start and stop requests to the scene's ActionManager unless the scene is
 * shutting down. The SpriteRenderer, MeshRenderer and two tk2d subclasses keep the transform
 * handling and replace Color and Visible with their component's own properties. The tk2d
 * subclasses can also route Scale to the component instead of the transform.
 */
using UnityEngine;
using System;

namespace Alpha
{
	/**
	 * @brief Wrapper to make Transform component as Action target.
	 * This class is providing basic operations with Transform components:
	 * - scale
	 * - position (unified)
	 * - rotation (eulers)
	 */
	public class ActionTransformTarget : IActionTarget
	{
		private Transform _transform;
		private bool _local;
		
		public ActionTransformTarget(Transform t, bool local = true)
		{
			_transform = t;
			_local = local;
		}
		
		public Transform transform
		{ get { return _transform; } }
		
		/// <summary>
		/// Scale always uses local scale, whatever the local mode flag says.
		/// </summary>
		public virtual Vector3 Scale
		{
			get { return _transform.localScale; }
			set { _transform.localScale = value; }
		}

		public virtual Vector3 Position
		{
			get { return _local ? _transform.localPosition : _transform.position; }
			set
			{
				if (_local) _transform.localPosition = value;
				else _transform.position = value;
			}
		}

		/// <summary>
		/// Rotation is exchanged as Euler angles in degrees; Unity reports them in the 0 to 360
		/// range, so setting -90 on an axis reads back as 270.
		/// </summary>
		public virtual Vector3 Rotation
		{
			get { return _local ? _transform.localRotation.eulerAngles : _transform.rotation.eulerAngles; }
			set
			{
				if (_local) _transform.localRotation = Quaternion.Euler(value);
				else _transform.rotation = Quaternion.Euler(value);
			}
		}

		/// <summary>
		/// A plain transform has no colour, so a colour action on this target throws
		/// NotSupportedException.
		/// </summary>
		public virtual Color Color
		{
			get { throw new NotSupportedException("Color is not supported by Transform component"); }
			set { throw new NotSupportedException("Color is not supported by Transform component"); }
		}

		/// <summary>
		/// Visibility here toggles the whole GameObject, so hiding it also deactivates its children
		/// and components.
		/// </summary>
		public virtual bool Visible
		{
			get { return _transform.gameObject.activeSelf; }
			set { _transform.gameObject.SetActive(value); }
		}
		
		/// <summary>
		/// Changing the mode switches later Position and Rotation reads and writes between local
		/// and world space.
		/// </summary>
		public virtual bool ActionsLocalMode
		{
			get { return _local; }
			set { _local = value; }
		}
		
		public virtual void RunAction(Action action)
		{
            // During scene shutdown the request is dropped without reaching the ActionManager.
            if (SceneController.IsShuttingDown)
                return;
			SceneController.Instance.ActionManager.AddAction(this, action);
		}

		public void StopAction(Action action)
		{
            if (SceneController.IsShuttingDown)
                return;
			SceneController.Instance.ActionManager.RemoveAction(this, action);
		}
		
		/// <summary>
		/// Removes the actions that carry this tag, not a specific action instance.
		/// </summary>
		public void StopAction(int tag)
		{
            if (SceneController.IsShuttingDown)
                return;
			SceneController.Instance.ActionManager.RemoveAction(this, tag);
		}
		
		public void StopAllActions()
		{
            if (SceneController.IsShuttingDown)
                return;
			SceneController.Instance.ActionManager.RemoveTarget(this);
		}
	}


	/**
	 * @brief Wrapper to make SpriteRenderer as Action target.
	 */
	public sealed class ActionSpriteRendererTarget : ActionTransformTarget
	{
		private SpriteRenderer _renderer;
		
		public ActionSpriteRendererTarget(SpriteRenderer t, bool local = true) : base(t.transform, local)
		{
			_renderer = t;
		}
		
		public override Color Color
		{
			get { return _renderer.color; }
			set { _renderer.color = value; }
		}
		
		/// <summary>
		/// Visibility here only enables or disables the renderer, and the GameObject stays active.
		/// </summary>
		public override bool Visible
		{
			get { return _renderer.enabled; }
			set { _renderer.enabled = value; }
		}
		
		public SpriteRenderer Target
		{ get { return _renderer; } }
	}

	/**
	 * @brief Wrapper to make MeshRenderer as Action target.
	 */
    public sealed class ActionMeshRendererTarget : ActionTransformTarget
    {
        private Renderer _renderer;

        public ActionMeshRendererTarget(MeshRenderer t, bool local = true)
            : base(t.transform, local)
        {
            _renderer = t;
        }

        public override Color Color
        {
            get { return _renderer.sharedMaterial.color; }
            // Writes sharedMaterial, so the colour applies to the material used by every renderer
            // that shares it, not only to this one.
            set { _renderer.sharedMaterial.color = value; }
        }

        public override bool Visible
        {
            get { return _renderer.enabled; }
            set { _renderer.enabled = value; }
        }
    }


	/**
	 * @brief Wrapper to make tk2dBaseSprite as Action target.
	 */
	public sealed class ActionTk2dBaseSpriteTarget : ActionTransformTarget
	{
		private tk2dBaseSprite _target;
		/// <summary>
		/// When true, Scale reads and writes the Transform; when false, it uses the sprite's own
		/// scale property, which is the default for this wrapper.
		/// </summary>
		private bool _transformScale;
		
		public ActionTk2dBaseSpriteTarget(tk2dBaseSprite t, bool transformScale = false, bool local = true) 
			: base(t.transform, local)
		{
			_target = t;
			_transformScale = transformScale;
		}
		
		public override Vector3 Scale
		{
			get { return _transformScale ? base.Scale : _target.scale; }
			set { if (_transformScale) base.Scale = value; else _target.scale = value; }
		}
		
		public override Color Color
		{
			get { return _target.color; }
			set { _target.color = value; }
		}
		
		public override bool Visible
		{
			// The Renderer is looked up with GetComponent on each access.
			get { return _target.GetComponent<Renderer>().enabled; }
			set { _target.GetComponent<Renderer>().enabled = value; }
		}
	}
	
	
	/**
	 * @brief Wrapper to make tk2dTextMesh as Action target.
	 */
	public sealed class ActionTk2dTextMeshTarget : ActionTransformTarget
	{
		private tk2dTextMesh _target;
		private bool _transformScale;
		
		/// <summary>
		/// Unlike the sprite wrapper, scaling goes to the Transform by default here.
		/// </summary>
		public ActionTk2dTextMeshTarget(tk2dTextMesh t, bool transformScale = true, bool local = true) 
			: base(t.transform, local)
		{
			_target = t;
			_transformScale = transformScale;
		}
		
		public override Vector3 Scale
		{
			get { return _transformScale ? base.Scale : _target.scale; }
			set { if (_transformScale) base.Scale = value; else _target.scale = value; }
		}
		
		public override Color Color
		{
			get { return _target.color; }
			set { _target.color = value; }
		}
		
		public override bool Visible
		{
			get { return _target.GetComponent<Renderer>().enabled; }
			set { _target.GetComponent<Renderer>().enabled = value; }
		}
	}
}
