/*
 * Runs a queued tutorial: a character sprite with a speech cloud, an optional pointing hand, and
 * optional voice. AddStep queues a Data step and loads it at once if nothing is showing yet. Each
 * step moves on when the user taps or presses back (Skip) or when the auto-advance coroutine ends,
 * which is the voice length plus 1 s, or 11 s without voice. SkipStep shrinks the current cloud,
 * calls that step's callback and loads the next queued step. When the queue is empty, it destroys
 * the whole control. The character, its collider and the back-button registration are created
 * once; a new cloud and arrow are built for every step.
 */
using UnityEngine;
using Alpha;
using TouchScript.Gestures;
using System.Collections.Generic;

public class TutorialControl : KGUI, IBackCatcher
{
    /// <summary>
    /// Lazily created singleton; a destroyed Unity object compares equal to null, so a new one is
    /// made on next access.
    /// </summary>
    private static TutorialControl _instance;

    /// <summary>
    /// Layer the control and all its children are put on.
    /// </summary>
    const int LAYER = 9;

    /// <summary>
    /// The current step's cloud; set to null as soon as a skip or destroy begins.
    /// </summary>
    public TalkCloud Cloud;
    KSprite _man;
    KSprite _arrow;
    System.Action _callBack;
    /// <summary>
    /// Set by Destroy so taps during the closing animation are ignored.
    /// </summary>
    bool _destroying = false;

    /// <summary>
    /// Auto-advance timer for the current step, kept so Skip can stop it.
    /// </summary>
    System.Collections.IEnumerator _destroyCoroutine;

    public TutorialControl()
    {
        
    }

    public static TutorialControl Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObject("Tutor").AddComponent<TutorialControl>();
            }

            return _instance;
        }
    }

    /// <summary>
    /// Requires Load to have run first, because it touches the character, the arrow and the cloud.
    /// </summary>
    public override int Layer
    {
        get
        {
            return gameObject.layer;
        }
        set
        {
            gameObject.layer = value;
            _man.gameObject.layer = value;
            _arrow.Layer = value;
            Cloud.Layer = value;
        }
    }


    /// <summary>
    /// Steps need Data, so only Load(Data) is usable.
    /// </summary>
    public override void Load()
    {
        throw new System.NotSupportedException("Loading TutorialControl without parameters doesn't supported!");
    }

    /// <summary>
    /// Shows one step: it creates the character once, runs Prepare, builds the cloud, animates,
    /// shows the hand, plays the voice and starts the auto-advance timer.
    /// </summary>
    public void Load(Data data)
    {
        // Set before anything else so that reads of Layer below return this value.
        gameObject.layer = LAYER;

        // The callback belongs to this step and fires when the step is left.
        _callBack = data.CallBack;

        // The character, its collider, the gesture and the back-button registration are created
        // only for the first step.
        if (_man == null)
        {
            _man = new GameObject("Man").AddComponent<KSprite>();
            _man.transform.parent = transform;
            _man.gameObject.layer = Layer;
            _man.SortingOrder = 2;
            _man.Load("Atlases/Tutorial/Tutorial", "TutorMan");

            // The full-screen-sized collider on the character catches taps anywhere, which lets
            // the gesture skip the step.
            BoxCollider2D coll = _man.gameObject.AddComponent<BoxCollider2D>();
            coll.size = Help.TargetScreenSize;

            // When flipped, the character stands at the screen's lower-left and is mirrored; the
            // collider offset points inward so the box covers the screen.
            if (data.FlipMan)
            {
                _man.transform.position = new Vector3(Help.TargetScreenZero.x, Help.TargetScreenZero.y, -5); 
                _man.Sprite.scale = new Vector3(-1, 1, 1);
                coll.offset = new Vector2(Help.TargetScreenSize.x * 0.5f, Help.TargetScreenSize.y * 0.5f);
            }
            else
            {
                _man.transform.position = new Vector3(Help.TargetScreenMax.x, Help.TargetScreenZero.y, -5);
                coll.offset = new Vector2(Help.TargetScreenSize.x * -0.5f, Help.TargetScreenSize.y * 0.5f);
            }

            PressGesture gesture = gameObject.AddComponent<PressGesture>();
            gesture.StateChanged += ((object sender, GestureStateChangeEventArgs e) =>
            {
                // Taps during the final Destroy animation are ignored.
                if (e.State == Gesture.GestureState.Ended && !_destroying)
                {
                    Skip();
                }
            });

            BackButtonHelper.Instance.Add(this);
        }

        // Prepare runs before the cloud is built so it can set up the scene for this step.
        if (data.Prepare != null)
        {
            data.Prepare();
        }

        // The cloud is placed from the character's position and size, so the character must exist
        // first.
        CreateCloud(data.Text, data.FlipMan);

        // For the first step, the character and the cloud both animate in; later steps only pop in
        // the new cloud.
        if (!_isLoaded)
        {
            base.Load();
            AnimateIn();
        }
        else
        {
            Cloud.AnimateIn();
        }

        // A hand is shown only when a target is given; it bobs until it is replaced or removed.
        if (data.Hand != null)
        {
            TutorialHand.ShowHand(data.Hand.Value, 0, data.FlipHand);
        }

        if (data.Voice != null)
        {
            SoundManager.Instance.PlayVoice(data.Voice, 0.5f);
            // Advances 1 s after the voice clip would end.
            _destroyCoroutine = DestroyAsync(data.Voice.length);
        }
        else
        {
            // Without voice, DestroyAsync adds 1 s, so the step advances after 11 s.
            _destroyCoroutine = DestroyAsync(10);
        }

        StartCoroutine(_destroyCoroutine);
    }



    /// <summary>
    /// Queues the step; if no step is showing yet, it dequeues and shows it right away.
    /// </summary>
    public void AddStep(Data data)
    {
        if (data == null)
        {
            return;
        }

        Steps.Enqueue(data);

        // While a step is showing, later steps just wait in the queue for SkipStep.
        if (!_isLoaded)
        {
            Load(Steps.Dequeue());
        }
    }


    /// <summary>
    /// Builds a step from literal text; the character is not flipped.
    /// </summary>
    public void AddStep(string text, AudioClip voice = null, System.Action callBack = null, Vector3? handTarget = null, bool flipHand = false)
    {
        AddStep(new Data() { Text = text, Voice = voice, Hand = handTarget, FlipHand = flipHand, CallBack = callBack });
    }


    /// <summary>
    /// Numbered overloads differ only in which optional parts they pass on to the full form.
    /// </summary>
    public void AddStep(int num, System.Action callback = null)
    {
        AddStep(num, false, null, false, null, callback);
    }


    public void AddStep(int num, Vector3 handTarget, System.Action callback = null)
    {
        AddStep(num, false, handTarget, false, null, callback);
    }

    public void AddStep(int num, Vector3 handTarget, bool flipHand, System.Action callback = null)
    {
        AddStep(num, false, handTarget, flipHand, null, callback);
    }

    public void AddStep(int num, System.Action prepare, System.Action callback)
    {
        AddStep(num, false, null, false, prepare, callback);
    }


    public void AddStep(int num, Vector3 handTarget, System.Action prepare, System.Action callback)
    {
        AddStep(num, false, handTarget, false, prepare, callback);
    }

    /// <summary>
    /// Looks up text and voice by two-digit step number; num 7 gives keys ending in 07.
    /// </summary>
    public void AddStep(int num, bool flipMan, Vector3? handTarget = null, bool flipHand = false, System.Action prepare = null, System.Action callback = null)
    {
        Data data = new Data()
        {
            Text = LangLibrary.GetText(string.Format("Tutorial.Text{0:00}", num)),
            Voice = LangLibrary.GetTutorial(string.Format("dictator_tutorial_{0:00}", num)),
            FlipMan = flipMan,
            Hand = handTarget,
            FlipHand = flipHand,
            Prepare = prepare,
            CallBack = callback
        };

        AddStep(data);
    }

    /// <summary>
    /// Builds the label, wraps it in a TalkCloud above the character, and adds an arrow on the
    /// cloud pointing at the character.
    /// </summary>
    public void CreateCloud(string text, bool flip)
    {
        KText label = new GameObject("Text").AddComponent<KText>();
        label.transform.parent = transform;
        label.gameObject.layer = Layer;
        label.SortingOrder = SortingOrder;
        label.HorizontalAlignment = TextLabel.HorizontalAlignment.Center;
        label.VerticalAlignment = TextLabel.VerticalAlignment.Center;
        label.FontSize = 30;
        label.FontPath = "Fonts/MyriadPro";
        label.Color = Color.white;
        label.Text = text;
        // Wraps text at 80% of the target screen width.
        label.MaxWidth = Help.TargetScreenSize.x * 0.8f;
        label.Load();

        // The cloud sits 5% in from the character's side, 30 units above the top of the character.
        // Its lower corner on that side is used as the anchor, so it grows away from the edge.
        if (flip)
        {
            Cloud = TalkCloud.Create(gameObject, label, 
                new Vector3(Help.TargetScreenZero.x + Help.TargetScreenSize.x * 0.05f, _man.transform.position.y + _man.Size.y + 30, 0),
                "Atlases/Tutorial/Tutorial", "Cloud", Palette.Darkness, true, false, false, tk2dBaseSprite.Anchor.LowerLeft);
        }
        else
        {
            Cloud = TalkCloud.Create(gameObject, label,
                new Vector3(Help.TargetScreenMax.x - Help.TargetScreenSize.x * 0.05f, _man.transform.position.y + _man.Size.y + 30, 0),
                "Atlases/Tutorial/Tutorial", "Cloud", Palette.Darkness, true, false, false, tk2dBaseSprite.Anchor.LowerRight);
        }

        // Clouds start on their own layer, so they are moved to the tutorial layer along with
        // their content.
        Cloud.Layer = Layer;

        // The arrow is a child of the cloud, so it goes away when that cloud is destroyed.
        _arrow = new GameObject("Arrow").AddComponent<KSprite>();
        _arrow.transform.parent = Cloud.transform;
        _arrow.gameObject.layer = Layer;
        _arrow.SortingOrder = 2;
        _arrow.transform.localScale = new Vector3(1, 1, 1);
        _arrow.Color = Palette.Darkness;
        _arrow.Load("Atlases/Tutorial/Tutorial", "Arrow");

        // The arrow sits 150 units in from the anchor corner and is mirrored to match a flipped
        // character.
        if (flip)
        {
            _arrow.Sprite.scale = new Vector3(-1, 1, 1);
            _arrow.transform.localPosition = new Vector3(150, 0, -4);
        }
        else
        {
            _arrow.transform.localPosition = new Vector3(-150, 0, -4);
        }

    }

    /// <summary>
    /// Scales the character and the cloud from zero; the cloud only starts once the character has
    /// finished growing.
    /// </summary>
    public void AnimateIn()
    {
        _man.transform.localScale = new Vector3(0, 0, 0);
        Cloud.transform.localScale = new Vector3(0, 0, 0);

        _man.RunAction(new ActionSequence(new ActionEaseElasticOut(new ActionScaleTo(new Vector3(1, 1, 1), 0.5f), 45.0f.ToRadians()),
                                        new ActionCallFunc((f) =>
                                        {
                                            // The cloud may have been cleared by a skip while the
                                            // character was still animating.
                                            if (Cloud != null)
                                            {
                                                Cloud.AnimateIn();
                                            }
                                        })));
    }

    /// <summary>
    /// Closing sequence: the cloud shrinks, then after 0.3 s the character shrinks, then the
    /// GameObject is destroyed.
    /// </summary>
    public void Destroy()
    {
        // Blocks tap skips from here on.
        _destroying = true;

        BackButtonHelper.Instance.Free(this);

        if (Cloud != null)
        {
            // The character shrink and the object's destruction happen only in this callback.
            Cloud.Destroy(() =>
            {
                _man.RunAction(new ActionSequence(
                                            new ActionDelay(0.3f),
                                            new ActionEaseElasticIn(new ActionScaleTo(new Vector3(0, 0, 0), 0.5f), -45.0f.ToRadians()),
                                            new ActionCallFunc((f) =>
                                            {
                                                Destroy(gameObject);
                                            })));
            });
        }

        // Cleared at once so later skips find no cloud to close again.
        Cloud = null;
    }

    /// <summary>
    /// Stops the pending auto-advance so it can't skip a second time, then advances.
    /// </summary>
    public void Skip()
    {
        if (_destroyCoroutine != null)
        {
            StopCoroutine(_destroyCoroutine);
            _destroyCoroutine = null;
        }

        SkipStep();
    }


    /// <summary>
    /// Leaves the current step: the voice stops, and either the control closes or the next step
    /// loads once the cloud has shrunk.
    /// </summary>
    void SkipStep()
    {
        SoundManager.Instance.StopVoice();

        // No queued steps: the current callback fires, and then the control closes.
        if (Steps.Count == 0)
        {
            if (_callBack != null)
            {
                _callBack();
                _callBack = null;
            }

            // Checked again because the callback may queue steps; if it did, the control stays and
            // a later skip shows them.
            if (Steps.Count == 0)
            {
                Destroy();
            }
            return;
        }

        // Any pointing hand belongs to the step being left.
        TutorialHand.DestroyHand();

        if (Cloud != null)
        {
            // A 1 s pause after the shrink comes before this step's callback and the next step's
            // Load.
            Cloud.Destroy(() =>
            {
                if (_callBack != null)
                {
                    _callBack();
                    _callBack = null;
                }
                // Load replaces `_callBack` with the next step's, so the old one must be called
                // first.
                Load(Steps.Dequeue());
            }, 1.0f);
        }

        // Cleared at once so a repeat skip during the shrink neither shrinks it again nor dequeues
        // another step.
        Cloud = null;
    }


    /// <summary>
    /// Auto-advance timer; the extra second runs past the end of the voice.
    /// </summary>
    System.Collections.IEnumerator DestroyAsync(float delay)
    {
        yield return new WaitForSeconds(delay + 1f);
        SkipStep();
    }

    /// <summary>
    /// Back button acts like a tap: it skips to the next step.
    /// </summary>
    public System.Action OnBackButtonPressed
    {
        get { return Skip; }
    }

    /// <summary>
    /// Pending steps, in order; the step being shown has already been dequeued.
    /// </summary>
    public Queue<Data> Steps = new Queue<Data>();

    /// <summary>
    /// One tutorial step. Hand is a target position, or null for no hand.
    /// </summary>
    public class Data
    {
        public string Text;
        public AudioClip Voice;
        public Vector3? Hand;
        public bool FlipMan;
        public bool FlipHand;
        public System.Action Prepare;
        public System.Action CallBack;
    }
};
