using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Раздает нажатие кнопки "назад" (Escape на Android).
/// Нажатие получает только последний добавленный IBackCatcher.
/// </summary>
public class BackButtonHelper : MonoBehaviour
{
    private static BackButtonHelper _instance;

    private readonly List<IBackCatcher> _catchers = new List<IBackCatcher>();

    public static BackButtonHelper Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObject("BackButtonHelper").AddComponent<BackButtonHelper>();
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }

    /// <summary>
    /// Текущий (последний добавленный) обработчик, или null
    /// </summary>
    public IBackCatcher Current
    {
        get
        {
            RemoveDestroyed();
            return _catchers.Count > 0 ? _catchers[_catchers.Count - 1] : null;
        }
    }

    public int Count
    {
        get
        {
            RemoveDestroyed();
            return _catchers.Count;
        }
    }

    /// <summary>
    /// Добавляет обработчик на вершину; если он уже есть, переносит его на вершину
    /// </summary>
    public void Add(IBackCatcher catcher)
    {
        if (catcher == null)
            return;
        _catchers.Remove(catcher);
        _catchers.Add(catcher);
    }

    /// <summary>
    /// Убирает обработчик
    /// </summary>
    public void Free(IBackCatcher catcher)
    {
        _catchers.Remove(catcher);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
            OnBackPressed();
    }

    /// <summary>
    /// Передает нажатие "назад" последнему обработчику
    /// </summary>
    public void OnBackPressed()
    {
        IBackCatcher catcher = Current;
        if (catcher == null)
            return;

        Action action = catcher.OnBackButtonPressed;
        if (action != null)
            action();
    }

    private void RemoveDestroyed()
    {
        // Уничтоженные объекты Unity (диалоги, экраны) больше не обрабатывают нажатие
        _catchers.RemoveAll(c => c is UnityEngine.Object && (UnityEngine.Object)c == null);
    }

    private void OnDestroy()
    {
        if (_instance == this)
            _instance = null;
    }
}
