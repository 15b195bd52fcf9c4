/*
 * Shows one animated hand sprite at a time, either bobbing at a point or swiping between two
 * points. The static ShowHand methods remove any current hand with an animation before creating a
 * new one. Awake makes the new hand the tracked instance only if none is tracked, which Destroy
 * allows by clearing `_instance` first. Each Load overload builds the sprite and starts an endless
 * or counted action loop.
 */
using System;
using UnityEngine;

using Alpha;

public class TutorialHand : KSprite
{
    /// <summary>
    /// The hand currently tracked; null after Destroy.
    /// </summary>
    static TutorialHand _instance;

    /// <summary>
    /// Point mode; a count of 0 bobs forever.
    /// </summary>
    public static void ShowHand(Vector3 pos, int count = 0, bool flip = false)
    {
        if (_instance != null)
        {
            // Destroy clears `_instance` before the new hand's Awake runs, so the new hand becomes
            // the instance.
            _instance.Destroy(true);
        }

        new GameObject("Hand").AddComponent<TutorialHand>().Load(pos, count, flip);
    }


    /// <summary>
    /// Swipe mode from one point to another; a count below 1 loops forever.
    /// </summary>
    public static void ShowHand(Vector3 from, Vector3 to, int count = 0, bool flip = false)
    {
        if (_instance != null)
        {
            _instance.Destroy(true);
        }

        new GameObject("Hand").AddComponent<TutorialHand>().Load(from, to, count, flip);
    }

    /// <summary>
    /// Removes the current hand with its shrink animation, if there is one.
    /// </summary>
    public static void DestroyHand()
    {
        if (_instance != null)
        {
            _instance.Destroy(true);
        }
    }


    /// <summary>
    /// Called when AddComponent creates the hand; a hand made while another is still tracked does
    /// not replace it.
    /// </summary>
    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
    }


    /// <summary>
    /// The hand needs a position, so only the overloads with arguments work.
    /// </summary>
    public override void Load()
    {
        throw new System.NotSupportedException("Loading TutorialControl without parameters doesn't supported!");
    }

    /// <summary>
    /// Pops the hand in at `position` and moves it 20 units along y and back, downward first, or
    /// upward first when flipped.
    /// </summary>
    public void Load(Vector3 position, int count = 0, bool flip = false)
    {
        base.Load("Atlases/Tutorial/Tutorial", "Hand");

        // Only the local copy of the parameter changes; the hand is kept at z = 0.
        position.z = 0;
        SortingOrder = 2;
        transform.localPosition = position;
        transform.localScale = new Vector3(0, 0, 0);

        this.Sprite.FlipY = flip;

        // With a count, the hand bobs that many times and then shrinks to zero. The object stays
        // and remains `_instance` until the next ShowHand or DestroyHand.
        if (count > 0)
        {
            // Each bob is 0.5 s out and 0.5 s back, so count 3 gives 3 s of motion between the 0.5
            // s grow and the 0.5 s shrink.
            var seq = new ActionSequence(new ActionEaseBackOut(new ActionScaleTo(1, 0.5f), 1.70158f),
                new ActionRepeat(
                    new ActionSequence(
                        new ActionEaseExponentialOut(new ActionPositionBy(0, flip ? 20 : -20, 0, 0.5f)),
                        new ActionEaseExponentialIn(new ActionPositionBy(0, flip ? -20 : 20, 0, 0.5f))
                        ),
                count),
                new ActionEaseElasticIn(new ActionScaleTo(0, 0.5f), -45.0f.ToRadians()));
            RunAction(seq);
        }
        else
        {
            // Without a count, the endless bob starts only after the 0.5 s elastic grow has
            // finished.
            RunAction(new ActionSequence(new ActionEaseElasticOut(new ActionScaleTo(1, 0.5f), 45.0f.ToRadians()),
                        new ActionCallFunc((f) => {
                            RunAction(new ActionRepeatForever(
                            new ActionSequence(
                                new ActionEaseExponentialOut(new ActionPositionBy(0, flip ? 20 : -20, 0, 0.5f)),
                                new ActionEaseExponentialIn(new ActionPositionBy(0, flip ? -20 : 20, 0, 0.5f))
                            )));
                        })));
        }
    }

    /// <summary>
    /// Repeats a swipe cycle: the hand appears at `from`, fades and scales in, slides to `to`, then
    /// grows and fades out.
    /// </summary>
    public void Load(Vector3 from, Vector3 to, int count = 0, bool flip = false)
    {
        base.Load("Atlases/Tutorial/Tutorial", "Hand");

        from.z = 0;
        to.z = 0;
        SortingOrder = 2;
        transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
        this.Sprite.FlipY = flip;
        // Starts transparent at scale 1.3 so the first cycle fades in like the later ones.
        Color = Palette.WhiteTransparent;

        // One cycle lasts 2.2 s: 0.3 s appear, 0.2 s wait, 0.7 s move, 0.5 s fade, 0.5 s wait. It
        // jumps back to `from` at the start of each cycle.
        var seq = new ActionSequence(
            new ActionCallFunc((obj) => { transform.localPosition = from; }),
            new ActionEaseBackOut(new ActionUnion(new ActionScaleTo(1, 0.3f), new ActionOpacityTo(1, 0.3f)), 1.70158f),
            new ActionDelay(0.2f),
            new ActionEaseSinInOut(new ActionPositionTo(to, 0.7f)),
            new ActionEaseBackIn(new ActionUnion(new ActionScaleTo(1.3f, 0.5f), new ActionOpacityTo(0, 0.5f)), 1.70158f),
            new ActionDelay(0.5f));

        // A count of 0 or less loops forever.
        if (count < 1)
        {
            RunAction(new ActionRepeatForever(seq));
        }
        else
        {
            RunAction(new ActionRepeat(seq, count));
        }
        
    }

    /// <summary>
    /// Clears the tracked instance first, so a new hand can be created while this one is still
    /// shrinking.
    /// </summary>
    public void Destroy(bool animate = true)
    {
        _instance = null;

        // The animated path shrinks over 0.5 s and then destroys the object through an action;
        // otherwise the object is destroyed immediately.
        if (animate)
        {
            RunAction(new ActionSequence(new ActionEaseElasticIn(new ActionScaleTo(new Vector3(0, 0, 0), 0.5f), -45.0f.ToRadians()),
                                        new ActionDestroy(gameObject)));
        }
        else
        {
            Destroy(gameObject);
        }
    }
};
