/*
 * Shows one scenario at a time on a main-menu page and lets the player page through the list with
 * arrows. Awake opens the first scenario from index 1 on that is not completed, or index 0 if none
 * remain. Each arrow picks a new _scenario from its Id and calls LoadScenarioDialog, which slides
 * the old view out and the new one in. Confirming a view hides the page controls, shows the
 * scenario's comic and, when that ends, creates the game session and starts the game.
 */
using Alpha;
using UnityEngine;

public class MMScenariosPage : MMPage
{
    private ScenarioView _view;
    private Scenario _scenario;
    private KSpriteButton _rArrow;
    private KSpriteButton _lArrow;

    private enum Animation
    {
        Left,
        Right,
        None
    }

    private void Awake()
    {
        // Index 0 is never checked here; it is only the fallback when every later scenario is
        // completed.
        for (var i = 1; i < Scenarios.All.Length; ++i)
        {
            if (!Player.RealPlayer.IsScenarioCompleted(Scenarios.All[i]))
            {
                _scenario = Scenarios.All[i];
                LoadScenarioDialog(Animation.None);
                break;
            }
        }
        if (_scenario == null)
        {
            _scenario = Scenarios.All[0];
            LoadScenarioDialog(Animation.None);
        }

        // Header
        var header = CreateHeader(LangLibrary.GetText("MainMenu.Scenarios"));
        header.transform.Translate(0, 100, 0);

        // RArrow
        _rArrow = new GameObject("RightArrow").AddComponent<KSpriteButton>();
        _rArrow.transform.parent = transform;
        _rArrow.transform.position = new Vector3(Help.TargetScreenSize.x - 23, Help.ScreenCenter.y, -0.1f);
        _rArrow.CollectionPath = "Atlases/Gameplay/Gameplay";
        _rArrow.NormalSpritePath = "ArrowRight";
        _rArrow.Load();
        _rArrow.OnPressed += ((sender, e) =>
        {
            // Both arrows work from Id rather than array position: for Id 2 the right arrow opens
            // All[4] and the left arrow opens All[2]. Going past the end wraps to All[0].
            int id = _scenario.Id + 2;
            if (id >= Scenarios.All.Length)
            {
                id = 0;
            }
            _scenario = Scenarios.All[id];
            LoadScenarioDialog(Animation.Left);
        });

        // LArrow
        _lArrow = new GameObject("RightArrow").AddComponent<KSpriteButton>();
        _lArrow.transform.parent = transform;
        _lArrow.transform.position = new Vector3(Help.TargetScreenZero.x + 23, Help.ScreenCenter.y, -0.1f);
        _lArrow.CollectionPath = "Atlases/Gameplay/Gameplay";
        _lArrow.NormalSpritePath = "ArrowLeft";
        _lArrow.Load();
        _lArrow.OnPressed += ((sender, e) =>
        {
            int id = _scenario.Id;
            // Only an Id below zero wraps, to the last entry.
            if (id < 0)
            {
                id = Scenarios.All.Length - 1;
            }
            _scenario = Scenarios.All[id];
            LoadScenarioDialog(Animation.Right);
        });

        // BackButton
        var backButton = CreateBackButton();
        backButton.OnPressed += ((sender, e) =>
        {
            _mm.SwithToPage(MainMenuPages.General);
        });
    }

    private void LoadScenarioDialog(Animation animation)
    {
        // When animating, touch is disabled until the new view finishes animating in. With
        // Animation.None, as in Awake, touch is left unchanged.
        if (animation != Animation.None && _view != null)
        {
            SceneController.Instance.TouchEnabled = false;
            _view.AnimateOut(animation == Animation.Left, null);
        }

        // ScenarioView
        _view = ScenarioView.Load(_scenario, () =>
        {
            // The callback reads _view and _scenario when it runs, so it acts on the current view
            // and scenario, not necessarily the ones it was created with.
            _view.AnimateOut(true);
            _rArrow.State = KButton.States.Disabled;
            _lArrow.State = KButton.States.Disabled;
            _rArrow.RunAction(new ActionOpacityTo(0.0f, 0.3f));
            _lArrow.RunAction(new ActionOpacityTo(0.0f, 0.3f));

            BackButton.State = KButton.States.Disabled;
            Animations.HorizontalFlipOut(BackButton);

            // The header fades out, switches to the scenario's name at size 40 while invisible,
            // then fades back in.
            Header.RunAction(new ActionSequence(
                new ActionOpacityTo(0, 0.4f),
                new ActionCallFunc(fu =>
                {
                    Header.Text = _scenario.Name;
                    Header.FontSize = 40;
                }),
                new ActionOpacityTo(1, 0.4f)));

            // comix
            var comix = ScenarioComix.Show(_scenario, () =>
            {
                // The session is set before the scenario's OnStart hook and before the game
                // starts.
                GameSession.Current = new GameSession(_scenario);

                // user defined
                if (_scenario.OnStart != null)
                {
                    _scenario.OnStart();
                }

                // start game
                MMGeneralPage.StartGame();
            });
            comix.transform.parent = transform;
        }, false);
        RuntimeTools.SetLayer(_view.gameObject, 0, true);
        _view.transform.parent = transform;
        _view.transform.position = Help.ScreenCenter;
        if (animation != Animation.None)
        {
            _view.AnimateIn(animation == Animation.Left, () =>
            {
                SceneController.Instance.TouchEnabled = true;
            });
        }
    }

}
