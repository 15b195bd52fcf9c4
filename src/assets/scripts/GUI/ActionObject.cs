/*
 * Gives the action system a target on a MonoBehaviour. Actions read and write Position, Rotation
 * and Scale on the transform, and Color and Size, which here are only stored for derived widgets
 * to show. RunAction and the StopAction methods pass this object to SceneController's
 * ActionManager, and OnDestroy removes whatever actions remain. ActionsLocalMode chooses whether
 * Position and Rotation mean the local or the world transform.
 */
using UnityEngine;
using Alpha;

/// <summary>
/// A behaviour that actions can run on: its own transform (local or world, as ActionsLocalMode says),
/// a colour and a size that the widgets deriving from it show, and its visibility (the object's active flag).
/// </summary>
public class ActionObject : MonoBehaviour, IActionTarget {
    [SerializeField]
    protected Color _color = Color.white;

    [SerializeField]
    protected Vector2 _size = Vector2.zero;

    private bool _actionsLocalMode = false;

    protected virtual void Awake() {
    }

    /// <summary>
    /// Actions are stopped only while a SceneController exists; StopAllActions also returns while
    /// it shuts down, so a destroyed object never reaches the manager then.
    /// </summary>
    protected virtual void OnDestroy() {
        if(SceneController.HasInstance) {
            StopAllActions();
        }
    }

    public bool ActionsLocalMode {
        get {
            return _actionsLocalMode;
        }

        set {
            _actionsLocalMode = value;
        }
    }

    public virtual Vector3 Position {
        get {
            return _actionsLocalMode ? transform.localPosition : transform.position;
        }

        set {
            if(_actionsLocalMode) {
                transform.localPosition = value;
            } else {
                transform.position = value;
            }
        }
    }

    /// <summary>
    /// Scale is always localScale, whatever ActionsLocalMode says.
    /// </summary>
    public virtual Vector3 Scale {
        get {
            return transform.localScale;
        }

        set {
            transform.localScale = value;
        }
    }

    /// <summary>
    /// Reads back Unity's Euler angles in 0..360, so setting (0, 0, -90) reads as (0, 0, 270).
    /// </summary>
    public virtual Vector3 Rotation {
        get {
            return _actionsLocalMode ? transform.localRotation.eulerAngles : transform.rotation.eulerAngles;
        }

        set {
            if(_actionsLocalMode) {
                transform.localRotation = Quaternion.Euler(value);
            } else {
                transform.rotation = Quaternion.Euler(value);
            }
        }
    }

    public virtual Color Color {
        get {
            return _color;
        }

        set {
            _color = value;
        }
    }

    public virtual Vector2 Size {
        get {
            return _size;
        }

        set {
            _size = value;
        }
    }

    /// <summary>
    /// activeSelf is the object's own flag, so an object under an inactive parent still reads as
    /// visible.
    /// </summary>
    public virtual bool Visible {
        get {
            return gameObject.activeSelf;
        }

        set {
            gameObject.SetActive(value);
        }
    }

    /// <summary>
    /// Each call is ignored while SceneController shuts down.
    /// </summary>
    public void RunAction(Alpha.Action action) {
        if(SceneController.IsShuttingDown) {
            return;
        }
        SceneController.Instance.ActionManager.AddAction(this, action);
    }

    public void StopAction(Alpha.Action action) {
        if(SceneController.IsShuttingDown) {
            return;
        }
        SceneController.Instance.ActionManager.RemoveAction(this, action);
    }

    public void StopAction(int tag) {
        if(SceneController.IsShuttingDown) {
            return;
        }
        SceneController.Instance.ActionManager.RemoveAction(this, tag);
    }

    public void StopAllActions() {
        if(SceneController.IsShuttingDown) {
            return;
        }
        SceneController.Instance.ActionManager.RemoveTarget(this);
    }
}
