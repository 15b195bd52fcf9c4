/*
 * Displays one quest slot, identified by its index in QuestManager's list. Load builds every child
 * widget once; ResetQuest then fetches the slot's quest, and UpdateView chooses one of three
 * layouts: waiting when there is no quest, a stamp when the quest is completed, or the active
 * layout with progress counter, timer and reward badge. UpdateView finishes by calling
 * UpdateValues, which can also be called alone to refresh texts and the timer without re-laying
 * out. RunCompletedAnimation drops the completion stamp onto the card and then sends the quest's
 * reward coins toward the coin counter.
 */
using System;
using UnityEngine;
using Alpha;

public class QuestControlItem : KGUI {

  const float PADDING = 30;
  const float X_ICON2 = 165;

  int _questIndex;

  #region Building Data

  public bool QuestReplaced;

  public bool QuestCompleted;
	
  KSlicedSprite _back;
  KSprite _counterIcon;
  KText _counterText;
  KSprite _timeIcon;
  KText _timeText;
  KText _questText;
  KSlicedSprite _rewardBack;
  KSprite _rewardSprite;
  KText _rewardText;
  KSlicedSprite _completedStamp;
  KText _completedText;

  #endregion
    
  #region Main Methods

  public QuestControlItem() {
	}

  public override void Load() {
    // The card needs a size and quest index, so only Load(Vector2, int) may be used.
    throw new NotSupportedException();
	}

  public void Load(Vector2 size, int index) {
    // The size is stored before the children are built, because the width limits, positions and
    // stamp placement all derive from it.
    _size = size;
    _questIndex = index;
    
    base.Load();
    
    _back = new GameObject("Back").AddComponent<KSlicedSprite>();
    _back.transform.parent = transform;
    _back.transform.localPosition = Vector3.zero;
    _back.Color = Color.white;
    _back.Load("Atlases/Gameplay/Gameplay", "Rect");
    _back.Size = _size;
    
    _counterIcon = new GameObject("counterIcon").AddComponent<KSprite>();
    _counterIcon.transform.parent = transform;
    _counterIcon.Load("Atlases/Gameplay/Gameplay", "QuestProgress");
    _counterIcon.Color = Palette.Gray;
    
    _counterText = new GameObject("counterText").AddComponent<KText>();
    _counterText.transform.parent = transform;
    _counterText.FontPath = "Fonts/Rodchenko";
    _counterText.FontSize = 26;
    _counterText.HorizontalAlignment = TextLabel.HorizontalAlignment.Left;
    _counterText.Color = Color.black;
    
    _timeIcon = new GameObject("timeIcon").AddComponent<KSprite>();
    _timeIcon.transform.parent = transform;
    _timeIcon.Load("Atlases/Gameplay/Gameplay", "QuestClock");
    _timeIcon.Color = Palette.Gray;
    
    _timeText = new GameObject("timeText").AddComponent<KText>();
    _timeText.transform.parent = transform;
    _timeText.FontPath = "Fonts/Rodchenko";
    _timeText.FontSize = 26;
    _timeText.HorizontalAlignment = TextLabel.HorizontalAlignment.Left;
    _timeText.Color = Color.black;
    
    _questText = new GameObject("questText").AddComponent<KText>();
    _questText.transform.parent = transform;
    _questText.FontPath = "Fonts/MyriadPro";
    _questText.FontSize = 24;
    // Quest text wraps inside the card minus padding on both sides; a width of 400 allows 340.
    _questText.MaxWidth = _size.x - PADDING * 2;
    _questText.HorizontalAlignment = TextLabel.HorizontalAlignment.Left;
    _questText.VerticalAlignment = TextLabel.VerticalAlignment.Bottom;
    _questText.Color = Color.black;
    
    // The reward badge is 100×60; below, the coin sits 25 units left of its center and the number
    // 15 units right.
    Vector2 iconSize = new Vector2(100, 60);
    _rewardBack = new GameObject("rewardBack").AddComponent<KSlicedSprite>();
    _rewardBack.transform.parent = transform;
    _rewardBack.Color = new Color32(255, 244, 131, 255);
    _rewardBack.Load("Atlases/Gameplay/Gameplay", "Rect");
    _rewardBack.Size = iconSize;
    
    _rewardSprite = new GameObject("rewardSprite").AddComponent<KSprite>();
    _rewardSprite.Load("Atlases/Gameplay/Gameplay", "CoinsIcon");
    _rewardSprite.Sprite.scale = new Vector3(0.6f, 0.6f, 0.6f);
    _rewardSprite.transform.parent = _rewardBack.transform;
    _rewardSprite.transform.localPosition = new Vector3(-iconSize.x * 0.25f, 0, -0.1f);
    
    _rewardText = new GameObject("rewardText").AddComponent<KText>();
    _rewardText.transform.parent = _rewardBack.transform;
    _rewardText.transform.localPosition = new Vector3(iconSize.x * 0.15f, -2, -4);
    _rewardText.FontPath = "Fonts/Rodchenko";
    _rewardText.FontSize = 26;
    _rewardText.Color = Palette.Gold;

    _completedStamp = new GameObject("CompletedBack").AddComponent<KSlicedSprite>();
    _completedStamp.Color = Palette.Gold;
    _completedStamp.Load("Atlases/Gameplay/Gameplay", "Rect");
    _completedStamp.transform.parent = transform;
    _completedStamp.transform.localPosition = new Vector3(0, 0, -0.1f);
    // The stamp is tilted 5°, and its text keeps an identity local rotation, so the text tilts
    // together with the stamp.
    _completedStamp.transform.localRotation = Quaternion.Euler(0, 0, 5);

    _completedText = new GameObject("CompletedText").AddComponent<KText>();
    _completedText.transform.parent = _completedStamp.transform;
    _completedText.transform.localPosition = new Vector3(0, -3, -4);
    _completedText.transform.localRotation = new Quaternion();
    _completedText.FontPath = "Fonts/Rodchenko";
    _completedText.FontSize = 20;
    _completedText.Color = Color.black;
    _completedText.Load();
    
    // ResetQuest must come first, because UpdateView reads Quest.
    ResetQuest();
    UpdateView();
	}
  
  #endregion
  #region Quest Logic
  
  public Quest Quest { get; set; }
  
  public int QuestIndex {
    get { return _questIndex; }
  }
  
  public void ResetQuest() {
    // The entry can be null; UpdateView then shows the waiting layout.
    Quest = QuestManager.Instance.Quests[_questIndex];
  }
  
  #endregion
  #region View - Update
  
  public void UpdateView() {
    Quest quest = Quest;
    // For a 400×200 card, the icon row starts at (-170, -65) near the bottom-left, and the quest
    // text anchors at (-175, 80) near the top-left.
    Vector3 position = new Vector3(-_size.x * 0.5f + PADDING, -_size.y * 0.5f + PADDING + 5, -0.1f);
    Vector3 questPos = new Vector3(-_size.x * 0.5f + PADDING - 5, _size.y * 0.5f - PADDING + 10, -2);
    
    // Waiting slot: dark red card showing only the timer and a waiting label.
    if (quest == null) {
      _back.Color = Palette.DarkRed;
      _timeIcon.Color = Color.black;
      _questText.Color = Color.white;
      
      _counterIcon.gameObject.SetActive(false);
      _counterText.gameObject.SetActive(false);
      _timeIcon.gameObject.SetActive(true);
      _timeText.gameObject.SetActive(true);
      _rewardBack.gameObject.SetActive(false);
      _completedStamp.gameObject.SetActive(false);
      
      _timeIcon.transform.localPosition = position;
      position.x += 20;
      _timeText.transform.localPosition = Help.Translate(position, 0, -2, -4);
      position.x += X_ICON2;
      _questText.transform.localPosition = questPos;
      
    } else if (quest.Completed) {
      _back.Color = Palette.FreeYellow;
      _questText.Color = Color.black;
      
      _counterIcon.gameObject.SetActive(false);
      _counterText.gameObject.SetActive(false);
      _timeIcon.gameObject.SetActive(false);
      _timeText.gameObject.SetActive(false);
      _rewardBack.gameObject.SetActive(false);
      _completedStamp.gameObject.SetActive(true);
      
      _questText.transform.localPosition = questPos;
    } else {
      _back.Color = Color.white;
      _timeIcon.Color = Palette.Gray;
      _questText.Color = Color.black;
      
      _counterIcon.gameObject.SetActive(true);
      _counterText.gameObject.SetActive(true);
      _timeIcon.gameObject.SetActive(true);
      _timeText.gameObject.SetActive(true);
      _rewardBack.gameObject.SetActive(true);
      _completedStamp.gameObject.SetActive(false);
      
      _counterIcon.transform.localPosition = position;
      position.x += 20;
      _counterText.transform.localPosition = Help.Translate(position, 0, -2, -4);
      position.x += X_ICON2;
      _timeIcon.transform.localPosition = position;
      position.x += 20;
      _timeText.transform.localPosition = Help.Translate(position, 0, -2, -4);
      _questText.transform.localPosition = questPos;
      
      // The badge starts at the bottom-right corner and is then moved inward by the gap to the
      // icon row; for a 400×200 card, (150, -70) becomes (145, -65), centering it on the row at y
      // -65.
      Vector3 rewardPos = _rewardBack.Size;
      rewardPos = new Vector3((_size.x - rewardPos.x) * 0.5f, (-_size.y + rewardPos.y) * 0.5f, -0.1f);
      float extraYOffset = position.y - rewardPos.y;
      rewardPos.x -= extraYOffset;
      rewardPos.y += extraYOffset;
      _rewardBack.transform.localPosition = rewardPos;
    }
    // Texts are refreshed after every layout change so they match the chosen state.
    UpdateValues();
	}
  
  public void UpdateValues() {
    Quest quest = Quest;
    if (quest != null) {
      _counterText.Text = string.Format("{0} / {1}", FormatIntValue(quest.CurrentValue), FormatIntValue(quest.TargetValue));
      _questText.Text = quest.Text;  
      _rewardText.Text = quest.Data.Reward.ToString();
    } else {
      // With no quest only the label changes; the other texts keep old values but are hidden.
      _questText.Text = LangLibrary.GetText("QuestControl.LabelOfWaiting");
    }
    
    _completedText.Text = LangLibrary.GetText("QuestControl.Completed").ToUpper();
    // The stamp is as wide as its text plus 30 and 40 tall, and sits near the bottom-right; a
    // 400×200 card and a 120-wide stamp give (120, -60). This runs in every state, even while the
    // stamp is hidden.
    _completedStamp.Size = new Vector3(_completedText.Size.x + PADDING, 40, 0);
    Vector2 stampSize = _completedStamp.Size;
    _completedStamp.transform.localPosition = new Vector3((_size.x - stampSize.x) * 0.5f - 20, (stampSize.y - _size.y) * 0.5f + 20, -0.1f);

    // The timer text always comes from QuestManager by index, including for the waiting slot.
    _timeText.Text = QuestManager.Instance.QuestTimeLeftString(_questIndex);
  }
  
  /// <summary>
  /// Divides by 1000 while the result stays nonzero, at most 4 times, and counts the divisions. One
  /// division adds "K" and two add "KK", truncating rather than rounding: 2999 gives "2K",
  /// 3,400,000 gives "3KK" and 999 stays "999".
  /// </summary>
  string FormatIntValue(int value) {
    const int maxIndex = 4;
    int index = 0;
    int current = value;
    for (; index < maxIndex; index++) {
       int next = current / 1000;
       if (next == 0) break;
       current = next;
    }
    switch (index) {
       case 1: return current.ToString() + "K";
       case 2: return current.ToString() + "KK";
       default: return current.ToString();
    }
  }
  
  public void RunCompletedAnimation(float delay = 0) {
    // Stopping earlier actions and resetting to transparent at double scale lets a repeat call
    // restart the effect.
    _completedStamp.StopAllActions();
    _completedStamp.Color = _completedStamp.Color.SetOpacity(0);
    _completedStamp.Scale = new Vector3(2, 2, 2);
    _completedText.Color = _completedText.Color.SetOpacity(0);

    // The text fades in after the same delay as the stamp, so both appear together.
    _completedText.RunAction(
      new ActionSequence(
        new ActionDelay(delay),
        new ActionOpacityTo(1, 0.5f)
        )
      );
    
    // After the delay: play the sound, fade in while bouncing down to normal scale over 0.5 s,
    // then launch coins from the stamp. Quest is read at that moment and must still be set.
    _completedStamp.RunAction(
      new ActionSequence(
        new ActionDelay(delay),
        new ActionCallFunc(fu => SoundManager.Instance.PlaySfx("Audio/SFX/task_completed")),
        new ActionUnion(
          new ActionOpacityTo(1, 0.5f),
          new ActionEaseBounceOut(
            new ActionScaleTo(1, 0.5f)
            )
          ),
        new ActionCallFunc(fu => MoneyPuff.Show(
          MoneyPuff.Types.Coins,
          Quest.Data.Reward,
          Help.Translate(_completedStamp.transform.position, 0, 0, -10),
          Gameplay.Instance != null ? Gameplay.Instance.CoinsPosition : new Vector3(Help.ScreenCenter.x, Help.ScreenSize.y, transform.position.z - 1)
          ))
        )
        
      );
	}
  
  /// <summary>
  /// These wrappers let callers flip the whole card with an optional delay and completion callback.
  /// </summary>
  public void HorizontalFlipIn(float delay = 0, Action callBack = null) {
    Animations.HorizontalFlipIn(this, delay, callBack);
  }
  
  public void HorizontalFlipOut(float delay = 0, Action callBack = null) {
    Animations.HorizontalFlipOut(this, delay, callBack);
  }
  #endregion
}
