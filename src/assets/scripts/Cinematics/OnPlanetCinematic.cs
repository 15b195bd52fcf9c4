/*
 * Plays a scenario's comic as a timed slideshow of picture panels with captions and voice, then
 * invokes a callback. Show creates the object and hides the quest button. Load builds the caption,
 * a full-screen tap area and a skip button, then schedules the first panel one second later. Each
 * Step adds a sliding picture, swaps the caption, plays that panel's voice, advances _step and
 * schedules the next NextStep. _nextStep holds the pending timer: a tap cancels it and advances at
 * once, skip cancels it and finishes, and once _step reaches ComixLength the callback runs.
 */
using System.Collections;
using UnityEngine;

using Alpha;

public class ScenarioComix : ActionObject
{
    private KText _text;
    private ContextButton _skipButton;
    private Scenario _scenario;
    private System.Action _callback;
    private int _step;
    private Coroutine _nextStep;

    public static ScenarioComix Show(Scenario scenario, System.Action callback)
    {
        var obj = new GameObject("Comix").AddComponent<ScenarioComix>();
        obj.transform.position = Help.Translate(Help.ScreenCenter, 0, 0, -1);
        obj.Load(scenario, callback);
        QuestControl.Instance.HideButton(true);
        return obj;
    }

    private void Load(Scenario scenario, System.Action callback)
    {
        _scenario = scenario;
        _callback = callback;

        _text = new GameObject("Text").AddComponent<KText>();
        _text.transform.parent = transform;
        _text.transform.localPosition = new Vector3(0, -250, -1);
        _text.FontPath = "Fonts/MyriadPro";
        _text.FontSize = 40;
        _text.Color = Color.white;
        _text.MaxWidth = Help.ScreenSize.x * 0.8f;
        _text.Text = string.Empty;
        _text.Load();

        // The collider is as large as the target screen. Its offset cancels the text's local
        // position of (0, -250), so the collider is centred on the comic's origin and a tap
        // anywhere counts.
        var collider = _text.gameObject.AddComponent<BoxCollider2D>();
        collider.size = Help.TargetScreenSize;
        collider.offset = -collider.transform.localPosition;

        var tapGesture = collider.gameObject.AddComponent<TouchScript.Gestures.TapGesture>();
        tapGesture.StateChanged += (sender, e) =>
        {
            // Only a finished tap with a step pending advances the comic. After skip sets
            // _nextStep to null, further taps are ignored. The timer is stopped before stepping so
            // it cannot fire a second step.
            if (e.State != TouchScript.Gestures.Gesture.GestureState.Ended || _nextStep == null)
            {
                return;
            }
            SoundManager.Instance.StopVoice();
            StopCoroutine(_nextStep);
            _nextStep = null;
            if (_step < _scenario.ComixLength)
            {
                Step();
            }
            else
            {
                if (_callback != null)
                {
                    _callback();
                }
            }
        };

        // SkipButton
        _skipButton = new GameObject("SkipButton").AddComponent<ContextButton>();
        _skipButton.transform.parent = transform;
        _skipButton.Load("SkipIcon", "Comix.Skip");
        // The button's half size plus 20 keeps its edges 20 units in from the corner at the
        // origin, and its z is 2 units in front of the comic.
        _skipButton.transform.position = new Vector3(
            _skipButton.Size.x * 0.5f + 20,
            _skipButton.Size.y * 0.5f + 20,
            transform.position.z - 2.0f);
        _skipButton.OnPressed += (sender, e) =>
        {
            SoundManager.Instance.StopVoice();
            if (_nextStep != null)
            {
                StopCoroutine(_nextStep);
                _nextStep = null;
            }
            if (_callback != null)
            {
                _callback();
            }
        };
        Animations.HorizontalFlipIn(_skipButton, 0.0f, null, 1.0f);
        // The first panel appears after one second, or sooner if the player taps during that wait.
        _nextStep = StartCoroutine(NextStep(1));
    }

    private void Step()
    {
        var picture = new GameObject(_step.ToString()).AddComponent<KSprite>();
        picture.Load("Atlases/Scenarios/Scenarios", "Photo");
        picture.transform.parent = transform;
        // Each panel starts just past the right edge of the target screen. Its z drops 0.2 per
        // step, so later panels sit in front of earlier ones.
        picture.transform.position = new Vector3(
            Help.TargetScreenSize.x + picture.Size.x * 0.5f + 10,
            Help.TargetScreenCenter.y + 150,
            transform.position.z - 0.2f * _step);
        picture.ActionsLocalMode = true;

        // image
        var img = new GameObject("Img").AddComponent<KSprite>();
        img.transform.parent = picture.transform;
        img.transform.localPosition = new Vector3(0, 0, -0.1f);
        // The art is picked by panel index from the scenario's atlas, so step 2 loads "Comix2".
        img.Load(Atlases.Scenario(_scenario.Id), "Comix" + _step);

        // appearance
        picture.RunAction(new ActionEaseExponentialOut(
            new ActionUnion(
                new ActionRotateTo(new Vector3(0, 0, Help.Random.Next(-5, 5)), 0.4f),
                new ActionPositionTo(new Vector3(0, 150, picture.transform.localPosition.z), 0.4f))));

        // text
        int step = _step;
        // The caption is swapped in the middle of the fade, after 0.4 s, when _step has already
        // been incremented. The captured copy keeps the lookup on this panel's index.
        _text.RunAction(new ActionSequence(
            new ActionOpacityTo(0, 0.4f),
            new ActionCallFunc(fu => {
                _text.Text = _scenario.ComixText(step);
            }),
            new ActionOpacityTo(1, 0.4f)));

        // voice
        var voice = _scenario.ComixVoice(_step);
        SoundManager.Instance.PlayVoice(voice, 0);

        // next step
        ++_step;
        // The delay follows the voice clip: a 3.5 s clip waits 4.5 s, and a panel with no clip
        // waits 8 s.
        float nextDelay = voice != null ? voice.length + 1 : 8;
        _nextStep = StartCoroutine(NextStep(nextDelay));
    }

    private IEnumerator NextStep(float delay)
    {
        yield return new WaitForSeconds(delay);
        if (_step < _scenario.ComixLength)
        {
            Step();
        }
        else
        {
            if (_callback != null)
            {
                _callback();
            }
        }
    }
}
