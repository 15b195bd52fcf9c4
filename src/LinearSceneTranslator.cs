/*
 * Slides both scenes horizontally by one screen width over 0.5 seconds with exponential easing.
 * The new scene starts a width away on the far side, and base cleanup runs only when the new
 * scene's move ends.
 */
using UnityEngine;

/// <summary>
/// Горизонтальные переходы со сниганием прежней сцены и появлением новой
/// </summary>
public class LinearSceneTranslator : SceneTranslator
{
	public enum Type
	{
		Left,
		Right
	}
	
    private Type _type;

    public LinearSceneTranslator(Type type)
    {
        _type = type;
    }

    public override void AnimateTranslation()
    {
        // Left gives a negative width, so both scenes move left and the new one starts on the
        // right.
        float offset = _type == Type.Left ? -Help.TargetScreenSize.x : Help.TargetScreenSize.x;
	    
	    NewScene.transform.Translate(-offset, 0, 0);

        new Alpha.ActionTransformTarget(OldScene.transform).RunAction(
            new Alpha.ActionEaseExponentialInOut(
                new Alpha.ActionPositionBy(
                    new Vector3(offset, 0, 0), 0.5f)));
        new Alpha.ActionTransformTarget(NewScene.transform).RunAction(
            new Alpha.ActionSequence(
                new Alpha.ActionEaseExponentialInOut(
                    new Alpha.ActionPositionBy(new Vector3(offset, 0, 0), 0.5f)),
                new Alpha.ActionCallFunc(
                    (target) => { base.AnimateTranslation(); })));
    }
}
