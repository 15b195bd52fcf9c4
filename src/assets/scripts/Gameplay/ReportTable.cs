/*
 * Shows a region's factions as a vertical stack of report rows and runs the reputation, war and
 * bonus step that follows an answer. Create builds one row per faction in
 * GameConst.FACTIONS_ORDER, and UpdateValues animates reputation changes on those rows. Update
 * then polls CheckWars, whose dialogs swap rows through StartWars or StopWar. ActiveUpdates is the
 * shared counter of pending animations and dialogs: each path raises it and lowers it when
 * finished. Update acts only when the counter is back to zero and AnimateIn has completed.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ReportTable : UnityObject
{
	/// <summary>
	/// When true, Update skips the money-bonus display at the end; Update clears it once any war
	/// dialog has been raised, so bonuses still show after such a turn.
	/// </summary>
	private bool _silentBonus;
	
	/// <summary>
	/// One row per faction, indexed by display position, so row i shows
	/// region.Factions[GameConst.FACTIONS_ORDER[i]].
	/// </summary>
	private FactionReport[] _items;

	/// <summary>
	/// Count of unfinished value animations and dialogs. Zero lets Update run CheckWars, and Update
	/// sets -1 once everything is settled, which stops all further passes.
	/// </summary>
	public int ActiveUpdates = 0;
	
	private Region _region;

	/// <summary>
	/// Seconds between staggered row animations and between bonus pop-ups.
	/// </summary>
	private const float WAIT_TIME = 0.2f;
	
	public FactionReport this[int i]
	{
		get { return _items[i]; }
		set { _items[i] = value; }
	}

	public int Length
	{
		get { return _items.Length; }
	}
	
	public float Height
	{
		// Fixed at six rows regardless of _items.Length.
		get { return FactionReport.Height * 6f; }
	}

	public int Count
	{
		get { return _items.Length == 0 ? 0 : _items.Length; }
	}

	/// <summary>
	/// Row indices whose faction reached GameConst.REPUTATION_MAX_TWICE and still await a war-start
	/// answer; an entry leaves when its dialog is answered. The list is created on first use and
	/// kept across CheckWars calls.
	/// </summary>
	private List<int> _plannedWars = null;

	/// <summary>
	/// Set only by the callback AnimateIn attaches to its last row, so Update stays idle until the
	/// table is fully shown.
	/// </summary>
	private bool _activeUpdate;
	
	private void Update()
	{
		if (!_activeUpdate || ActiveUpdates != 0)
			return;

		// CheckWars returns how many dialogs it opened, and each one lowers the counter again when
		// resolved. Update therefore waits for them and re-runs CheckWars on the next idle frame.
		ActiveUpdates += CheckWars();

		if (ActiveUpdates > 0)
		{
			_silentBonus = false;
			return;
		}

		// Nothing is pending, so -1 makes every later Update return at the first check and the
		// closing steps below run once.
		ActiveUpdates = -1;

		if (!_silentBonus)
			StartCoroutine(ShowBonuses());

		// Hands control back to the central button so the player can move on to the next turn.
		Gameplay.Instance.CentralButton.State = KButton.States.Normal;
		Gameplay.Instance.CentralButton.NextTurn = true;
		Gameplay.Instance.CentralButton.LastAudienceRegion = _region.Id;
	}
	
	/// <summary>
	/// When changes is given, it is read by row index and needs at least one entry per faction row.
	/// </summary>
	public void Create(Region region, bool silentBonus = false, int[] changes = null)
	{
		_region = region;
		_silentBonus = silentBonus;
		_items = new FactionReport[region.Factions.Length];
		
		for (int i = 0; i < _items.Length; i++)
		{
			Faction faction = region.Factions[GameConst.FACTIONS_ORDER[i]];

			// Factions at war get a WarReport, placed 0.1 nearer the camera than ordinary rows (z
			// -0.2 against -0.1).
			if (faction.ActiveTrouble != null && faction.ActiveTrouble.Type == FactionTrouble.Types.War)
			{
				_items[i] = new GameObject("War").AddComponent<WarReport>();
				_items[i].transform.parent = transform;
				// Row i sits i row heights below the table origin.
				_items[i].transform.localPosition = new Vector3(0f, FactionReport.Height * -i, -0.2f);
			}
			else
			{
				_items[i] = new GameObject(i.ToString()).AddComponent<FactionReport>();
				_items[i].transform.parent = transform;
				_items[i].transform.localPosition = new Vector3(0f, FactionReport.Height * -i, -0.1f);
			}
			
			// Rows alternate colors, with even indices light gray and odd indices white.
			_items[i].Create(faction, i % 2 == 0 ? Palette.LightGray : Color.white, changes == null ? 0 : changes[i]);
			_items[i].transform.localScale = new Vector3(1f, 1f, 1f);
		}
	}
	
	/// <summary>
	/// Raises ActiveUpdates once and lowers it once, either from the last row animation's
	/// completion or at once when no row changes.
	/// </summary>
	public void UpdateValues(Answer a, float delay, bool isActiveConsul = false)
	{
		++ActiveUpdates;
		bool hasBigValues = false;
		bool hasSmallValues = false;

		Dictionary<int, int> values = new Dictionary<int, int>();

		for (int i = 0; i < _items.Length; i++)
		{
			// Reads the delta for the row's faction. With isActiveConsul losses are ignored, so -2
			// becomes 0 and that row is skipped.
			int dValue = isActiveConsul && a.Reputation[GameConst.FACTIONS_ORDER[i]] < 0 ? 0 : a.Reputation[GameConst.FACTIONS_ORDER[i]];
			if (dValue != 0)
				values.Add(i, dValue);
		}

		if (values.Count > 0)
		{
			int valueSum = 0;
			int index = 0;

			foreach (var valueChanges in values)
			{
				valueSum = 0;

				// Only the last entry enumerated carries the completion callback. With delay 0 and
				// three changed rows, the animations start at 0, 0.2 and 0.4 s, and the counter
				// drops when the 0.4 s one ends.
				if (index == values.Count - 1)
					valueSum = _items[valueChanges.Key].UpdateValue(valueChanges.Value, 0, delay + WAIT_TIME * index, () =>
					                                            {
						                                            --ActiveUpdates;
						                                            Alpha.SceneController.Instance.TouchEnabled = true;
					                                            });
				else
					valueSum = _items[valueChanges.Key].UpdateValue(valueChanges.Value, 0, delay + WAIT_TIME * index);

				hasBigValues |= valueSum > 10;
				hasSmallValues |= valueSum <= 3;
				index++;
			}
		}
		else
		{
			--ActiveUpdates;
			Alpha.SceneController.Instance.TouchEnabled = true;
		}

		// The pattern is applied with the raw answer, not the filtered values.
		Help.ApplyReputationPattern(_region, a.Reputation, isActiveConsul);
	}
    
	/// <summary>
	/// Runs row by row and pauses WAIT_TIME after each pop-up shown. A row at war shows -100000 and
	/// nothing else. Otherwise, reputation above 10 shows 20000 per point over 10 (13 gives 60000),
	/// and only when that fails does a jailed count above zero show -20000.
	/// </summary>
	private IEnumerator ShowBonuses()
	{
		for (int i = 0; i < _items.Length; i++)
		{
			Faction faction = _region.Factions[GameConst.FACTIONS_ORDER[i]];

			if (faction.ActiveTrouble != null && faction.ActiveTrouble.Type == FactionTrouble.Types.War)
			{
				Help.ShowMoneyBonus(
					-100000,
					_items[i].transform,
					_items[i].Icon.transform.position + ReportControl.BONUS_OFFSET,
					TextLabel.VerticalAlignment.Top,
					TextLabel.HorizontalAlignment.Left
				);
				yield return new WaitForSeconds(WAIT_TIME);
				continue;
			}

			if (faction.Reputation > 10)
			{
				Help.ShowMoneyBonus(
					20000 * (faction.Reputation - 10),
					_items[i].transform,
					_items[i].Icon.transform.position + ReportControl.BONUS_OFFSET,
					TextLabel.VerticalAlignment.Top,
					TextLabel.HorizontalAlignment.Left
					);
				yield return new WaitForSeconds(WAIT_TIME);
			}
			else if (faction.Jailed > 0)
			{
				Help.ShowMoneyBonus(
					-20000,
					_items[i].transform,
					_items[i].Icon.transform.position + ReportControl.BONUS_OFFSET,
					TextLabel.VerticalAlignment.Top,
					TextLabel.HorizontalAlignment.Left
					);
				yield return new WaitForSeconds(WAIT_TIME);
			}
		}
	}

	/// <summary>
	/// Scans every row for war outcomes and war triggers, shows the dialogs and returns how many of
	/// them will later lower ActiveUpdates. A defeat returns 0 at once, leaving later rows and
	/// planned wars unexamined.
	/// </summary>
	public int CheckWars()
	{
		int dialogCount = 0;

		for (int i = 0; i < _items.Length; i++)
		{
			Faction faction = _region.Factions[GameConst.FACTIONS_ORDER[i]];

			if (faction.ActiveTrouble != null && faction.ActiveTrouble.Type == FactionTrouble.Types.War)
			{
				// Reputation 10 during a war is a victory. After the dialog, StopWar swaps the row
				// back to a normal report, and its callback ends the war and calls UpdateValues
				// with +1 for six factions.
				if (faction.Reputation == 10)
				{
					int id = i;
					++dialogCount;
					faction.ReputationChanges = 0;

					Alpha.SceneController.Instance.DialogsPool.ShowDialog(Dialogs.WarVictory(faction, res =>
                    {
                        StopWar(id, () =>
						{
						    faction.ActiveTrouble = null;
						    _region.RemoveEvent(RegionEvent.Types.War);
						    UpdateValues(new Answer() { Reputation = new int[]{1,1,1,1,1,1} }, 0f);
						    ++Alpha.Player.RealPlayer.RevoltsCrushed;
						});
                    }));
				}
				else if (faction.Reputation == 0)
				{
					// On defeat, the handler ends the game in region 0 and marks the region lost
					// elsewhere; no counter is added for this dialog.
					if (_region.Id == 0)
                        UnityFacebook.Instance.UpdateLeaderboard();

					Alpha.SceneController.Instance.DialogsPool.ShowDialog(Dialogs.WarDefeat(faction, _region, res =>
					{
						++Alpha.Player.RealPlayer.RevoltsSucceded;
						if (_region.Id == 0)
							Help.EndGame();
						else
							_region.Lost();
                    }));

					return 0;
				}
			}

			// Reaching GameConst.REPUTATION_MAX_TWICE queues the row for a war-start dialog, and
			// this check runs for war rows too.
			if (faction.Reputation == GameConst.REPUTATION_MAX_TWICE)
			{
				if (_plannedWars == null)
					_plannedWars = new List<int>();

				Help.ExclusiveAdd(_plannedWars, i);
			}
		}

		if (_plannedWars != null)
		{
			var dlgs = new List<Dialog>();
			for (int i = 0; i < _plannedWars.Count; i++)
			{
				int id = _plannedWars[i];
				++dialogCount;
				dlgs.Add(Dialogs.StartWar(_region.Factions[GameConst.FACTIONS_ORDER[id]], res =>
				{
					// Button1 starts the war, whose animation lowers the counter at its end. Any
					// other result resets the faction to reputation 5, animates the row by the
					// difference (8 gives -3) and lowers the counter at once.
					if(res == DialogResult.Button1)
						StartWars(id);
					else
					{
						_items[id].UpdateValue(5 - _region.Factions[GameConst.FACTIONS_ORDER[id]].Reputation, 0, 0);
						_region.Factions[GameConst.FACTIONS_ORDER[id]].Reputation = 5;
						--ActiveUpdates;
					}

					_plannedWars.Remove(id);
				}));
			}

			// The first time, step 53 is queued and the dialogs are handed to step 54's callback.
			// Once the flag is cleared, later dialogs open directly.
			if (Alpha.Player.RealPlayer.RebellionTutorialEnabled)
			{
				Alpha.Player.RealPlayer.RebellionTutorialEnabled = false;
				TutorialControl.Instance.AddStep(53);
				TutorialControl.Instance.AddStep(54, () =>
				{
					for (int i = 0; i < dlgs.Count; i++)
					{
						Alpha.SceneController.Instance.DialogsPool.ShowDialog(dlgs[i]);
					}
				});
			}
			else
			{
				for (int i = 0; i < dlgs.Count; i++)
				{
					Alpha.SceneController.Instance.DialogsPool.ShowDialog(dlgs[i]);
				}
			}
		}

		return dialogCount;
	}

	/// <summary>
	/// Turns a normal row into a war row. It grows the row to 1.2 with an ease-back-out over 0.5 s
	/// and flips it out. On completion it starts the war and replaces the row with a WarReport 0.1
	/// nearer the camera (z -0.1 becomes -0.2, matching Create). The new row's items drop in at
	/// 0.6, 0.7, ... s, and after flipping in it waits 1.5 s, shrinks back to 1 and lowers
	/// ActiveUpdates.
	/// </summary>
	private void StartWars(int factionId)
	{
		Faction f = _region.Factions[GameConst.FACTIONS_ORDER[factionId]];

		FactionReport report = _items[factionId];
		report.SetInput(false);

		Vector3 position = report.transform.localPosition + new Vector3(0f, 0f, -0.1f);

		report.ActionTarget.RunAction(new Alpha.ActionEaseBackOut(new Alpha.ActionScaleTo(1.2f, 0.5f, Alpha.Axes.All), 1.70158f));

		Animations.HorizontalFlipOut(report.ActionTarget, 0.5f, () =>
		{
			f.StartWar();
			_region.AddEvent(RegionEvent.Types.War, f.Id);
			GameObject.Destroy(report.gameObject);

			WarReport warReport = new GameObject("War").AddComponent<WarReport>();
			warReport.transform.parent = transform;
			warReport.transform.localPosition = position;
			warReport.Create(f, Palette.Millitary);
			_items[factionId] = warReport;

			float delay = 0.5f;

			for (int i = 0; i < warReport.Items.Count; i++)
				Animations.DropDown(warReport.Items[i], delay += 0.1f, () =>
				{
					SoundManager.Instance.PlaySfx("Audio/SFX/ui_x_appear");
				});

			Animations.HorizontalFlipIn(warReport.ActionTarget, 0f, () =>
            {
                warReport.ActionTarget.RunAction(new Alpha.ActionSequence(new Alpha.ActionDelay(1.5f),
                                                                     new Alpha.ActionEaseBounceOut(new Alpha.ActionScaleTo(
                                                                        1f, 0.5f, Alpha.Axes.All)),
                                                                    new Alpha.ActionCallFunc(fu =>
				{
					--ActiveUpdates;
				})));

			}, 1.2f);

		});
	}

	/// <summary>
	/// Reverses StartWars: the war row flips out and is replaced by a plain FactionReport 0.1
	/// farther from the camera (z -0.2 back to -0.1), using the row's alternating color. Only the
	/// last item's drop-down lowers ActiveUpdates and then runs callback.
	/// </summary>
	private void StopWar(int factionId, Action callback = null)
	{
		Faction f = _region.Factions[GameConst.FACTIONS_ORDER[factionId]];

		FactionReport report = _items[factionId];
		report.SetInput(false);

		Vector3 position = report.transform.localPosition + new Vector3(0f, 0f, 0.1f);

		Animations.HorizontalFlipOut(report.ActionTarget, 0.5f, () =>
		{
			GameObject.Destroy(report.gameObject);

			FactionReport fReport = new GameObject("Victory").AddComponent<FactionReport>();
			fReport.transform.parent = transform;
			fReport.transform.localPosition = position;
			fReport.Create(f, factionId % 2 == 0 ? Palette.LightGray : Color.white);
			_items[factionId] = fReport;

			float delay = 0.5f;

			Animations.HorizontalFlipIn(fReport.ActionTarget);

			for (int i = 0; i < fReport.Items.Count; i++)
			{
				if (i == fReport.Items.Count - 1)
					Animations.DropDown(fReport.Items[i], delay += 0.1f, () =>
					{
						SoundManager.Instance.PlaySfx("Audio/SFX/ui_x_appear");
					}, () =>
					{
						--ActiveUpdates;
						if (callback != null)
                            callback();
					});
				else
					Animations.DropDown(fReport.Items[i], delay += 0.1f, () =>
					{
						SoundManager.Instance.PlaySfx("Audio/SFX/ui_x_appear");
					}, null);
			}
		});
	}

	public void AnimateIn(float delay, Action callback = null, float startDelay = 0f)
	{
		// The flag setter is chained onto the caller's callback, so it fires only when the last
		// row has flipped in. Row i starts at startDelay + delay * i.
		callback += () => _activeUpdate = true;

		for (int i = 0; i < _items.Length; i++)
			Animations.HorizontalFlipIn(
				_items[i].ActionTarget,
				startDelay + delay * i,
				i == _items.Length - 1 ? callback : null);
	}

	/// <summary>
	/// Uses the same stagger as AnimateIn, and callback goes to the last row only.
	/// </summary>
	public void AnimateOut(float delay, Action callback = null, float startDelay = 0f)
	{
		for (int i = 0; i < _items.Length; i++)
			Animations.HorizontalFlipOut(
				_items[i].ActionTarget,
				startDelay + delay * i,
				i == _items.Length - 1 ? callback : null);
	}
}
