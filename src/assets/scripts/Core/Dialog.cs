using System;
using Alpha;
using UnityEngine;

/// <summary>
/// Абстрактный класс для диалоговых окон в игре
/// </summary>
public class Dialog : KGUI, IBackCatcher {
    /// <summary>
    /// Рекомендованный слой для использования диалога
    /// </summary>
    public const int LAYER = 8;

    /// <summary>
    /// Рекомендованный порядок сортировки для текста диалога.
    /// Для кнопок нужно указывать ORDER+1
    /// Фон диалога имеет порядок 0
    /// </summary>
    public const int ORDER = 1;

    /// <summary>
    /// Идет ли в данный момент анимация закрытия диалога
    /// </summary>
    protected bool isClosing;

    /// <summary>
    /// Действие при нажатии назад, если закрытие диалога не перехвачено
    /// </summary>
    public DialogResult DefaultCloseAnswer = DialogResult.Cancel;

    protected bool isOpening = true;

    /// <summary>
    /// Конструктор, назначение действий на закрытие
    /// </summary>
    protected virtual void Awake() {
        OnCloseHandler += OnClosing;
    }

    /// <summary>
    /// Обработчик, вызываемый при закрытии диалога.
    /// Можно переопределить, но не забывать вызывать при этом базовый класс
    /// </summary>
    public DialogHandler OnCloseHandler { get; set; }

    /// <summary>
    /// Метод, вызываемый при закрытии диалога
    /// Не рекомендуется переопределять. Если нужно что-то определить, то в станартный обработчик OnCloseHandler добавляйте действия
    /// </summary>
    public System.Action CallBack { get; set; }

    /// <summary>
    /// Действия при закрытии диалога
    /// </summary>
    /// <param name="result">результат закрытия диалога</param>
    protected virtual void OnClosing(DialogResult result) {
        isClosing = true;
        SceneController.Instance.TouchEnabled = false;
        DialogsPoolEffects.Hide();
        if (SceneController.Instance.DialogsPool.IsBackAction) {
            FastAnimateOut(CloseBehavior.Destroy);
        } else {
            AnimateOut(CloseBehavior.Destroy);
        }
    }

    /// <summary>
    /// анимация открытия диалога
    /// </summary>
    public virtual void AnimateIn() {
        PostAnimateIn();
    }

    /// <summary>
    /// Открытие диалога без анимации.
    /// </summary>
    public virtual void FastAnimateIn() {
        PostAnimateIn();
    }

    /// <summary>
    /// Пост функция после открытия
    /// </summary>
    private void PostAnimateIn() {
        isOpening = false;
        SceneController.Instance.TouchEnabled = true;
    }

    /// <summary>
    /// анимация закрытия диалога
    /// Не рекомендуется переопределять. Если нужно что-то определить, то в станартный обработчик OnCloseHandler добавляйте действия
    /// </summary>
    /// <param name="afterClose">Действие после закрытия</param>
    public virtual void AnimateOut(CloseBehavior afterClose = CloseBehavior.Destroy) {
        PostAnimateOut(afterClose);
    }

    /// <summary>
    /// Анимация закрытия диалога без анимации.
    /// Например, если диалог не первый в пуле, то первый закроем быстро
    /// Не рекомендуется переопределять. Если нужно что-то определить, то в станартный обработчик OnCloseHandler добавляйте действия
    /// </summary>
    /// <param name="afterClose">Действие после закрытия</param>
    public virtual void FastAnimateOut(CloseBehavior afterClose = CloseBehavior.Destroy) {
        PostAnimateOut(afterClose);
    }

    /// <summary>
    /// Пост обработка закрытия диалога по действию
    /// </summary>
    /// <param name="afterClose">Действие</param>
    private void PostAnimateOut(CloseBehavior afterClose = CloseBehavior.Destroy) {
        switch(afterClose) {
            case CloseBehavior.Hide:
                Visible = false;
                break;
            case CloseBehavior.JustShowNext:
                BackButtonHelper.Instance.Free(this);
                SceneController.Instance.DialogsPool.ShowNext(true);
                break;
            case CloseBehavior.Destroy:
                BackButtonHelper.Instance.Free(this);
                if(CallBack != null) {
                    CallBack();
                }
                SceneController.Instance.DialogsPool.ShowNext();
                UnityEngine.Object.Destroy(this.gameObject);
                break;
        }
    }

    /// <summary>
    /// Вызывает закрытие диалога, если закрытие перехвачено, актионом
    /// </summary>
    /// <param name="res">Действие для закрытия диалога</param>
    public void InvokeClosing(DialogResult res) {
        OnCloseHandler(res);
    }

    /// <summary>
    /// Действия при закрытии диалога
    /// </summary>
    public virtual System.Action OnBackButtonPressed {
        get {
            if(isClosing || isOpening) {
                return null;
            }
            return () => OnCloseHandler(DefaultCloseAnswer);
        }
    }

    /// <summary>
    /// Действия диалога при закрытии
    /// </summary>
    public enum CloseBehavior {
        /// <summary>
        /// Уничтожают диалоговое окно
        /// </summary>
        Destroy = 0,
        /// <summary>
        /// Скрывают диалоговое окно, но данное диалоговое окно остается в пуле и будет вновь отображено, если нажата кнопка назад
        /// Рекомендуется использовать, когда требуется вызывать диалоги из диалогов. Например, при нажатии на кнопке вызывается подтверждение покупки, то есть надо открыть один диалог на основе другого. 
        /// Для этого используется метод DialogsPool.ShowDialogImmediate - его основное отличие, что если диалог не первый в пуле, то закрывает его по этому сценарию.
        /// </summary>
        Hide = 1,
        /// <summary>
        /// Убираются, при этом следующий диалоговое окно показывается без анимации
        /// </summary>
        JustShowNext = 2,
        /// <summary>
        /// То же, что Destroy (так его называют некоторые диалоги)
        /// </summary>
        DestroyOnClose = Destroy,
    }
}
