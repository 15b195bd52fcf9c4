/*
 * Builds and animates a speech-bubble cloud around a KGUI content object. Create attaches a new
 * object to a parent, stores the thin and anchor options, and then calls Load, which adds a sliced
 * sprite sized to the content plus margins and moves the content inside it. AnimateIn scales the
 * cloud up from zero and Destroy scales it back down, and both turn scene touch off until their
 * sequence ends. When a collider is built, a press on it dismisses the cloud, and _destroying
 * makes any dismissal after the first do nothing.
 */
using UnityEngine;
using TouchScript.Gestures;
using System;
using Alpha;

public class TalkCloud : UnityObject
{
    /// <summary>
    /// Margins are these fractions of the sprite's bounds width, and THIN_BORDER replaces BORDER
    /// for the top margin when the cloud is thin.
    /// </summary>
    const float BORDER = 0.4f;
    const float THIN_BORDER = 0.22f;
    public const int ORDER = 3;
    public tk2dSlicedSprite Sprite;
    public KGUI Content;

    ActionTk2dBaseSpriteTarget _cloudTarget;
    bool _destroying = false;

    bool _thin = false;
    tk2dBaseSprite.Anchor _anchor;

    public int Layer
    {
        get
        {
            return gameObject.layer;
        }
        set
        {
            gameObject.layer = value;
            Content.Layer = value;
        }
    }


    public static TalkCloud Create(GameObject parent, KGUI content, Vector3 localPosition, string atlas, string sprite, Color cloudColor, bool center = true, bool buildCollider = true, bool thin = true, tk2dBaseSprite.Anchor anchor = tk2dBaseSprite.Anchor.UpperLeft)
    {
        TalkCloud talk = new GameObject("Cloud").AddComponent<TalkCloud>();
        talk.transform.parent = parent.transform;
        talk.transform.localPosition = localPosition;
        talk.Content = content;
        // Load reads _thin and _anchor, so they must be set before it runs.
        talk._thin = thin;
        talk._anchor = anchor;

        talk.Load(atlas, sprite, cloudColor, center, buildCollider);
        return talk;
    }


    void Load(string atlas, string sprite, Color cloudColor, bool center, bool buildCollider)
    {
        Sprite = gameObject.AddComponent<tk2dSlicedSprite>();
        Sprite.SetSprite(Resources.Load<tk2dSpriteCollectionData>(atlas), sprite);
        Sprite.anchor = _anchor;
        Sprite.SetBorder(BORDER, THIN_BORDER, BORDER, BORDER);
        Sprite.color = cloudColor;
        Sprite.SortingOrder = ORDER;

        // These bounds are taken before dimensions is set, so the margins come from the sprite's
        // default size. For a width of 2 and a thin cloud, left and right are 0.8, top is 0.44 and
        // bottom is 0.8.
        Bounds bounds = Sprite.GetBounds();

        float left = bounds.size.x * BORDER;
        float right = bounds.size.x * BORDER;
        float top = bounds.size.x * (_thin ? THIN_BORDER : BORDER);
        float bottom = bounds.size.x * BORDER;

        float width = left + right;
        float height = top + bottom;

        Vector3 contentSize = Content.Size;
        // The sprite grows to the content size plus the margins, so in that example it is 1.6
        // wider and 1.24 taller than the content.
        Sprite.dimensions = new Vector2(contentSize.x + width, contentSize.y + height);

        Content.transform.parent = Sprite.transform;

        // Content is placed relative to the anchor corner, with z set to -1.1 in each case.
        switch (_anchor)
        {
            case tk2dBaseSprite.Anchor.LowerRight:
                Content.transform.localPosition = new Vector3(-contentSize.x * 0.5f - left, contentSize.y * 0.5f + top, -1.1f);
                break;

            case tk2dBaseSprite.Anchor.LowerLeft:
                Content.transform.localPosition = new Vector3(contentSize.x * 0.5f + right, contentSize.y * 0.5f + top, -1.1f);
                break;

            default:
                Vector3 middle = Sprite.GetBounds().center;
                // The content centres on the resized sprite, then moves by half of top minus
                // bottom. With the example values this moves it 0.18 down.
                Content.transform.localPosition = new Vector3(middle.x, middle.y + (top - bottom) * 0.5f, -1.1f);
                break;
        }

        Content.SortingOrder = ORDER;

        // AnimateIn, Destroy and OnDestroy all run their actions through this target.
        _cloudTarget = new ActionTk2dBaseSpriteTarget(Sprite, true, true);

        if (buildCollider)
        {
            BoxCollider2D collider = gameObject.AddComponent<BoxCollider2D>();
            // The offset is the screen centre minus the cloud's own position.
            collider.offset = Help.ScreenCenter - new Vector3(transform.position.x, transform.position.y, transform.position.z);
            collider.size = Help.TargetScreenSize;

            PressGesture gesture = gameObject.AddComponent<PressGesture>();
            gesture.StateChanged += ((object sender, GestureStateChangeEventArgs e) =>
            {
                if (e.State == Gesture.GestureState.Ended)
                {
                    // Because TalkCloud declares its own Destroy method, this call resolves to
                    // that method with no callback, not to the engine's Destroy.
                    Destroy(null);
                }
            });
        }
    }

    public void AnimateIn(System.Action callBack = null)
    {
        SceneController.Instance.TouchEnabled = false;

        transform.localScale = new Vector3(0, 0, 1);

        _cloudTarget.RunAction(new ActionSequence(new ActionEaseElasticOut(new ActionScaleTo(new Vector3(1, 1, 1), 0.5f), 45.0f.ToRadians()),
                                new ActionCallFunc((f) =>
                                {
                                    SceneController.Instance.TouchEnabled = true;
                                    if (callBack != null)
                                    {
                                        callBack();
                                    }
                                })));
    }

    /// <summary>
    /// Destroy talk cloud
    /// </summary>
    public void Destroy(System.Action callBack, float callBackDelay = 0)
    {
        // Repeated presses or calls start only one shrink sequence.
        if (_destroying)
        {
            return;
        }
        _destroying = true;

        SceneController.Instance.TouchEnabled = false;

        _cloudTarget.RunAction(new ActionSequence(new ActionEaseElasticIn(new ActionScaleTo(new Vector3(0, 0, 1), 0.4f), -45.0f.ToRadians()),
                            new ActionDelay(callBackDelay),
                            new ActionCallFunc((f) =>
                            {
                                SceneController.Instance.TouchEnabled = true;
                                if (callBack != null)
                                {
                                    callBack();
                                }

                                // A GameObject is passed here, so this call resolves to the
                                // engine's Destroy, which later triggers OnDestroy.
                                Destroy(gameObject);
                            })));
    }


    public Vector3 Size
    {
        get
        {
            return Sprite.GetBounds().size;
        }
    }

    protected void OnDestroy()
    {
        // Stops any running scale sequence when the object is destroyed.
        _cloudTarget.StopAllActions();
    }
};
