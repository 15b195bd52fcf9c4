/*
 * Moves the old scene 50 units along negative z and attaches a shadow strip at its top edge. After
 * an optional delay, it slides the old scene down by the screen height plus 62 over 0.7 seconds
 * with exponential easing, then runs base cleanup. The new scene is never moved; it is uncovered
 * in place.
 */
using UnityEngine;
using Alpha;

/// <summary>
/// Вертикальный переход сцен -- старая сцена спускается, становится очень маленькой(типа всплыла), и исчезает, под ней появляется новая
/// </summary>
public class VerticalSceneTranslator : SceneTranslator
{
    private const float Z_OFFSET = -50;

    private float _delay;

    public VerticalSceneTranslator(float delay = 0)
    {
        _delay = delay;
    }

    public override void AnimateTranslation()
    {
        var shadowScale = new Vector2(Help.TargetScreenSize.x, 1f);

        OldScene.transform.Translate(0f, 0, Z_OFFSET);

        GameObject shadowGameObj = (GameObject)Object.Instantiate(Resources.Load<GameObject>("SceneShadow"));
        // Parenting makes the shadow move with the old scene and be destroyed with it in base
        // cleanup.
        shadowGameObj.transform.parent = OldScene.transform;

        // The strip is centred horizontally at the top of the target screen and placed one unit
        // further along z than the old scene.
        shadowGameObj.transform.position = new Vector3(Help.ScreenSize.x * 0.5f, Help.TargetScreenMax.y,
            OldScene.transform.position.z + 1);
        shadowGameObj.transform.localScale = shadowScale;
        
        new ActionTransformTarget(OldScene.transform).RunAction(
            new ActionSequence(
                new ActionDelay(_delay), 
                new ActionEaseExponentialInOut(
                    new ActionPositionBy(
                        new Vector3(0f, -Help.TargetScreenSize.y - 62, 0f), 0.7f))
                , new ActionCallFunc(
                    (target) => { base.AnimateTranslation(); })));

    }
}
