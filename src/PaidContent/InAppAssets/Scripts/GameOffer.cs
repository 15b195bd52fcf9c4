/*
 * Base for timed offers shown in the GUI. Update counts the offer time down, raises Timer each
 * time the whole-second value drops, and ends the offer with a Timeout result at zero. Subclasses
 * call OnBeforeAccepting to block touch, lock the view and pause the countdown. They later call
 * OnOfferResult, which restores input, resumes or clears the countdown and raises OfferResult.
 * LockInterface, UnlockInterface and UpdateView are empty hooks for subclasses.
 */
using System;
using Alpha;
using UnityEngine;

public abstract class GameOffer : KGUI
{
    /// <summary>
    /// Shared by all offers and filled once by the first Awake; the last two of its three
    /// placeholders are zero-padded to two digits.
    /// </summary>
    protected static string _timeLeftFormat;
    private float _offerTime;
    private int _offerITime;
    protected bool _offerTimerPaused;
    public string KeyName;

    public static string OfferAtlas = "Atlases/Dialogs/Dialogs";

    public event EventHandler BeforeAccepting;
    public event GameOfferResultDelegate OfferResult;
    public event GameOfferTimerDelegate Timer;

    public static bool IsAllForFree { get { return false; } }

    protected static Vector2 OfferDefaultSize
    {
        get { return new Vector2(GameConst.GUI_TOP_PANEL_SIZE.x - 23, 145); }
    }

    public static string TimeLeftFormat { get { return _timeLeftFormat; } }

    public float OfferTime
    {
        get { return _offerTime; }
        set
        {
            _offerTime = value;
            if (_offerTime < 0)
            {
                _offerTime = 0;
            }

            // Set one above the truncated time so the next Update sees a change and raises Timer
            // at once: setting 5.3 stores 6, and the first frame that drops to 5.28 fires
            // Timer(5).
            _offerITime = 1 + (int)_offerTime;
            UpdateView();
        }
    }

    protected virtual void Awake()
    {
        if (_timeLeftFormat == null)
        {
            _timeLeftFormat = LangLibrary.GetText("Market.TimeLeft") + ": {0}:{1:00}:{2:00}";
        }
    }

    protected virtual void Update()
    {
        if (!_offerTimerPaused && _offerTime > 0)
        {
            _offerTime -= Time.deltaTime;
            if (_offerTime <= 0)
            {
                _offerTime = 0;
                OnOfferResult(GameOfferResultCode.Timeout);
            }
            else
            {
                if (_offerITime != (int)_offerTime)
                {
                    _offerITime = (int)_offerTime;
                    OnOfferTimer(_offerITime);
                }
            }
        }
    }

    protected virtual void OnBeforeAccepting()
    {
        SceneController.Instance.TouchEnabled = false;

        LockInterface();

        _offerTimerPaused = true;

        if (BeforeAccepting != null)
        {
            BeforeAccepting(this, null);
        }
    }

    protected virtual void OnOfferResult(GameOfferResultCode result)
    {
        SceneController.Instance.TouchEnabled = true;

        _offerTimerPaused = false;

        if (result == GameOfferResultCode.Accepted)
        {
            // Clearing the time stops Update from counting down or timing out an accepted offer.
            _offerITime = 0;
            _offerTime = 0;
        }

        // Timeout skips UnlockInterface, so a locked view stays locked; the other results unlock
        // it.
        if (result != GameOfferResultCode.Timeout)
        {
            UnlockInterface();
        }

        if (OfferResult != null)
        {
            OfferResult(this, result);
        }
    }

    protected virtual void OnOfferTimer(float seconds)
    {
        if (Timer != null)
        {
            Timer(this, seconds);
        }
    }

    protected virtual void LockInterface()
    {
    }

    protected virtual void UnlockInterface()
    {
    }

    protected virtual void UpdateView()
    {
        //ничего не делает
    }
}
