/*
 * Shows quest progress in a side panel that slides in from the right screen edge. The panel opens
 * from a pin button, or opens by itself for three seconds when a quest completes.
 * SetQuestReplaced, SetQuestCompleted and AllQuestsCompleted only queue hidden items or store a
 * reward. Once a second, while the panel is open and idle, Update plays the queued work in order:
 * completed items, then the chest reward, then replaced items. SetVisible drives the slide and
 * calls OnShow/OnHide before and after it, and while _inProgress is set, taps, the pin button, the
 * back button and queue processing all wait.
 */
using UnityEngine;
using System;

/// <summary>
/// QuestControl.
/// </summary>
public class QuestControl : KGUI, IBackCatcher
{
#region Constants

	public const float PADDING = 15f;
	public const float DEPTH = -60f;
#endregion

#region Fields

	/// <summary>
	/// Created lazily by Instance and kept across scene loads.
	/// </summary>
	private static QuestControl _instance;

	private KSlicedSprite _back;
	private KText _caption;
	private KText _description;
	/// <summary>
	/// Offset from the touch's world x to the panel x, taken when a pan begins so the panel keeps
	/// its grab point; -1 while no pan is active.
	/// </summary>
	private float _pan_dx = -1f;

	private KSpriteButton _button;
	private KSprite _star;

	private QuestControlBar _bar;
	private QuestControlItem[] _items;
	/// <summary>
	/// _min_x is the slid-in x with the panel fully on screen, _max_x the hidden x just past the
	/// right screen edge; both are set in Load.
	/// </summary>
	private float _min_x;
	private float _max_x;
	private bool _visible;
	private bool _buttonVisible;
	private Vector2 _itemSize;
	
	/// <summary>
	/// True while a slide, flip or chest animation runs.
	/// </summary>
	private bool _inProgress;
	/// <summary>
	/// Seconds gathered toward the next once-a-second refresh in Update.
	/// </summary>
	private float _updateTime;
	/// <summary>
	/// Counts down only while _autoCloseEnabled is set; Update hides the panel once it reaches
	/// zero.
	/// </summary>
	private float _autoCloseTime = -1f;
	private bool _autoCloseEnabled;
	
	/// <summary>
	/// Per-row hidden items waiting for Update to flip them in; a null slot means nothing is
	/// pending for that row.
	/// </summary>
	private QuestControlItem[] _replacedItems = new QuestControlItem[3];
	private QuestControlItem[] _completedItems = new QuestControlItem[3];
	/// <summary>
	/// Chest reward waiting to be opened; zero means none.
	/// </summary>
	private int _allQuestsCompletedReward;
#endregion

#region Properties

	public static QuestControl Instance
	{
		get
		{
			// The first access builds the object and runs Load, so callers always get a fully
			// built control.
			if(_instance == null)
			{
				_instance = new GameObject("QuestControl").AddComponent<QuestControl>();
				_instance.Load();
				DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}

#endregion

#region Class logic

	public override void Load()
	{
		base.Load();

		// The control's x sits one unit past the right screen edge, so the panel starts hidden;
		// sliding it left by its width, to _min_x, brings it fully in.
		Vector3 position = new Vector3(Help.TargetScreenMax.x + 1, 73, DEPTH);
		transform.position = position;
		_size = new Vector2(480, 850);
		_min_x = position.x - _size.x;
		_max_x = position.x;
		
		gameObject.AddComponent< MeshRenderer >();
		// A tap on the control closes it, but only when it is open and not mid-transition.
		gameObject.AddComponent< TouchScript.Gestures.TapGesture >().StateChanged += (gesture, args) =>
		{
			if(_visible && !_inProgress && args.State == TouchScript.Gestures.Gesture.GestureState.Ended)
				Hide();
		};
		
		_back = new GameObject("Back").AddComponent<KSlicedSprite>();
		_back.transform.parent = transform;
		_back.transform.localPosition = _size * 0.5f;
		_back.Color = Palette.Red;
		_back.Load("Atlases/Gameplay/Gameplay", "Rect");
		_back.Size = _size;
		_back.gameObject.AddComponent< BoxCollider2D >().size = new Vector2(4096, 4096);
		
		_button = new GameObject("QuestButton").AddComponent< KSpriteButton >();
		_button.transform.parent = transform;
		_button.CollectionPath = "Atlases/Gameplay/Gameplay";
		_button.NormalSpritePath = "QuestPinButton";
		_button.NormalColor = Color.white;
		_button.NormalColor = Palette.Gray;
		_button.Load();
		// The negative x puts the pin button left of the panel's origin, so it stays on screen
		// while the panel is hidden.
		_button.transform.localPosition = new Vector3(-20, 57, -1);
		_button.OnPressed += (sender, e) => { if(!_inProgress) SetVisible(!_visible); };		
		_button.GetComponent< TouchScript.Gestures.TapGesture >().TimeLimit = 0.5f;
		
		_star = new GameObject("Star").AddComponent< KSprite >();
		_star.transform.parent = _button.transform;
		_star.transform.localPosition = new Vector3(-15, 0, -0.1f);
		_star.Load("Atlases/Gameplay/Gameplay", "QuestPinStar");

		var itemWidth = _size.x - 30;
		// Rows are placed downward from near the top: caption at 365, description at 305 and bar
		// at 185 for the 850-high panel.
		var up = new Vector3(0, _size.y * 0.5f - 60, -0.1f);
		
		_caption = new GameObject("Caption").AddComponent<KText>();
		_caption.transform.parent = _back.transform;
		_caption.transform.localPosition = Help.Translate(up, 0, 0, -4);
		_caption.Color = Color.white;
		_caption.FontPath = "Fonts/Rodchenko";
		_caption.FontSize = 30;
		
		up.y -= 60;
		_description = new GameObject("Description").AddComponent<KText>();
		_description.transform.parent = _back.transform;
		_description.transform.localPosition = Help.Translate(up, 0, 0, -2);
		_description.Color = Color.black;
		_description.FontPath = "Fonts/MyriadPro";
		_description.FontSize = 24;
		_description.MaxWidth = itemWidth * 0.8f;
		
		up.y -= 120;
		_bar = new GameObject("bar").AddComponent< QuestControlBar >();
		_bar.transform.parent = _back.transform;
		_bar.transform.localPosition = up;
		_bar.Load(new Vector2(_size.x - 30, 100));
		
		_items = new QuestControlItem[3];
		_itemSize = new Vector2(itemWidth, 150f);
		for(int i = 0; i < _items.Length; i++)
			_items[i] = CreateItem(i);

		// Forced, so the hidden state is applied even though _visible and _buttonVisible already
		// start false.
		SetVisible(false, false, true);
		SetButtonVisible(false, false, true);

		int count = QuestManager.Instance.CompletedQuestsCount;
		// Stars are set without animation to match quests completed earlier; the chest stays
		// visible until every quest is done.
		_bar.SetStarsCount(count, false);
		_bar.SetChestVisible(count != QuestManager.Instance.Quests.Length);
		
		UpdateLocalization();
	}
	
	// index is an item row (0..2) starting at top
	private QuestControlItem CreateItem(int index, bool hidden = false)
	{
		// Hidden items serve as queued replacements that Update later flips in.
		var item = new GameObject("Item").AddComponent< QuestControlItem >();
		item.Load(_itemSize, index);
		item.transform.parent = _back.transform;

		// The row index is flipped so row 0 sits at the top: row 0 gets k=2 and y = -425 + 375 +
		// 45 = -5, while row 2 gets k=0 and y = -425 + 75 + 15 = -335.
		index = _items.Length - index - 1;
		item.transform.localPosition = new Vector3(0, -_size.y * 0.5f + _itemSize.y * (0.5f + index) + PADDING * (1 + index), -0.1f);
		
		if(hidden)
			item.gameObject.SetActive(false);

		return item;
		
	}
	
	public void UpdateLocalization()
	 {
		_caption.Text = LangLibrary.GetText("QuestControl.Caption").ToUpper();
		_description.Text = LangLibrary.GetText("QuestControl.Description");
		for(int i = 0; i < _items.Length; i++)
			_items[i].UpdateValues();
	}

	protected void OnShow(bool beforeTransition)
	{
		if(beforeTransition)
		{
			// Marks the slide in progress and refreshes the items before the panel moves.
			_inProgress = true;

			foreach(QuestControlItem item in _items)
				item.UpdateValues();
			
			_back.gameObject.SetActive(true);
			BackButtonHelper.Instance.Add(this);
			
			QuestManager.Instance.CheckQuests();				
		}
		else
		{
			_inProgress = false;
			// The quests tutorial runs once: the flag is cleared and two tutorial steps are
			// queued, the second with a callback that initializes local notifications.
			if(Alpha.Player.RealPlayer.QuestsTutorialEnabled)
			{
				Alpha.Player.RealPlayer.QuestsTutorialEnabled = false;
				TutorialControl.Instance.AddStep(56);
				TutorialControl.Instance.AddStep(57, () =>
				{
					uxLib.LocalNotifications.Instance.Init();
				});
			}
		}
	}

	protected void OnHide(bool beforeTransition)
	{
		if(beforeTransition)
		{
			_inProgress = true;
			// Any pending auto-close is cancelled as soon as a hide starts, whatever triggered it.
			_autoCloseEnabled = false;
		}
		else
		{
			_inProgress = false;
			// The background is deactivated only after the slide ends, which also stops Update's
			// refresh.
			_back.gameObject.SetActive(false);
			BackButtonHelper.Instance.Free(this);
		}
	}

	protected void Update()
	{
		if(_autoCloseEnabled && _autoCloseTime > 0)
			_autoCloseTime -= Time.deltaTime;
		
		if(!_inProgress && _back.gameObject.activeInHierarchy)
		{
			_updateTime += Time.deltaTime;
			// Refreshes at most once per second; %= keeps the leftover time, so 1.02 becomes 0.02.
			if(_updateTime < 1)
				return;
			_updateTime %= 1;
			
			_bar.UpdateValues();
			foreach(QuestControlItem item in _items)
				item.UpdateValues();

			// At most one kind of queued work starts per tick, in this order; the early returns
			// also skip the auto-close check on a tick that starts an animation.
			if(ShowCompletedItems())
				return;
			if(ShowAllQuestsCompleted())
				return;			
			if(ShowReplacedItems())
				return;
		}
		
		if(_autoCloseEnabled && _autoCloseTime <= 0)
		{
			_autoCloseEnabled = false;
			Hide();
		}
	}

	public System.Action OnBackButtonPressed
	{
		get
		{
			// Offers no handler (null) while a transition runs; otherwise the handler closes the
			// panel.
			return _inProgress ? null : (Action)(() => Hide());
		}
	}

	public void SetQuestReplaced(int index)
	{
		// While open, the new quest is built as a hidden item and queued for Update to flip in,
		// replacing any earlier queued item for that row; while closed, the existing item is reset
		// in place and the stars are set without animation.
		if(_visible)
		{
			if(_replacedItems[index] != null)
				Destroy(_replacedItems[index].gameObject);

			_replacedItems[index] = CreateItem(index, true);
		}
		else
		{
			_items[index].ResetQuest();
			_items[index].UpdateView();
			_bar.SetStarsCount(QuestManager.Instance.CompletedQuestsCount, false);
		} 
	}

	public void SetQuestCompleted(int index)
	{
		// Completed items are always queued; a closed panel opens with a 3-second auto-close, and
		// _updateTime = 1 makes the first idle Update after the slide play the queue at once.
		if(_completedItems[index] != null)
			Destroy(_completedItems[index].gameObject);

		_completedItems[index] = CreateItem(index, true);
		
		if(!_visible)
		{
			_autoCloseTime = 3;
			_autoCloseEnabled = true;
			_updateTime = 1;
			Show();
		}
	}
	
	public void AllQuestsCompleted(int reward)
	{
		// Only stored here; Update opens the chest on its next idle tick.
		_allQuestsCompletedReward = reward;
	}
	
	// pan event
	private void OnPanStateChanged(object sender, TouchScript.Gestures.GestureStateChangeEventArgs e)
	{
		// Panning works only while the pin button is shown.
		if(!_buttonVisible)
			return;

		var gesture = sender as TouchScript.Gestures.PanGesture;
		switch (e.State)
		{
		case TouchScript.Gestures.Gesture.GestureState.Began:
			StopAction((int)ActionTags.MoveAnimation);
			_pan_dx = transform.localPosition.x - Alpha.SceneController.Instance.camera.ScreenToWorldPoint(gesture.ScreenPosition).x;
			break;
		case TouchScript.Gestures.Gesture.GestureState.Changed:
			float x = Alpha.SceneController.Instance.camera.ScreenToWorldPoint(gesture.ScreenPosition).x;
			
			Vector3 pos = transform.localPosition;
			pos.x = Mathf.Clamp(_pan_dx + x, _min_x, _max_x);
			// The background is hidden when the panel is dragged fully out, matching the closed
			// state.
			_back.gameObject.SetActive(pos.x != _max_x);
			transform.localPosition = pos;
			break;
		case TouchScript.Gestures.Gesture.GestureState.Ended:
			_pan_dx = -1;
			// A flick of 5 world units or more decides the direction; otherwise the panel snaps to
			// the nearer end, e.g. with _min_x 520 and _max_x 1000 it opens when x is at or below
			// 760.
			if(gesture.WorldDeltaPosition.x >= 5)
				SetVisible(false, true, true);
			else if(gesture.WorldDeltaPosition.x <= -5)
				SetVisible(true, true, true);
			else
				SetVisible(transform.localPosition.x <= _min_x + (_max_x - _min_x) * 0.5f, true, true);
			break;
		}
	}
	
	private void SetVisible(bool visible, bool animate = true, bool force = false, System.EventHandler callback = null)
	{
		// Asking for the current state does nothing unless forced, but the callback still fires.
		if(_visible == visible && !force)
		{
			if(callback != null)
				callback(this, null);
			return;
		}

		_visible = visible;
		if(_visible)
			OnShow(true);
		else
			OnHide(true);

		// Cancels a slide already running, so a reversed request starts from the current position.
		StopAction((int)ActionTags.MoveAnimation);
		Vector3 pos = transform.localPosition;
		pos.x = visible ? _min_x : _max_x;
		
		if(animate)
		{
			SoundManager.Instance.PlaySfx(visible ? "Audio/SFX/window_app" : "Audio/SFX/window_close", true);
			var move = new Alpha.ActionSequence(
				new Alpha.ActionEaseExponentialOut(
					new Alpha.ActionPositionTo(pos, 0.5f)),
				new Alpha.ActionCallFunc((t) => 
				{
					if(_visible)
						OnShow(false);
					else
						OnHide(false);

					if(callback != null)
						callback(this, null);
				}));
			// The tag lets StopAction cancel this slide.
			move.Tag = (int)ActionTags.MoveAnimation;
			RunAction(move);
		}
		else
		{
			if(_visible)
				OnShow(false);
			else
				OnHide(false);

			transform.localPosition = pos;
			if(callback != null)
				callback(this, null);
		}
	}

	private void SetButtonVisible(bool visible, bool animate = true, bool force = false, System.EventHandler callback = null)
	{
		if(_buttonVisible == visible && !force)
		{
			if(callback != null)
				callback(this, null);
			return;
		}

		_buttonVisible = visible;
		
		// The color is saved across the State change, so the current opacity survives it.
		Color color = _button.Color;
		_button.State = visible ? KSpriteButton.States.Normal : KSpriteButton.States.Disabled;
		_button.Color = color;
	
		// Cancels any fade still running on the button or star before a new one starts.
		_button.StopAction((int)ActionTags.PulseAnimation);
		_star.StopAction((int)ActionTags.PulseAnimation);
		if(animate)
		{
			// The button is activated before fading in and deactivated only after fading out, so
			// it stays shown for the whole fade.
			if(visible)
				_button.gameObject.SetActive(true);

			Alpha.ActionInterval action = new Alpha.ActionSequence(
				new Alpha.ActionEaseExponentialOut(
					new Alpha.ActionOpacityTo(visible ? 1 : 0, 0.5f)),
			                                      new Alpha.ActionCallFunc(t =>
			{
				if(!visible)
					_button.gameObject.SetActive(false);

				if(callback != null)
					callback(this, null);
			}));

			action.Tag = (int)ActionTags.PulseAnimation;					                                      
			_button.RunAction(action);

			// The star, a child of the button, gets a matching 0.5 s fade without a callback.
			action = new Alpha.ActionEaseExponentialOut(new Alpha.ActionOpacityTo(visible ? 1 : 0, 0.5f));
			action.Tag = (int)ActionTags.PulseAnimation;					                                      
			_star.RunAction(action);
		}
		else
		{
			_button.gameObject.SetActive(visible);
			_button.Color = _button.Color.SetOpacity(visible ? 1 : 0);
			_star.Color = _star.Color.SetOpacity(visible ? 1 : 0);

			if(callback != null)
				callback(this, null);
		}
	}

	public bool ButtonVisible  { get { return _buttonVisible; } }
	
#endregion	


#region Class logic

	public void Show(bool animate = true, System.EventHandler callback = null)
	{
		SetVisible(true, animate, false, callback);
	}
	
	public void Hide(bool animate = true, System.EventHandler callback = null)
	{
		SetVisible(false, animate, false, callback);
	}
	
	public void ShowButton(bool animate = true)
	{
		SetButtonVisible(true, animate);
	}
	
	public void HideButton(bool animate = true)
	{
		SetButtonVisible(false, animate);
	}

#endregion	

	/// <summary>
	/// Flips the current row item out; when that ends, swaps in the new item, destroys the old one
	/// and flips the new one in, with callback passed to the flip-in.
	/// </summary>
	private void ReplaceQuestItem(int index, QuestControlItem item, System.Action callback = null)
	{
		SoundManager.Instance.PlaySfx(Audio.FlipSfx, false);

		Action after = () =>
		{
			item.UpdateView();
			item.gameObject.SetActive(true);
			
			Destroy(_items[index].gameObject);
			_items[index] = item;
			
			var newCallback = callback;
			item.HorizontalFlipIn(0, newCallback);
		};
		
		_items[index].HorizontalFlipOut(0, after);
	}
	
	private bool ShowCompletedItems()
	{
		// Each Show* method clears _inProgress and sets it again only if it starts something, so
		// its return value tells Update whether to stop.
		_inProgress = false;

		bool activeMotions = false;
		
		for(int i = 0; i < _completedItems.Length; i++)
		{
			var toShow = _completedItems[i];
			if(toShow == null)
				continue;

			_inProgress = true;
			_completedItems[i] = null;
			
			toShow.RunCompletedAnimation(0.7f);
			
			// Only the first started row gets the callback that clears _inProgress, so the flag
			// clears when that row's flip finishes even if other rows are still flipping.
			if(activeMotions)
			{
				ReplaceQuestItem(i, toShow);
			}
			else 
			{
				ReplaceQuestItem(i, toShow, () => { _inProgress = false; } );
				activeMotions = true;
			}
		}
		
		// Stars animate to the new count only when some row was queued.
		if(_inProgress)
			_bar.SetStarsCount(QuestManager.Instance.CompletedQuestsCount);

		return _inProgress;
	}

	private bool ShowReplacedItems()
	{
		_inProgress = false;
		
		bool activeMotions = false;
		
		for(int i = 0; i < _replacedItems.Length; i++)
		{
			var toShow = _replacedItems[i];
			if(toShow == null)
				continue;

			_inProgress = true;
			_replacedItems[i] = null;

			
			if(activeMotions)
			{
				ReplaceQuestItem(i, toShow);
			}
			else 
			{
				ReplaceQuestItem(i, toShow, () => { _inProgress = false; } );
				activeMotions = true;
			}
		}
		
		if(_inProgress)
			_bar.SetStarsCount(QuestManager.Instance.CompletedQuestsCount);

		return _inProgress;
	}

	private bool ShowAllQuestsCompleted()
	{
		_inProgress = false;

		// The stored reward is used once: the chest opens, its callback clears _inProgress, and
		// the reward resets to zero.
		if(_allQuestsCompletedReward != 0)
		{
			_inProgress = true;
			_bar.OpenChest(_allQuestsCompletedReward, () => _inProgress = false );
			_allQuestsCompletedReward = 0;
		}

		return _inProgress;
	}
	
}
