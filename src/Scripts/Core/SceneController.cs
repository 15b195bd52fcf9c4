using System.Collections;
using UnityEngine;

namespace Alpha
{
	/**
	 * @brief What a screenshot shows: the game world as the camera sees it.
	 */
	public enum ViewType
	{
		World
	}


	/**
	 * @brief The game's controller: made on first use and kept for the whole run (the scenes are
	 * switched additively around it, and the dialogs' camera it owns lives across scenes).
	 * It steps the actions once a frame, holds the dialogs, and turns touches on and off.
	 */
	public class SceneController : MonoBehaviour
	{
		private static SceneController _instance;
		private static bool _quitting;
		private static SceneController _quitOwner;
		private static bool _quitOwnerDestroyed;
		private static int _destroyedFrame = -1;

		private ActionManager _actionManager = new ActionManager();
		private DialogsPool _dialogsPool;
		private TouchScript.Layers.CameraLayer2D _cameraLayer;

		public static SceneController Instance
		{
			get
			{
				if (_instance == null)
				{
					GameObject go = new GameObject("SceneController");
					_instance = go.AddComponent<SceneController>();
					DontDestroyOnLoad(go);
				}
				return _instance;
			}
		}

		/**
		 * True once the application quits, and in the frame the controller is destroyed:
		 * no action may be run then (it would make a new controller while everything goes away).
		 */
		public static bool IsShuttingDown
		{
			get
			{
				// A quit whose controller was dropped without a message (the engine starting afresh) no longer counts.
				if (_quitting && !_quitOwnerDestroyed && _quitOwner == null)
					_quitting = false;
				return _quitting || _destroyedFrame == Time.frameCount;
			}
		}

		internal static bool HasInstance
		{ get { return _instance != null; } }

		public ActionManager ActionManager
		{ get { return _actionManager; } }

		public DialogsPool DialogsPool
		{
			get
			{
				if (_dialogsPool == null)
					_dialogsPool = new DialogsPool();
				return _dialogsPool;
			}
		}

		/** While false, taps reach no gesture. */
		public bool TouchEnabled
		{
			get { return CameraLayer.enabled; }
			set { CameraLayer.enabled = value; }
		}

		/** The touch layer of the scene's camera: the dialogs' modal camera has its own, in front of it. */
		private TouchScript.Layers.CameraLayer2D CameraLayer
		{
			get
			{
				if (_cameraLayer == null)
				{
					_cameraLayer = Camera.main.GetComponent<TouchScript.Layers.CameraLayer2D>();
					if (_cameraLayer == null)
						_cameraLayer = Camera.main.gameObject.AddComponent<TouchScript.Layers.CameraLayer2D>();
				}
				return _cameraLayer;
			}
		}

		public Camera camera
		{ get { return Camera.main; } }

		/**
		 * Takes a picture of the given part of the screen at the end of the frame and gives it to the callback.
		 * Nothing is drawn here, so the picture is a blank texture of the part's size.
		 */
		public void TakeScreenshot(ViewType view, Rect rect, System.Action<Texture2D> callback)
		{
			StartCoroutine(TakeScreenshotCoroutine(view, rect, callback));
		}

		private IEnumerator TakeScreenshotCoroutine(ViewType view, Rect rect, System.Action<Texture2D> callback)
		{
			yield return new WaitForEndOfFrame();

			int width = Mathf.Max(1, Mathf.RoundToInt(rect.width));
			int height = Mathf.Max(1, Mathf.RoundToInt(rect.height));
			Texture2D texture = new Texture2D(width, height);
			texture.name = "Screenshot " + view;
			if (callback != null)
				callback(texture);
		}

		private void Awake()
		{
			if (_instance != null && _instance != this)
			{
				Destroy(this);
				return;
			}
			_instance = this;
			_quitting = false;
			_quitOwner = null;
			_destroyedFrame = -1;
			TouchEnabled = true;
		}

		private void Update()
		{
			_actionManager.Update(Time.deltaTime);
		}

		private void OnApplicationQuit()
		{
			_quitting = true;
			_quitOwner = this;
			_quitOwnerDestroyed = false;
		}

		private void OnDestroy()
		{
			if (!ReferenceEquals(_instance, this))
				return;
			_destroyedFrame = Time.frameCount;
			if (ReferenceEquals(_quitOwner, this))
				_quitOwnerDestroyed = true;
		}
	}
}
