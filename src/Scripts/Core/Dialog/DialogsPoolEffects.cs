/*
 * Manages one shared dimming gradient behind dialogs. Show creates the gradient under the pool
 * root, turns the audio lowpass on and fades the gradient in. Hide fades it out, destroys it and
 * turns the lowpass off. The static _fade field is both the handle and the guard, so one gradient
 * is tracked at a time.
 */
using Alpha;
using UnityEngine;

/// <summary>
/// Эффекты диалогов {Внутренний класс. Не рекомендуется использовать его методы}
/// </summary>
public static class DialogsPoolEffects {

    /// <summary>
    /// Длительность появления фона
    /// </summary>
    private const float _showDuration = 0.3f;

    /// <summary>
    /// Длительность исчезновения фона
    /// </summary>
    private const float _hideDuration = 0.3f;


    /// <summary>
    /// Интенсивность появления фона
    /// </summary>
    private const float _opacity = 0.55f;

    /// <summary>
    /// Фоновый градиент
    /// </summary>
    static RadialGradient _fade;


    /// <summary>
    /// Показать фон
    /// </summary>
    public static void Show() {
        // DialogsPool.ShowNext calls this before taking its dialog from a queue, so Count still
        // includes that dialog. Calls made while the gradient exists do nothing, which pairs each
        // Lowpass(true) with one Lowpass(false).
        if (_fade != null || SceneController.Instance.DialogsPool.Count == 0) {
            return;
        }


        SoundManager.Instance.Lowpass(true);

        _fade = new GameObject("Fade").AddComponent<RadialGradient>();
        _fade.Layer = Dialog.LAYER;
        _fade.ContentSize = Help.TargetScreenSize;
        _fade.transform.parent = SceneController.Instance.DialogsPool.Root;
        _fade.transform.localPosition = new Vector3(-_fade.ContentSize.x * 0.5f, -_fade.ContentSize.y * 0.5f, 10);
        
        _fade.Proportional = false;
        _fade.Color1 = new Color32(6, 0, 39, 255);
        _fade.Color2 = new Color32(6, 0, 39, 0);
        
        _fade.Opacity = 0;
        _fade.UvShift = 0.15f;
        _fade.UvSpread = 0.2f;
        _fade.UpdateView(false);


        // Timeline: a 0.2 s wait, then 0.3 s of sine ease-out that moves UvShift from 0.15 to 0.1
        // and opacity from 0 to 0.55 together. The gradient is fully shown 0.5 s after the call.
        _fade.RunAction(new ActionSequence(
                          new ActionDelay(0.2f),
                          new ActionEaseSinOut(
                              new ActionUnion(
                                  new RadialGradient.ActionUvShiftTo(0.1f,_showDuration),
                                  new ActionOpacityTo(_opacity,_showDuration)
                                  )
                              )
                          )
                        );
    }

    /// <summary>
    /// Скрыть фон
    /// </summary>
    public static void Hide() {
        // Dialogs leave the queues when shown, so a closing dialog is not counted. The fade stays
        // while any other dialog waits.
        if(_fade == null || SceneController.Instance.DialogsPool.Count != 0) {
            return;
        }

        SoundManager.Instance.Lowpass(false);

        _fade.StopAllActions();

        // Timeline: a 0.1 s wait, then 0.3 s of sine ease-in that moves UvShift to 0.15 (0.3 ×
        // 0.5) and opacity to 0, then the gradient object is destroyed.
        _fade.RunAction(new ActionSequence(
                          new ActionDelay(0.1f),
                          new ActionEaseSinIn(
                              new ActionUnion(
                                  new RadialGradient.ActionUvShiftTo(_hideDuration * 0.5f,_hideDuration), 
                                  new ActionOpacityTo(0,_hideDuration)
                                  )
                              ),
                          new ActionDestroy(_fade.gameObject)
                          )
                        );
        // Cleared at once rather than after the 0.4 s fade-out. A Show during that time builds a
        // new gradient while the old one still finishes and destroys itself.
        _fade = null;
    }
}
