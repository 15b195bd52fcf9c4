using UnityEngine;

/// <summary>
/// Базовый класс для анимаций переходов между сценами
/// </summary>
public class SceneTranslator
{
	public AsyncOperation SceneLoading;

    public GameObject OldScene;
    public GameObject NewScene;
    public bool OperationCompete;

    public virtual void AnimateTranslation()
    {
		Object.Destroy(OldScene);
		SceneLoading = null;
		OperationCompete = true;
    }
}
