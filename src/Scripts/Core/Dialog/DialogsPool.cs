using System;
using System.Collections;
using System.Collections.Generic;
using Alpha;
using TouchScript.Layers;
using UnityEngine;

/// <summary>
/// Класс хранящий очередь диалоговых окон и управляющий их жизненным циклом
/// </summary>
public class DialogsPool {
    /// <summary>
    /// Объект Камеры над камерой игры, которая делает блеклым все на экране
    /// </summary>
    private GameObject _camera;

    /// <summary>
    /// Текущее диалоговое окно, которое отображается
    /// </summary>
    private Dialog _current;

    /// <summary>
    /// Очередь диалогов
    /// </summary>
    private Queue<Dialog> _basePool = new Queue<Dialog>();

    /// <summary>
    /// Очередь диалогов с приоритетом (вызывающиеся по нажатии назад)
    /// </summary>
    private Stack<Dialog> _priorityPool = new Stack<Dialog>();

    private CameraLayer2D _cameraLayer;

    public DialogsPool() {
        _camera = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/modalCamera")) as GameObject;
        _camera.transform.position = Help.ScreenCenter;
        _camera.SetActive(false);
        UnityEngine.Object.DontDestroyOnLoad(_camera.gameObject);

        BoxCollider2D boxCollider = _camera.AddComponent<BoxCollider2D>();
        boxCollider.size = Help.TargetScreenSize;

        _cameraLayer = _camera.GetComponent<CameraLayer2D>();
        TouchScript.TouchManager.Instance.AddLayer(_cameraLayer, 0);
    }

    /// <summary>
    /// В пуле есть диалоги, которые обработываются нажатием назад
    /// </summary>
    public bool IsBackAction {
        get { return _priorityPool.Count > 0; }
    }

    /// <summary>
    /// Отображает диалоговое окно
    /// </summary>
    /// <param name="dialog">Диалоговое окно</param>
    public void ShowDialog(Dialog dialog) {
        _basePool.Enqueue(dialog);
        dialog.Visible = false;

        dialog.transform.parent = _camera.transform;

        if(_current == null && !IsNeedToWait()) {
            ShowNext();
        }
    }

    /// <summary>
    /// Отображает диалоговое окно немедленно. Перемещает текущее диалоговое окно в начало очереди
    /// </summary>
    /// <param name="dialog">Диалоговое окно</param>
    public void ShowDialogImmediate(Dialog dialog) {
        if(_current == null) {
            ShowDialog(dialog);
            return;
        }

        _priorityPool.Push(_current);
        _current.AnimateOut(Dialog.CloseBehavior.Hide);
        _current = null;
        _priorityPool.Push(dialog);
        dialog.Visible = false;

        dialog.transform.parent = _camera.transform;

        if(!IsNeedToWait()) {
            ShowNext();
        }
    }

    /// <summary>
    /// Отображает следующее диалоговое окно. Если диалоговых окон нет, выключает камеру
    /// </summary>
    /// <param name="fast">Если отображать без анимации</param>
    public void ShowNext(bool fast = false) {
        if(_basePool.Count == 0 && _priorityPool.Count == 0) {
            _current = null;
            SceneController.Instance.TouchEnabled = true;
            _camera.SetActive(false);
            return;
        }

        DialogsPoolEffects.Show();
        SceneController.Instance.TouchEnabled = false;
        _camera.SetActive(true);

        int index = TouchScript.TouchManager.Instance.Layers.IndexOf(_cameraLayer);
        if (index > 0)
        {
            TouchScript.TouchManager.Instance.ChangeLayerIndex(index, 0);
        }

        if(_priorityPool.Count > 0) {
            _current = _priorityPool.Pop();
            if(fast) {
                _current.FastAnimateIn();
            } else {
                _current.AnimateIn();
            }
        } else {
            _current = _basePool.Dequeue();
            _current.AnimateIn();
        }
        BackButtonHelper.Instance.Add(_current);

        _current.Visible = true;
    }

    /// <summary>
    /// Проверяет, идет ли в данный момент сцена окончания загрузки. если да, то отображать не будем диалоговое окно, а ждать окончания загрузки
    /// </summary>
    /// <returns>Необходимо ли ждать загрузки сцены</returns>
    private bool IsNeedToWait() {
        if (SceneTranslatorManager.Instance.TransitionInProgress && _waitForLoadingComplete == null) {
            _waitForLoadingComplete = SceneTranslatorManager.Instance.StartCoroutine(WaitForLoadingComplete());
        }
        return _waitForLoadingComplete != null;
    }

    /// <summary>
    /// Корутина ожидания закрытия сцены загрузки
    /// </summary>
    private Coroutine _waitForLoadingComplete;
    private IEnumerator WaitForLoadingComplete() {
        while(SceneTranslatorManager.Instance.TransitionInProgress) {
            yield return null;
        }

        _waitForLoadingComplete = null;
        ShowNext();
    }

    /// <summary>
    /// Количество диалогов в пуле
    /// </summary>
    public int Count {
        get { return _basePool.Count + _priorityPool.Count; }
    }

    public Transform Root { get { return _camera.transform; } }

    public int Length { get { return _basePool.Count; } }
}
