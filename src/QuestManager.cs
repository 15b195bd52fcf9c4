/*
 * Keeps QUESTS_COUNT quest slots, each with its own deadline, and stores them in the player's data
 * tree. Instance creates the single manager on first access and loads its saved progress.
 * CheckQuests first calls RefreshQuests, which fills empty slots once _nextSet has passed and
 * replaces expired unfinished quests. It then marks reached quests completed and pays their stars,
 * and when every slot is completed it pays the chest and moves _nextSet NEW_SET_DELAY ahead. Each
 * change is saved and the one local notification is rescheduled; all times are UTC.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Задания игрока: одновременно QUESTS_COUNT заданий из QuestsLibrary.
/// У каждого задания свой срок; невыполненное в срок заменяется новым.
/// Когда выполнены все, игрок получает сундук (CHEST_REWARD звезд), а новые задания приходят через NEW_SET_DELAY.
/// Прогресс хранится в данных игрока (Player.RealPlayer.DataRoot, ветка "Quests").
/// </summary>
public class QuestManager
{
    public const int QUESTS_COUNT = 3;
    public const int CHEST_REWARD = 30;
    public static readonly TimeSpan QUEST_DURATION = TimeSpan.FromHours(24);
    public static readonly TimeSpan NEW_SET_DELAY = TimeSpan.FromHours(8);

    private const string NODE = "Quests";
    private const string NOTIFICATION_ID = "Quests";

    private static QuestManager _instance;

    private readonly Quest[] _quests = new Quest[QUESTS_COUNT];
    private readonly DateTime[] _deadlines = new DateTime[QUESTS_COUNT];
    /// <summary>
    /// Empty slots stay empty until this moment; DateTime.MinValue lets them be filled at once.
    /// </summary>
    private DateTime _nextSet = DateTime.MinValue;
    /// <summary>
    /// Stops the chest being paid twice for one completed set; any slot getting a new quest clears
    /// it.
    /// </summary>
    private bool _chestGiven;
    /// <summary>
    /// Makes a nested CheckQuests call return at once; it is cleared in finally so an exception
    /// does not leave it set.
    /// </summary>
    private bool _checking;

    public static QuestManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new QuestManager();
                // Progress is read only here, once; later changes to the player's data are not
                // reread.
                _instance.LoadProgress();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Текущие задания; null - место ждет нового задания
    /// </summary>
    public Quest[] Quests
    {
        get { return _quests; }
    }

    public int CompletedQuestsCount
    {
        get
        {
            int count = 0;
            for (int i = 0; i < _quests.Length; i++)
            {
                if (_quests[i] != null && _quests[i].Completed)
                    count++;
            }
            return count;
        }
    }

    public bool AllCompleted
    {
        // Needs every slot to hold a completed quest, so a null slot keeps this false.
        get { return CompletedQuestsCount == _quests.Length; }
    }

    #region Logic

    /// <summary>
    /// Выдает новые задания: на пустые места (когда пришло время) и вместо просроченных
    /// </summary>
    public void RefreshQuests()
    {
        DateTime now = DateTime.UtcNow;

        // A finished set waits for _nextSet; after that every slot is emptied, and since now >=
        // _nextSet the loop below refills all of them.
        if (AllCompleted)
        {
            if (now < _nextSet)
                return;
            // новый набор заданий
            for (int i = 0; i < _quests.Length; i++)
                _quests[i] = null;
        }

        bool changed = false;
        for (int i = 0; i < _quests.Length; i++)
        {
            Quest quest = _quests[i];
            // Completed quests never expire; an unfinished one expires when now reaches its
            // deadline.
            bool expired = quest != null && !quest.Completed && now >= _deadlines[i];
            if (quest != null && !expired)
                continue;
            if (quest == null && now < _nextSet)
                continue;

            // The expired quest is still in its slot while CreateQuest runs, so it is never picked
            // again for that slot. CreateQuest may return null when all library quests are active;
            // the slot then stays empty but still gets a deadline and is reported as replaced.
            _quests[i] = CreateQuest();
            _deadlines[i] = now + QUEST_DURATION;
            // A new quest means the set is unfinished again, so the chest can be paid once more
            // when it is done.
            _chestGiven = false;
            changed = true;
            OnQuestReplaced(i);
        }

        if (changed)
        {
            SaveProgress();
            ScheduleNotification();
        }
    }

    /// <summary>
    /// Проверяет выполнение заданий; выполненные награждаются звездами, за все вместе - сундук
    /// </summary>
    public void CheckQuests()
    {
        if (_checking)
            return;
        _checking = true;
        try
        {
            RefreshQuests();

            bool changed = false;
            for (int i = 0; i < _quests.Length; i++)
            {
                Quest quest = _quests[i];
                if (quest == null || quest.Completed || !quest.IsReached)
                    continue;

                // Completion is latched: from now on CurrentValue returns TargetValue whatever the
                // reading does.
                quest.Completed = true;
                changed = true;
                GiveReward(quest.Data.Reward, true);
                OnQuestCompleted(i);
            }

            // For example, when the last of three slots completes, the player gets CHEST_REWARD
            // (30) stars and _nextSet becomes now plus 8 hours; the next RefreshQuests after that
            // clears and refills the slots.
            if (AllCompleted && !_chestGiven)
            {
                _chestGiven = true;
                _nextSet = DateTime.UtcNow + NEW_SET_DELAY;
                changed = true;
                GiveReward(CHEST_REWARD, false);
                OnAllQuestsCompleted(CHEST_REWARD);
            }

            if (changed)
            {
                SaveProgress();
                ScheduleNotification();
            }
        }
        finally
        {
            _checking = false;
        }
    }

    /// <summary>
    /// Новая игра: задания "за одну игру" начинают отсчет заново
    /// </summary>
    public void ResetSession()
    {
        // Only unfinished one-session quests restart; the new StartValues are not saved here but
        // in the next SaveProgress.
        for (int i = 0; i < _quests.Length; i++)
        {
            Quest quest = _quests[i];
            if (quest != null && !quest.Completed && quest.Data.OneSession)
                quest.Preset();
        }
    }

    private Quest CreateQuest()
    {
        // Candidates are library quests not in any slot; with 5 in the library and 3 active, one
        // of the 2 others is picked uniformly.
        var candidates = new List<QuestData>();
        for (int i = 0; i < QuestsLibrary.All.Length; i++)
        {
            if (!IsActive(QuestsLibrary.All[i].Id))
                candidates.Add(QuestsLibrary.All[i]);
        }
        if (candidates.Count == 0)
            return null;

        QuestData data = candidates[Help.Random.Next(candidates.Count)];
        Quest quest = new Quest(data, 0, false);
        // Preset takes the current reading as the start, so only progress from now counts, unless
        // the quest skips it and counts from 0.
        quest.Preset();
        return quest;
    }

    private bool IsActive(int id)
    {
        for (int i = 0; i < _quests.Length; i++)
        {
            if (_quests[i] != null && _quests[i].Data.Id == id)
                return true;
        }
        return false;
    }

    /// <summary>
    /// The quest flag separates a quest reward from the chest; session counters change only while a
    /// game session exists.
    /// </summary>
    private static void GiveReward(int reward, bool quest)
    {
        Alpha.Player.RealPlayer.StarCoins += reward;
        if (GameSession.Current != null)
        {
            if (quest)
                GameSession.Current.CompletedQuestsCount++;
            GameSession.Current.CoinsFromQuests += reward;
        }
    }

    private static void OnQuestReplaced(int index)
    {
        QuestControl.Instance.SetQuestReplaced(index);
    }

    private static void OnQuestCompleted(int index)
    {
        QuestControl.Instance.SetQuestCompleted(index);
    }

    private static void OnAllQuestsCompleted(int reward)
    {
        QuestControl.Instance.AllQuestsCompleted(reward);
    }

    #endregion

    #region Time

    /// <summary>
    /// Сколько осталось на задание (или до нового задания на пустом месте)
    /// </summary>
    public TimeSpan QuestTimeLeft(int index)
    {
        Quest quest = _quests[index];
        // An empty or completed slot counts down to the new set; a past or MinValue time clamps to
        // zero.
        DateTime until = quest == null || quest.Completed ? _nextSet : _deadlines[index];
        TimeSpan left = until - DateTime.UtcNow;
        return left < TimeSpan.Zero ? TimeSpan.Zero : left;
    }

    public string QuestTimeLeftString(int index)
    {
        Quest quest = _quests[index];
        // A completed quest shows no time while others remain, since its slot waits for the whole
        // set.
        if (quest != null && quest.Completed && !AllCompleted)
            return string.Empty;
        return FormatTime(QuestTimeLeft(index));
    }

    /// <summary>
    /// Сколько осталось до конца самого долгого из невыполненных заданий (время сундука)
    /// </summary>
    public TimeSpan OverallTimeLeft()
    {
        if (AllCompleted)
        {
            TimeSpan untilNext = _nextSet - DateTime.UtcNow;
            return untilNext < TimeSpan.Zero ? TimeSpan.Zero : untilNext;
        }

        // Takes the longest time among unfinished quests: 3h and 20h left give 20h. Null slots are
        // skipped, so a set with no unfinished quest gives zero.
        TimeSpan left = TimeSpan.Zero;
        for (int i = 0; i < _quests.Length; i++)
        {
            if (_quests[i] == null || _quests[i].Completed)
                continue;
            TimeSpan questLeft = QuestTimeLeft(i);
            if (questLeft > left)
                left = questLeft;
        }
        return left;
    }

    public string OverallTimeLeftString()
    {
        return FormatTime(OverallTimeLeft());
    }

    /// <summary>
    /// Напоминание игроку, когда выйдет время заданий (придут новые задания)
    /// </summary>
    private void ScheduleNotification()
    {
        uxLib.LocalNotifications notifications = uxLib.LocalNotifications.Instance;
        // Removing first keeps a single notification under this id; none is scheduled when no time
        // is left.
        notifications.UnscheduleNotification(NOTIFICATION_ID);
        TimeSpan left = OverallTimeLeft();
        if (left > TimeSpan.Zero)
            notifications.ScheduleNotification(new uxLib.LocalNotification(NOTIFICATION_ID, LangLibrary.GetText("QuestControl.Notification")), DateTime.UtcNow + left);
    }

    /// <summary>
    /// "05:07:09" (часы могут быть больше 24)
    /// </summary>
    public static string FormatTime(TimeSpan time)
    {
        // TotalHours is cast so hours go past 24: 30 hours 5 minutes 2 seconds prints "30:05:02".
        return string.Format("{0:00}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
    }

    #endregion

    #region Saving

    /// <summary>
    /// Записывает прогресс заданий в данные игрока (сохраняются вместе с ним)
    /// </summary>
    public void SaveProgress()
    {
        DataTreeNode node = Alpha.Player.RealPlayer.DataRoot.GetNode(NODE, true);
        // Times are kept as ticks without their Kind; DateTime comparison uses ticks only, so
        // loaded values still compare with DateTime.UtcNow.
        node.SetInt64("NextSet", _nextSet.Ticks);
        node.SetBoolean("ChestGiven", _chestGiven);
        for (int i = 0; i < _quests.Length; i++)
        {
            Quest quest = _quests[i];
            string prefix = "Slot" + i + ".";
            // An empty slot is written as -1.
            node.SetInt32(prefix + "Id", quest == null ? -1 : quest.Data.Id);
            node.SetInt32(prefix + "Start", quest == null ? 0 : quest.StartValue);
            node.SetBoolean(prefix + "Completed", quest != null && quest.Completed);
            node.SetInt64(prefix + "Deadline", _deadlines[i].Ticks);
        }
    }

    /// <summary>
    /// Читает прогресс заданий из данных игрока
    /// </summary>
    public void LoadProgress()
    {
        DataTreeNode node = Alpha.Player.RealPlayer.DataRoot.GetNode(NODE, false);
        // With no saved node the defaults stay: empty slots and _nextSet at MinValue, so the next
        // RefreshQuests fills every slot at once.
        if (node == null)
            return;

        _nextSet = new DateTime(node.GetInt64("NextSet", DateTime.MinValue.Ticks));
        _chestGiven = node.GetBoolean("ChestGiven", false);
        for (int i = 0; i < _quests.Length; i++)
        {
            string prefix = "Slot" + i + ".";
            _quests[i] = null;
            QuestData? data = QuestsLibrary.FindData(node.GetInt32(prefix + "Id", -1));
            // An id the library does not find leaves the slot empty, but its deadline is still
            // read.
            if (data.HasValue)
            {
                _quests[i] = new Quest(data.Value,
                    node.GetInt32(prefix + "Start", 0),
                    node.GetBoolean(prefix + "Completed", false));
            }
            _deadlines[i] = new DateTime(node.GetInt64(prefix + "Deadline", DateTime.MinValue.Ticks));
        }
    }

    #endregion
}
