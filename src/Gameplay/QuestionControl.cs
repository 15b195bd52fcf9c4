/*
 * Shows a faction's question as centred text with a yes button and a no button below it, then
 * turns the chosen answer into a ReportControl and fades itself out. LoadNew, LoadTutorial or
 * LoadState must set _question (and, except for the tutorial, _faction) before InternalLoad builds
 * the view. A press first runs the YesAction or NoAction gate, and a false result leaves the
 * window open. The state in _question, _faction, _starPosition and _isActiveConsul is written by
 * SaveState and read by LoadState, so a restored session shows the same question, star and hints.
 * A ConsulChangedEvent listener reveals a ReputationHint above each answer.
 */
using System;
using UnityEngine;
using Alpha;
using static Alpha.Player;

public class QuestionControl : KText, IGameState
{
	/// <summary>
	/// The no button is moved down by exactly the yes button's height, so the two buttons stack
	/// with no gap.
	/// </summary>
	private const int BUTTONS_HEIGHT = 190;

	/// <summary>
	/// Read once, when the control is created; jail, faction and outcome updates all go to this
	/// region.
	/// </summary>
	private readonly Region _region = GameSession.Current.ActiveRegion;
	private KSprite _icon;
	private KText _title;
	private KSimpleButton _yesButton;
	private KSimpleButton _noButton;
	private KSprite _star;

	private ReputationHint _yesHint;
	private ReputationHint _noHint;

	private Faction _faction;
	private Question _question;

	/// <summary>
	/// 255 means there is no star; 1 puts it on the yes button and 2 on the no button.
	/// </summary>
	private byte _starPosition = 255;
	/// <summary>
	/// Set once the consul has been used on this question; it decides whether hints are shown and
	/// is passed on to the report.
	/// </summary>
	private bool _isActiveConsul;

	/// <summary>
	/// Gates run before an answer is accepted; a false result stops the press. These are added with
	/// +=, and a multicast Func returns only its last delegate's result.
	/// </summary>
	public Func<bool> YesAction;
	public Func<bool> NoAction;

	/// <summary>
	/// Set only by LoadState, and true when the restored question is a plot question.
	/// </summary>
	public bool IsPlotLoaded;

	/// <summary>
	/// InternalLoad reads _question, so the control can only be built through the parameterised
	/// entry points.
	/// </summary>
	public override void Load()
	{
		throw new NotSupportedException("Loading QuestionControl without parameters doesn't supported!");
	}

	public void LoadNew(Faction faction)
	{
		_faction = faction;
		LoadQuestion();
		InternalLoad();
	}

	private void InternalLoad()
	{
		GameSession.Current.State = GameSession.States.Question;

		// The window sits 195 units above the screen centre.
		transform.position = Help.ScreenCenter + new Vector3(0, 195, -2);

		HorizontalAlignment = TextLabel.HorizontalAlignment.Center;
		VerticalAlignment = TextLabel.VerticalAlignment.Center;
		FontSize = 36;
		FontPath = "Fonts/MyriadPro";
		MaxWidth = Help.ScreenSize.x * 0.95f;
		Color = Color.black;

		// The tutorial question has no faction, so it gets no icon or title; AnimateIn and
		// AnimateOut check the same null.
		if (_faction != null)
		{
			_icon = new GameObject("Icon").AddComponent<KSprite>();
			_icon.transform.parent = transform;
			_icon.Load("Atlases/Gameplay/Gameplay", _faction.KeyName + "Small");
			_icon.transform.localPosition = new Vector3(0, 200, 0);

			_title = new GameObject("Title").AddComponent<KText>();
			_title.transform.parent = transform;
			_title.FontPath = "Fonts/MyriadPro";
			_title.FontSize = 30;
			_title.Text = _faction.Name;
			// The title starts fully transparent and fades in during AnimateIn.
			_title.Color = new Color(0, 0, 0, 0);
			_title.Load();
			
			_title.transform.localPosition = new Vector3(0, 140, 0);

			// The plot yes path resets this to -1 once the faction has been jailed.
			_region.LastAudienceFaction = _faction.Id;
		}

		_yesButton = new GameObject("YesButton").AddComponent<KSimpleButton>();
		_yesButton.transform.parent = transform;
		_yesButton.transform.localPosition = new Vector3(0, -230, 2);
		_yesButton.Size = new Vector3(Help.TargetScreenSize.x * 0.9f, BUTTONS_HEIGHT, 0);
		_yesButton.FontPath = "Fonts/MyriadPro";
		_yesButton.FontSize = 35;
		_yesButton.OnPressed += YesButtonPressed;
		_yesButton.ClickSfx = SoundManager.Instance.GetClip("Audio/SFX/ui_decision_accept");
		_yesButton.Load(); 

		_noButton = new GameObject("NoButton").AddComponent<KSimpleButton>();
		_noButton.transform.parent = transform;
		// The no button copies the yes button's position and then moves down one button height, so
		// y -230 becomes -420.
		_noButton.transform.localPosition = _yesButton.transform.localPosition;
		_noButton.transform.Translate(0, -_yesButton.Size.y, 0);
		_noButton.Size = new Vector3(Help.TargetScreenSize.x * 0.9f, BUTTONS_HEIGHT, 2);
		_noButton.FontPath = "Fonts/MyriadPro";
		_noButton.FontSize = 35;
		_noButton.NormalColor = Palette.DarkRed;
		_noButton.OnPressed += NoButtonPressed;
		_noButton.ClickSfx = SoundManager.Instance.GetClip("Audio/SFX/ui_decision_deny");
		_noButton.Load();

		// The star is rolled only while no value is set, so a value restored by LoadState keeps it
		// on the same button; each audience question gets a star on one button at even odds.
		if (_starPosition == 255 && _question.Type == Question.Types.Audience)
			_starPosition = Help.Random.NextDouble() > 0.5 ? (byte)0x01 : (byte)0x02;

		Text = LangLibrary.GetText(_question.Text);
		// A positive cost is labelled as a cost and a negative one as a profit, shown as an
		// absolute value; for example, -50 shows the profit label with FormatMoney(50). A zero
		// cost adds no line.
		_yesButton.Text = LangLibrary.GetText(_question.Positive.Text) +
			(_question.Positive.Cost == 0
				? string.Empty
				: $"\n{(_question.Positive.Cost > 0 ? LangLibrary.GetText("Game.Cost") : LangLibrary.GetText("Game.Profit"))}: {Help.FormatMoney(Math.Abs(_question.Positive.Cost))}");
		_noButton.Text = LangLibrary.GetText(_question.Negative.Text) +
			(_question.Negative.Cost == 0
				? string.Empty
				: $"\n{(_question.Negative.Cost > 0 ? LangLibrary.GetText("Game.Cost") : LangLibrary.GetText("Game.Profit"))}: {Help.FormatMoney(Math.Abs(_question.Negative.Cost))}");

		base.Load();
		
		// Removed again in OnDestroy.
		Events.Instance.AddListener<ConsulChangedEvent>(OnConsulCalled);
		AnimateIn();

		Gameplay.Instance.RootControl = this;
		SoundManager.Instance.PlaySfx("Audio/SFX/ui_decision_window_appear", false);

		AdHelper.ShowStagedInterstitial(1);
	}

	private void LoadQuestion(int questionId = -1)
	{
		// Under a plot trouble the question is a plot question with jail and bribe gates, and
		// otherwise an audience question. A questionId of 0 or more reloads a saved question
		// instead of pulling a new one.
		if (_faction.ActiveTrouble != null && _faction.ActiveTrouble.Type == FactionTrouble.Types.Plot)
		{
			_question = questionId < 0 ? QuestionsPool.PullNewQuestion(_faction.Id, Question.Types.Plot) : QuestionsPool.GetQuestionById(questionId);

			// Yes on a plot question means jailing the faction. If jailing succeeds the answer
			// goes ahead; otherwise a tutorial, a build dialog or an upgrade dialog opens, and a
			// later press runs this gate again.
			YesAction += () =>
			{
				if (_region.Jail.JailFaction(_faction))
				{
					if (RealPlayer.FactionJailedTutorialEnabled)
					{
						RealPlayer.FactionJailedTutorialEnabled = false;
						TutorialControl.Instance.AddStep(46);
					}

					_region.LastAudienceFaction = -1;

					return true;
				}

				if (RealPlayer.NeedJailTutorialEnabled)
				{
					RealPlayer.NeedJailTutorialEnabled = false;
					// When the tutorial step ends it presses yes again, and with the flag now
					// cleared the gate goes on to jailing or the dialogs.
					TutorialControl.Instance.AddStep(45, () => _yesButton.InvokePress());
					return false;
				}

				// A jail at level 0 must be built first; a confirmed build sets level 1 and
				// presses yes again.
				if (_region.Jail.Level <= 0)
				{
					SceneController.Instance.DialogsPool.ShowDialog(Dialogs.Build(_region.Jail, result =>
					{
						if (result == DialogResult.Confirm)
						{
							_region.Jail.Level = 1;
							if (_region != Regions.Instance.Home)
								AchievementProgress.IncreaseBy(RealPlayer.Achievements.FindAchievement("Manowner"), 1);
							_yesButton.InvokePress();
						}
					}));
				}
				else
				{
					SceneController.Instance.DialogsPool.ShowDialog(BuildingUpgradeDialog.Show(_region.Jail, true, (result) =>
					                                                                           {
						                                                                           if (_region.Jail.IsLeftFreeWard())
							                                                                           _yesButton.InvokePress();
					                                                                           }));
				}
				// Reached only when jailing failed and a dialog was opened.
				AchievementProgress.IncreaseBy(RealPlayer.Achievements.FindAchievement("Visionary"), 1);
				AchievementProgress.IncreaseBy(RealPlayer.Achievements.FindAchievement("Conqueror"), 1);

				return false;
			};

			// No on a plot question is a bribe and is always accepted.
			NoAction += () =>
			{
				RealPlayer.TotalBribes++;
				AchievementProgress.IncreaseBy(RealPlayer.Achievements.FindAchievement("Visionary"), 1);
				AchievementProgress.IncreaseBy(RealPlayer.Achievements.FindAchievement("Conqueror"), 1);

				return true;
			};
		}
		else
		{
			_question = questionId < 0 ? QuestionsPool.PullNewQuestion(_faction.Id, Question.Types.Audience) : QuestionsPool.GetQuestionById(questionId);
		}
	}

	/// <summary>
	/// The tutorial question is built in place, with no faction, and both of its answers are routed
	/// to CloseTutorial.
	/// </summary>
	public void LoadTutorial()
	{
		_question = new Question
		{
			Type = Question.Types.Audience,
			Text = LangLibrary.GetText("Tutorial.Question"),
			Positive = new Answer
			{
				Text = LangLibrary.GetText("Tutorial.QuestionP")
			},
			Negative = new Answer
			{
				Text = LangLibrary.GetText("Tutorial.QuestionN")
			}
		};

		YesAction += CloseTutorial;
		NoAction += CloseTutorial;

		InternalLoad();

		// This runs after InternalLoad has placed the window, so it moves the window a further 100
		// units up.
		transform.Translate(0, 100, 0);
	}

	/// <summary>
	/// Returns false so the normal answer handling never runs. A tutorial step blocks touch
	/// instead, waits one second, fades the window out and opens the world map.
	/// </summary>
	private bool CloseTutorial()
	{
		TutorialControl.Instance.AddStep(65, () =>
		{
			SceneController.Instance.TouchEnabled = false;
			RunAction(new ActionSequence(new ActionDelay(1), new ActionCallFunc(t => AnimateOut(() =>
			{
				Gameplay.Instance.OpenWorldMap(false);
				RealPlayer.HomeInvasionTutorialEnabled = false;
			}))));
		});

		return false;
	}

	protected override void OnDestroy()
	{
		Events.Instance.RemoveListener<ConsulChangedEvent>(OnConsulCalled);
		base.OnDestroy();
	}

	private void OnConsulCalled(ConsulChangedEvent e)
	{
		// The control reacts only when the event's Left is below the player's Consul value.
		if (e.Left >= RealPlayer.Consul) return;

		_isActiveConsul = true;

		ShowHints();

		// At tutorial step 1, AnimateIn disabled the answer buttons; using the consul enables them
		// again and moves the tutorial on.
		if (RealPlayer.AudienceTutorialStep == 1)
		{
			RealPlayer.AudienceTutorialStep++;
			_yesButton.State = KButton.States.Normal;
			_noButton.State = KButton.States.Normal;
			TutorialHand.DestroyHand();
			TutorialControl.Instance.AddStep(16);
		}
	}

	/// <summary>
	/// Creates the star once, on the marked button; it does nothing when there is no star or the
	/// star already exists.
	/// </summary>
	private void LoadStar()
	{
		if (_star != null || _starPosition == 255) return;

		_star = new GameObject("Star").AddComponent<KSprite>();
		_star.transform.parent = _starPosition == 0x01 ? _yesButton.transform : _noButton.transform;
		_star.transform.localScale = Vector3.one;
		_star.SortingOrder = 1;
		_star.Load("Atlases/Gameplay/Gameplay", "CoinsIcon");
		// The x offset places the star near the left edge of its button.
		_star.transform.localPosition = new Vector3(- Help.ScreenCenter.x + 75, 0, -0.01f);

	}

	private void AnimateStar(Action callback)
	{
		LoadStar();

		// With no star the callback runs at once. Otherwise the star flies to the coin bar, is
		// detached from its button in the first callback, and is destroyed after the callback
		// runs.
		if (_star == null)
		{
			if (callback != null)
				callback();
			
			return;
		}

		Animations.FlyToBar(_star, Gameplay.Instance.CoinsPosition, 0.6f, 
		    ()=>
		    {
                _star.transform.parent = null;
		    },
		    () => 
		    {
			    if (callback != null) 
					callback();
			    Destroy(_star.gameObject);
		    });
	}

	private void ShowHints()
	{
		// Each button gets a hint built from its own answer's reputation pattern.
		_yesHint = new GameObject("ConsulHint").AddComponent<ReputationHint>();
		_yesHint.transform.parent = _yesButton.transform;
		_yesHint.transform.localPosition = new Vector3(0, 95, -2);
		_yesHint.Create(_region, _question.Positive.Reputation);

		_noHint = new GameObject("ConsulHint").AddComponent<ReputationHint>();
		_noHint.transform.parent = _noButton.transform;
		_noHint.transform.localPosition = new Vector3(0, 95, -2);
		_noHint.Create(_region, _question.Negative.Reputation);

		LoadStar();

		// An existing star fades in from transparent along with the hints.
		if (_star != null)
		{
			_star.Color = Palette.WhiteTransparent;
			_star.RunAction(new ActionColorTo(Color.white, 0.5f));
		}
	}

	private void YesButtonPressed(object sender, EventArgs e)
	{
		if (YesAction != null && !YesAction())
			return;

		// Input is blocked before the flip starts, so the answer is handled only once.
		IsLocked = true;

		Gameplay.Instance.Consul.State = KButton.States.Disabled;
		SceneController.Instance.TouchEnabled = false;
		// The event carries the question id as is for yes, and negated for no.
		Events.Instance.Raise(new AnswerEvent(_question.Id));

		if (_faction != null && _question.Type == Question.Types.Audience)
		{
			if (_faction.Id == 2)
			{
				AchievementProgress.IncreaseBy(RealPlayer.Achievements.FindAchievement("Righteous"), 1);
			}
			else if (_faction.Id == 4)
			{
				AchievementProgress.IncreaseBy(RealPlayer.Achievements.FindAchievement("Freedom"), 1);
			}
		}
		
		// With the star on this button, the report waits for the star to reach the coin bar and
		// then counts the coin.
		if (_starPosition == 0x01)
			Animations.HorizontalFlip(_yesButton, 0.0f, 
			                          () => AnimateStar(() => Answer(_question.Positive, true, true)),
			                          null);
		else
			Animations.HorizontalFlip(_yesButton, 0.0f, 
			                          () => Answer(_question.Positive, true, false),
			                          null);

		// These counters change right away, while Answer runs only when the flip animation calls
		// back.
		if (_question.Type == Question.Types.Audience)
		{
			RealPlayer.SetAudienceCount(_faction, RealPlayer.GetAudienceCount(_faction) + 1);
			RealPlayer.YesAnswers++;
		}
	}

	private void NoButtonPressed(object sender, EventArgs e)
	{
		if (NoAction != null && !NoAction())
			return;
		
		IsLocked = true;

		Gameplay.Instance.Consul.State = KButton.States.Disabled;
		SceneController.Instance.TouchEnabled = false;

		Events.Instance.Raise(new AnswerEvent(-_question.Id));

		if (_starPosition == 0x02)
			Animations.HorizontalFlip(_noButton, 0.0f, 
			                          () => AnimateStar(() => Answer(_question.Negative, false, true)), 
			                          null);
		else
			Animations.HorizontalFlip(_noButton, 0.0f, 
			                          () => Answer(_question.Negative, false, false), 
			                          null);

		if (_question.Type == Question.Types.Audience)
		{
			RealPlayer.SetAudienceCount(_faction, RealPlayer.GetAudienceCount(_faction) + 1);
			RealPlayer.NoAnswers++;
		}
	}

	private void AnimateIn()
	{
		// The question text fades from alpha 0 to 1 over 0.5 s, and touch is enabled again only
		// when that fade ends.
		Color = new Color(Color.r, Color.g, Color.b, 0);

		if (_faction != null)
		{
			_icon.RunAction(new ActionColorTo(Color.white, 0.5f));
			_title.RunAction(new ActionColorTo(Palette.AlmostBlack, 0.5f));
		}

		Animations.HorizontalFlipIn(_yesButton);
		Animations.HorizontalFlipIn(_noButton);
		RunAction(new ActionSequence(new ActionColorTo(new Color(Color.r, Color.g, Color.b, 1), 0.5f),
			new ActionCallFunc(arg =>
			{
				SceneController.Instance.TouchEnabled = true;
				// The consul button is enabled for audience questions while the consul is unused
				// and the tutorial is past step 0. A consul already used, for example after
				// LoadState, shows the hints instead.
				if (!_isActiveConsul && _question.Type == Question.Types.Audience &&
					Gameplay.Instance.Consul != null && RealPlayer.AudienceTutorialStep > 0)
					Gameplay.Instance.Consul.State = KButton.States.Normal;
				if (_isActiveConsul)
				{
					Gameplay.Instance.Consul.State = KButton.States.Disabled;
					ShowHints();
				}
			})));

		// Tutorial progress picks which steps are queued when the window opens.
		if (RealPlayer.HomeInvasionTutorialEnabled)
		{
			TutorialControl.Instance.AddStep(64);
		}
		else if (RealPlayer.AudienceTutorialStep == 0)
		{
			Gameplay.Instance.Consul.State = KButton.States.Disabled;
			Gameplay.Instance.OpenStoreGesture.enabled = false;
			TutorialControl.Instance.AddStep(12);
			TutorialControl.Instance.AddStep(20);
		}
		else if (RealPlayer.AudienceTutorialStep == 1)
		{
			Gameplay.Instance.Consul.State = KButton.States.Normal;
			Gameplay.Instance.OpenStoreGesture.enabled = false;
			_yesButton.State = KButton.States.Disabled;
			_noButton.State = KButton.States.Disabled;
			Events.Instance.Raise(new ConsulChangedEvent(RealPlayer.Consul));
			TutorialControl.Instance.AddStep(15,
				flipMan: false,
				handTarget: Help.Translate(Gameplay.Instance.Consul.transform.position, y: 50),
				flipHand: true,
				prepare: null,
				callback: null);
		}
	}

	private void Answer(Answer answer, bool positive, bool star)
	{
		// Plot answers overwrite the reputation pattern. Yes sets -1 for all six slots. No sets
		// this faction's slot to 4 minus its reputation and the others to 0; for example, a
		// reputation of 1 gives +3.
		if (_question.Type == Question.Types.Plot)
		{
			if (positive)
			{
				answer.Reputation = new[] { -1, -1, -1, -1, -1, -1 };
			}
			else
			{
				for (int i = 0; i < 6; i++)
					if (_region.Factions[i] == _faction)
						answer.Reputation[i] = 4 - _faction.Reputation;
					else
						answer.Reputation[i] = 0;
			}
		}

		// The answer's cost is stored on the region as its extra outcome.
		_region.AdditionalOutcome = answer.Cost;

		var report = new GameObject("Report").AddComponent<ReportControl>();
		report.transform.parent = transform.parent;
		// The star is passed on as a count of 1 or 0.
		report.Load(answer, _isActiveConsul, star ? 1 : 0);

		if (star)
			GameSession.Current.CoinsFromQuestions++;

		AnalyticsHelper.Instance.LogQuestionEvent(_faction, positive);

		// Once the window is gone, the central button becomes a disabled end-turn button.
		AnimateOut(() =>
		           {
					   Gameplay.Instance.CentralButton.SetType(CentralButton.Types.EndTurn);
					   Gameplay.Instance.CentralButton.State = KButton.States.Disabled;
		           });
	}

	private void AnimateOut(Action callBack = null)
	{
		// Text, icon and title fade over 0.3 s; the GameObject is destroyed after the no button's
		// flip-out ends and the callback has run.
		RunAction(new ActionColorTo(new Color(Color.r, Color.g, Color.b, 0), 0.3f));
		if (_faction != null)
		{
			_icon.RunAction(new ActionColorTo(Palette.WhiteTransparent, 0.3f));
			_title.RunAction(new ActionColorTo(new Color(0, 0, 0, 0), 0.3f));
		}

		Animations.HorizontalFlipOut(_yesButton);
		Animations.HorizontalFlipOut(_noButton, callBack: () =>
		{
			if (callBack != null)
				callBack();
			Destroy(gameObject);
		});

		Gameplay.Instance.Consul.State = KButton.States.Disabled;
	}

	public override void Close(Action callBack)
	{
		AnimateOut(callBack);
	}

	public void SaveState(GameSession session)
	{
		// A tutorial question is saved only as a flag, and LoadState rebuilds it with
		// LoadTutorial.
		if (_faction == null)
		{
			session.AddValue("TutorialQuestion", true);
			return;
		}

		session.AddValue("TutorialQuestion", false);
		session.AddValue("Faction", _faction.Id);
		session.AddValue("Question", _question.Id);
		session.AddValue("Consul", _isActiveConsul);
		session.AddValue("Star", _starPosition);
	}

	public void LoadState(GameSession session)
	{
		if ((bool)session.StateValues["TutorialQuestion"].Value)
		{
			LoadTutorial();
			return;
		}

		// The saved faction Id is used as an index into the region's faction array.
		_faction = _region.Factions[(int)session.StateValues["Faction"].Value];
		LoadQuestion((int)session.StateValues["Question"].Value);
		// The consul flag and star are restored before InternalLoad, so the star roll is skipped
		// and AnimateIn shows the hints.
		_isActiveConsul = (bool)session.StateValues["Consul"].Value;
		_starPosition = (byte)session.StateValues["Star"].Value;
		InternalLoad();
		IsPlotLoaded = _question.Type == Question.Types.Plot;
	}
}
