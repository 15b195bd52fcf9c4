/*
 * Runs scene transitions. SwitchScene records the current root object and starts an additive async
 * load. Update polls every frame: once loading is done, it finds the second root, disables touch
 * and starts the translator's animation. When the translator reports completion, Update re-enables
 * touch, merges the two loaded scenes and fires the pending callbacks once. The singleton
 * component is added to Alpha.SceneController's GameObject on first access.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Определение переходов между сценами (оно особенное в юнити потому что старую и новую сцены нельзя различить без постороннего поиска).
/// </summary>
public class SceneTranslatorManager : MonoBehaviour
{
    /// <summary>
    /// Both scenes must have a root object with this name, because the old and new scenes are told
    /// apart only by which root was recorded before loading.
    /// </summary>
    private const string ROOT_NAME = "SceneRoot";
    
    private SceneTranslator _translator;
    private bool _animationInProgress;
    /// <summary>
    /// Set by SwitchScene and cleared only in an Update that finds no translator, which is the
    /// frame after completion at the earliest.
    /// </summary>
    private bool _transitionInProgress;

    private Action _callback;

    #region Singleton

    private static SceneTranslatorManager _instance = null;

    public static SceneTranslatorManager Instance
    {
        get
        {
            if (_instance == null)
                _instance = Alpha.SceneController.Instance.gameObject.AddComponent<SceneTranslatorManager>();
            return _instance;
        }
    }

    #endregion

    #region Public Methods

    public virtual void SwitchScene(string name, SceneTranslator translator)
    {
        _translator = translator;

        // Must run before the additive load begins, while only the old scene's root exists to be
        // found.
        _translator.OldScene = GameObject.Find(ROOT_NAME);

        _translator.SceneLoading = SceneManager.LoadSceneAsync(name, LoadSceneMode.Additive);

        _transitionInProgress = true;
    }

    #endregion

    #region Unity Callbacks

    private void TranslateScenes()
    {
        Alpha.SceneController.Instance.TouchEnabled = false;

		// Searches every transform and takes the one with the root name that is not the recorded
		// old root; if several match, the last one found wins.
		Transform[] sceneTransforms = FindObjectsOfType<Transform>();
		for (int i = 0; i < sceneTransforms.Length; i++)
		{
			if (sceneTransforms[i].name == ROOT_NAME && sceneTransforms[i].gameObject != _translator.OldScene)
				_translator.NewScene = sceneTransforms[i].gameObject;
		}

		_translator.AnimateTranslation();
    }

    void Update()
    {
        if (_translator == null)
        {
            _animationInProgress = false;
            _transitionInProgress = false;
            return;
        }
        if (_translator.OperationCompete)
        {
            Alpha.SceneController.Instance.TouchEnabled = true;

            // Clearing the translator lets the next Update reset both progress flags.
            _translator = null;

            // Moves what remains of the scene at index 0 into the scene at index 1. The old root
            // has already been destroyed by the translator, so this assumes exactly the old and
            // new scenes are loaded.
            SceneManager.MergeScenes(SceneManager.GetSceneAt(0), SceneManager.GetSceneAt(1));

            if (_callback != null)
            {
                _callback();
                // AddCallback combines delegates, so every callback added since the last
                // transition runs once, in the order added, and then the list is emptied.
                _callback = null;
            }
        }
        else if (_translator.SceneLoading != null)
        {
            if (_translator.SceneLoading.isDone && !_animationInProgress)
            {
                // The flag keeps TranslateScenes from starting again on later frames while the
                // animation is running.
                _animationInProgress = true;
                TranslateScenes();
            }
        }
    }

    #endregion

    #region Getters

    public bool TransitionInProgress
    {
        get { return _transitionInProgress; }
    }

    public bool AnimationInProgress
    {
        get { return _animationInProgress; }
    }

    #endregion

    #region Callbacks

    public void AddCallback(Action callback)
    {
        _callback += callback;
    }

    #endregion
}
