/*
 * Shows the logo sprite driven by one appearance value. Awake loads the sprite, when one is
 * assigned, and sets the value to 0. Each set of Value scales the sprite by the value and sets its
 * alpha to the value clamped into 0..1. CreateActionValueTo returns an action that moves Value
 * linearly to a target over a duration.
 */
using Alpha;
using UnityEngine;

/// <summary>
/// Логотип игры в главном меню (префаб Prefabs/MainMenuLogo). Value - степень его появления:
/// 0 - скрыт (масштаб 0, прозрачен), 1 - показан полностью. Size - размер логотипа (по нему выстраиваются кнопки).
/// </summary>
public class MainMenuLogo : KGUI
{
    [SerializeField]
    private KSprite _logo;
    [SerializeField]
    private string _collectionPath = "Atlases/MainMenu/MainMenu";
    [SerializeField]
    private string _spriteName = "Logo";

    private float _value;

    protected override void Awake()
    {
        base.Awake();
        if (_logo != null)
        {
            _logo.Load(_collectionPath, _spriteName);
        }
        Value = 0f;
    }

    public float Value
    {
        get { return _value; }

        set
        {
            _value = value;
            if (_logo == null)
                return;
            // Values above 1 still enlarge the logo while alpha stays 1; negative values give
            // scale 0.
            float scale = Mathf.Max(0f, value);
            _logo.transform.localScale = new Vector3(scale, scale, 1f);
            Color c = _logo.Color;
            c.a = Mathf.Clamp01(value);
            _logo.Color = c;
        }
    }

    public ActionInterval CreateActionValueTo(float value, float duration)
    {
        return new ActionValueTo(value, duration);
    }

    private class ActionValueTo : ActionInterval
    {
        private float _to;
        private float _from;

        public ActionValueTo(float value, float duration) : base(duration)
        {
            _to = value;
        }

        internal override void Start(IActionTarget target)
        {
            base.Start(target);
            // The start value is read when the action starts, not when it is built, so it eases
            // from wherever the logo is then: from 0 to 1 at f = 0.5 gives 0.5.
            _from = ((MainMenuLogo)target).Value;
        }

        internal override void Update(float f)
        {
            ((MainMenuLogo)_target).Value = _from + (_to - _from) * f;
        }
    }
}
