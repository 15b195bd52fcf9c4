/*
 * A money board where idle income builds up over real time, up to a cap that depends on the level.
 * Load builds the whole UI in one pass from the player's saved level, stored income and last-use
 * time. Update then recomputes the income once a second and grows a stack of up to 40 money packs,
 * showing a MAX badge when the stack is full. Collecting and upgrading both write the player's
 * broker fields. SaveState and LoadState carry over collected money whose fly-to-wallet animation
 * has not finished crediting it.
 */
using System;
using Alpha;
using UnityEngine;

public class BrokersBoard : KGUI, IBackCatcher, IGameState
{
    /// <summary>
    /// Per-level parameters: Income is money gained per second (and per tap on the art), Capacity
    /// caps the stored income, and Upgrade is the price shown for the next level.
    /// </summary>
    public struct Level
    {
        public int Income;
        public int Capacity;
        public int Upgrade;
    }

    /// <summary>
    /// Levels 0 to 9; GetLevel extrapolates anything above this table.
    /// </summary>
    static readonly Level[] Levels = new Level[]
    {
        new Level { Income = 25, Capacity = 500000, Upgrade = 2000000 },
        new Level { Income = 35, Capacity = 700000, Upgrade = 3000000 },
        new Level { Income = 50, Capacity = 800000, Upgrade = 4000000 },
        new Level { Income = 60, Capacity = 900000, Upgrade = 5000000 },
        new Level { Income = 70, Capacity = 1000000, Upgrade = 6000000 },
        new Level { Income = 80, Capacity = 1300000, Upgrade = 7000000 },
        new Level { Income = 100, Capacity = 1500000, Upgrade = 9000000 },
        new Level { Income = 125, Capacity = 1700000, Upgrade = 10000000 },
        new Level { Income = 150, Capacity = 1900000, Upgrade = 11000000 },
        new Level { Income = 200, Capacity = 2000000, Upgrade = 15000000 },
    };

    Level _levelData;
    /// <summary>
    /// Read once when the component is created, so it must come before Load; upgrades then keep
    /// this field and the player's value in step.
    /// </summary>
    int _level = Player.RealPlayer.BrokerLevel;

    KText _title;
    KSprite _circle;
    KText _levelLabel;
    KText _stats;
    KSprite _art;

    KSlicedButton _collectButton;
    KSprite _collectSprite;
    KSprite _moneyIcon;
    KIconButton _upgradeButton;
    KSlicedSprite _pileBack;
    System.Collections.Generic.List<KSprite> _moneyPile;
    KSprite[] _fallingBanknotes;

    /// <summary>
    /// How full the stack is, out of 40 packs, but never less than 1. Example: income 250000 at
    /// capacity 500000 gives 40*250000/500000 = 20 packs; any income below capacity/40 still gives
    /// 1.
    /// </summary>
    int _packs
    {
        get
        {
            int r = 40 * _income / _levelData.Capacity;
            return r < 1 ? 1 : r;
        }
    }
    int _income;

    /// <summary>
    /// The board can open only when all three hold: the war tutorial isn't at step 0 on turn 4 of
    /// an active session, the audience tutorial has reached step 2, and the store tutorial is off.
    /// </summary>
    public static bool IsAbleToOpen
    {
        get
        {
            return
                (Player.RealPlayer.WarTutorialStep != 0 || GameSession.Current == null ||
                GameSession.Current.Turns != 4) &&
                Player.RealPlayer.AudienceTutorialStep >= 2 &&
                !Player.RealPlayer.StoreTutorialEnabled;
        }
    }

    /// <summary>
    /// Levels past the table reuse the last entry plus fixed steps per extra level. Example: level
    /// 12 is 3 past the last entry, so Income 200+150=350, Capacity 2000000+600000=2600000, Upgrade
    /// 15000000+15000000=30000000.
    /// </summary>
    public static Level GetLevel(int level)
    {
        Level ret;
        if (level < Levels.Length)
        {
            ret = Levels[level];
        }
        else
        {
            ret = Levels[Levels.Length - 1];
            ret.Income += 50 * (level - Levels.Length + 1);
            ret.Capacity += 200000 * (level - Levels.Length + 1);
            ret.Upgrade += 5000000 * (level - Levels.Length + 1);
        }
        return ret;
    }

    public override void Load()
    {
        // The level data must be set before GetIncome and _packs, which both read it.
        _levelData = GetLevel(_level);
        _income = GetIncome();
        // Number of art taps needed before a BrokerPresent gift appears; it is picked again after
        // each gift.
        _tapTarget = Help.Random.Next(1500, 3000);

        GameSession.Current.State = GameSession.States.BrokersBoard;
        Gameplay.Instance.RootControl = this;
        BackButtonHelper.Instance.Add(this);
        transform.position = Help.ScreenCenter;

        _title = new GameObject("Title").AddComponent<KText>();
        _title.transform.parent = transform;
        _title.transform.localPosition = new Vector3(0, 400, -2);
        _title.FontPath = "Fonts/MyriadPro";
        _title.FontSize = 34;
        _title.Text = LangLibrary.GetText("Broker.Title");
        _title.Color = Palette.AlmostBlack;
        _title.Load();

        _circle = new GameObject("LevelBack").AddComponent<KSprite>();
        _circle.transform.parent = transform;
        _circle.transform.localPosition = new Vector3(-235f, 300f, 0f);
        _circle.transform.localScale = new Vector3(0.8f,0.8f,0.8f);
        _circle.Color = Palette.Red;
        _circle.Load("Atlases/Gameplay/Gameplay", "Round");

        _levelLabel = new GameObject("Level").AddComponent<KText>();
        _levelLabel.transform.parent = _circle.transform;
        _levelLabel.transform.localPosition = new Vector3(0f, -4f, -1f);
        _levelLabel.FontPath = "Fonts/Rodchenko";
        _levelLabel.FontSize = 40;
        _levelLabel.Text = (_level + 1).ToString();
        _levelLabel.Color = Color.white;
        _levelLabel.Load();

        _stats = new GameObject("Stats").AddComponent<KText>();
        _stats.transform.parent = transform;
        _stats.transform.localPosition = new Vector3(-159, 304, -2);
        _stats.FontPath = "Fonts/MyriadPro";
        _stats.FontSize = 34;
        _stats.Text = string.Format(LangLibrary.GetText("Broker.Stats"), _levelData.Income, Help.FormatMoney(_levelData.Capacity));
        _stats.Color = Palette.AlmostBlack;
        _stats.HorizontalAlignment = TextLabel.HorizontalAlignment.Left;
        _stats.Load();

        _art = new GameObject("Art").AddComponent<KSprite>();
        _art.transform.parent = transform;
        _art.transform.localPosition = new Vector3(50, 30, 0);
        _art.Load("Atlases/Gameplay/Gameplay", "BrokerArt");
        // The collider lets TouchScript hit-test the art for the tap gesture.
        _art.gameObject.AddComponent<BoxCollider2D>();
        TouchScript.Gestures.TapGesture tap = _art.gameObject.AddComponent<TouchScript.Gestures.TapGesture>();
        tap.StateChanged += (object sender, TouchScript.Gestures.GestureStateChangeEventArgs e) =>
            {
                // StateChanged fires on every state change; only the finished tap counts.
                if (tap.State != TouchScript.Gestures.Gesture.GestureState.Ended)
                {
                    return;
                }
                SoundManager.Instance.PlaySfx("Audio/SFX/click_shop");
                // Stopping and resetting the scale first keeps rapid taps from stacking the bounce
                // on a half-scaled sprite.
                _art.StopAllActions();
                _art.transform.localScale = new Vector3(1, 1, 1);
                _art.RunAction(new ActionSequence(new ActionFiniteTime[]
                    {
                        new ActionEaseExponentialOut(new ActionScaleTo(new Vector3(1.05f, 0.95f), 0.2f, Axes.All)),
                        new ActionEaseExponentialIn(new ActionScaleTo(new Vector3(0.95f, 1.05f), 0.2f, Axes.All)),
                        new ActionEaseElasticOut(new ActionScaleTo(new Vector3(1, 1), 0.2f, Axes.All), 0.7853982f)
                    }));
                // Each tap is worth one level Income, but it is credited only when the puff
                // reaches the money counter.
                Action act = () =>
                    {
                        GameSession.Current.Money += _levelData.Income;
                    };
                MoneyPuff.Show(MoneyPuff.Types.Money, Help.Random.Next(3, 6),
                    SceneController.Instance.camera.ScreenToWorldPoint(tap.ScreenPosition),
                    Gameplay.Instance.MoneyPositon, 0, act);
                _taps++;
                if (_taps < _tapTarget)
                {
                    return;
                }
                _taps = 0;
                _tapTarget = Help.Random.Next(1500, 3000);
                new GameObject("Gift").AddComponent<BrokerPresent>();
            };

        _upgradeButton = new GameObject("UpgradeButton").AddComponent<KIconButton>();
        _upgradeButton.transform.parent = transform;
        _upgradeButton.transform.localPosition = new Vector3(-235f, -250f, 0f);
        _upgradeButton.CollectionPath = "Atlases/Gameplay/Gameplay";
        _upgradeButton.IconName = "BrokerUpdateIcon";
        _upgradeButton.NormalColor = Palette.ButtonsBlue;
        _upgradeButton.Size = new Vector2(83f, 83f);
        _upgradeButton.Load();
        _upgradeButton.OnPressed += OnUpgrade;

        _collectButton = new GameObject("CollectButton").AddComponent<KSlicedButton>();
        _collectButton.transform.parent = transform;
        _collectButton.transform.localPosition = new Vector3(-20f, -250f, 0f);
        _collectButton.CollectionPath = "Atlases/Gameplay/Gameplay";
        _collectButton.NormalSpritePath = "Rect";
        // The label text is set before SetCollectPositions, which reads the label size to centre
        // the icon and label together.
        _collectButton.Text = Help.FormatMoney(_income);
        _collectButton.NormalColor = Palette.MoneyGreen;
        _collectButton.FontPath = "Fonts/Rodchenko";
        _collectButton.FontSize = 45;
        _collectButton.TextColor = Palette.AlmostBlack;
        _collectButton.Load();
        _collectButton.Size = new Vector2(320f, 83f);
        _collectButton.OnPressed += OnCollect;

        _moneyIcon = new GameObject("MoneyIcon").AddComponent<KSprite>();
        _moneyIcon.transform.parent = _collectButton.transform;
        _moneyIcon.Load("Atlases/Gameplay/Gameplay", "MoneyIcon");
        SetCollectPositions();

        _collectSprite = new GameObject("CollectBack").AddComponent<KSprite>();
        _collectSprite.transform.parent = _collectButton.transform;
        _collectSprite.Load("Atlases/Gameplay/Gameplay", "BrokerGetButton");
        // The "collect" sprite hangs off the right edge of the 320-wide button; the collider is
        // widened and shifted by the sprite width so tapping the sprite also presses the button.
        _collectSprite.transform.localPosition = new Vector3(160 + _collectSprite.Size.x * 0.5f, 9, -0.1f);
        BoxCollider2D _collectCollider = _collectButton.GetComponent<BoxCollider2D>();
        _collectCollider.size += new Vector2(_collectSprite.Size.x, 0);
        _collectCollider.offset += new Vector2(_collectSprite.Size.x * 0.5f, 0);

        KText collect = new GameObject("Collect").AddComponent<KText>();
        collect.transform.parent = _collectSprite.transform;
        collect.transform.localPosition = new Vector3(0, -9, -1);
        collect.FontPath = "Fonts/Rodchenko";
        collect.FontSize = 26;
        collect.Text = LangLibrary.GetText("Broker.Collect");
        collect.Color = new Color(0.247f, 0.651f, 0.059f);
        collect.Load();

        _pileBack = new GameObject("BarBack").AddComponent<KSlicedSprite>();
        _pileBack.transform.parent = transform;
        _pileBack.transform.localPosition = new Vector3(-235f, -157f, 0);
        _pileBack.Load("Atlases/Gameplay/Gameplay", "BrokerBarBack");
        _pileBack.Anchor = tk2dBaseSprite.Anchor.LowerCenter;
        // The bar is anchored at its bottom, so the packs stack upward from y = -2.
        _pileBack.SetBorder(0.5f, 0.1f, 0.5f, 0.9f);
        _pileBack.Size = new Vector2(68, 335);

        _moneyPile = new System.Collections.Generic.List<KSprite>();
        int ps = _packs;
        if (ps == 0)
        {
            ps = 1;
        }
        for (int i = 0; i < ps; i++)
        {
            AddPack();
        }
        // A full stack at open time shows the MAX badge at once; that is why the banknotes below
        // start hidden when _max exists.
        if (ps == 40)
        {
            LoadMax();
        }

        // Six banknotes cycle above the stack as a falling-money loop. They start 70, 140 … 420
        // units above the top pack.
        _fallingBanknotes = new KSprite[6];
        for (int i = 0; i < _fallingBanknotes.Length; i++)
        {
            KSprite k = new GameObject("bn" + i).AddComponent<KSprite>();
            k.transform.parent = _pileBack.transform;
            Vector3 v = _moneyPile[_moneyPile.Count - 1].transform.localPosition;
            v.y += 70 * (i + 1);
            v.z = -0.41f;
            k.transform.localPosition = v;
            k.Load("Atlases/Gameplay/Gameplay", "BrokerMoney");
            _fallingBanknotes[i] = k;
            if (_max != null)
            {
                k.gameObject.SetActive(false);
            }
        }

        Gameplay.Instance.CentralButton.SetType(CentralButton.Types.Map);
        base.Load();
        AnimateIn();
    }

    int GetIncome()
    {
        // Seconds since the last collect or upgrade, times the per-second rate, added to the
        // income stored at that moment. The sum is built in long and capped at Capacity before the
        // cast. Example: stored 1000, 60 s at 25/s gives 2500.
        int time = (int)(DateTime.Now - Player.RealPlayer.BrokerLastUse).TotalSeconds;
        long money = Player.RealPlayer.BrokerIncome + (long)time * _levelData.Income;
        if (money > _levelData.Capacity)
        {
            money = _levelData.Capacity;
        }
        return (int)money;
    }

    /// <summary>
    /// Pack i sits at y = 8i - 2, with a slightly more negative z each time so newer packs draw in
    /// front, plus a small random x offset and tilt.
    /// </summary>
    void AddPack()
    {
        int i = _moneyPile.Count;
        KSprite k = new GameObject("pack" + i).AddComponent<KSprite>();
        k.transform.parent = _pileBack.transform;
        k.transform.localPosition = new Vector3(Help.Random.Next(-2, 2), 8 * i - 2, -0.01f * (i + 1));
        k.transform.localRotation = Quaternion.Euler(0, 0, Help.Random.Next(-2, 2));
        k.Load("Atlases/Gameplay/Gameplay", "BrokerBarMoney");
        _moneyPile.Add(k);
    }

    /// <summary>
    /// The icon sits left of the label and the label is nudged right by half the icon, so the pair
    /// stays centred as the amount text changes width.
    /// </summary>
    void SetCollectPositions()
    {
        _moneyIcon.transform.localPosition = new Vector3(_collectButton.Label.Size.x * -0.5f - 5f, 0f, -0.01f);
        _collectButton.Label.transform.localPosition = new Vector3(_moneyIcon.Size.x * 0.5f + 5f, -3f, -1);
    }

    /// <summary>
    /// Seconds gathered since the last once-per-second refresh in Update.
    /// </summary>
    float tick;
    int _tapTarget;
    int _taps;
    KSprite _max;
    KSlicedSprite _collectStroke;
    void Update()
    {
        for (int i = 0; i < _fallingBanknotes.Length; i++)
        {
            // Banknotes fall 70 units per second. Once one drops to within 3 units of the top
            // pack, it jumps up 6*70 = 420, keeping the six evenly spaced in a loop.
            _fallingBanknotes[i].transform.Translate(0, -70 * Time.deltaTime, 0);
            if (_fallingBanknotes[i].transform.localPosition.y < _moneyPile[_moneyPile.Count - 1].transform.localPosition.y + 3)
            {
                _fallingBanknotes[i].transform.Translate(0, _fallingBanknotes.Length * 70, 0);
            }
            float y = _fallingBanknotes[i].transform.localPosition.y;
            float o;
            // Fades the top of the loop: opaque at or below 315, invisible at or above 345, linear
            // in between (y = 330 gives alpha 0.5).
            if (y >= 345f)
            {
                o = 0;
            }
            else if (y <= 315f)
            {
                o = 1;
            }
            else
            {
                o = 1 - ((y - 315f) / 30f);
            }
            _fallingBanknotes[i].Color = new Color(1f, 1f, 1f, o);
        }

        tick += Time.deltaTime;
        // The stroke alpha follows tick, so it fades in from 0 to 1 every second, which makes a
        // pulse.
        if (_collectStroke != null)
        {
            Color col = _collectStroke.Color;
            col.a = tick > 1 ? 1 : tick;
            _collectStroke.Color = col;
        }
        if (tick < 1)
        {
            return;
        }
        // Drops whole seconds but keeps the fraction, so long frames don't drift the one-second
        // rhythm.
        while (tick > 1)
        {
            tick--;
        }
        _income = GetIncome();
        _collectButton.Text = Help.FormatMoney(_income);
        SetCollectPositions();
        int ps = _packs;
        // Packs are only added here. Shrinking happens in OnCollect and after an upgrade.
        while (_moneyPile.Count < ps)
        {
            AddPack();
        }
        // The _max null check stops the badge being built again; _max stays set until its flip-out
        // ends.
        if (_max == null && ps == 40)
        {
            LoadMax();
            for (int i = 0; i < _fallingBanknotes.Length; i++)
            {
                _fallingBanknotes[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Money already taken from the board whose puff callback has not yet added it to the session;
    /// SaveState persists it.
    /// </summary>
    int _moneyForSave;
    void OnCollect(object sender, EventArgs e)
    {
        // Tapping with nothing stored does nothing, so no puffs and no reset of the last-use time.
        if (_income == 0)
        {
            return;
        }
        int collected = _income;
        _moneyForSave += collected;
        _income = 0;
        // Resetting the player's timestamp and stored income makes GetIncome start again from
        // zero.
        Player.RealPlayer.BrokerLastUse = DateTime.Now;
        Player.RealPlayer.BrokerIncome = 0;
        _collectButton.Text = "0";
        SetCollectPositions();
        Action act = () =>
            {
                GameSession.Current.Money += collected;
                _moneyForSave -= collected;
            };
        // Only this first puff, from the top pack, carries the credit callback; the others below
        // are visual.
        MoneyPuff.Show(MoneyPuff.Types.Money, 3, _moneyPile[_moneyPile.Count - 1].transform.position,
            Gameplay.Instance.MoneyPositon, 0, act);
        bool m = true;
        // Removes every pack but the first, which is the minimum the stack shows. Every other
        // removed pack sends a puff, delayed by how many packs remain.
        while (_moneyPile.Count > 1)
        {
            if (m)
            {
                MoneyPuff.Show(MoneyPuff.Types.Money, 3, _moneyPile[1].transform.position, Gameplay.Instance.MoneyPositon,
                               _moneyPile.Count * 0.01f);
            }
            m = !m;
            UnityEngine.Object.Destroy(_moneyPile[1].gameObject);
            _moneyPile.RemoveAt(1);
        }
        TryDestroyMax();
    }

    void OnUpgrade(object sender, EventArgs e)
    {
        // The dialog gets the current and next level data; only a Yes answer changes anything.
        SceneController.Instance.DialogsPool.ShowDialog(BrokersBoardDialog.Show(_levelData, GetLevel(_level + 1), (DialogResult res) =>
            {
                if (res != DialogResult.Yes)
                {
                    return;
                }
                // The income must be measured at the old rate before the level changes. It is then
                // stored as BrokerIncome with a fresh timestamp, so time already passed isn't paid
                // at the new rate.
                int i = GetIncome();
                _level++;
                _levelData = GetLevel(_level);
                _levelLabel.Text = (_level + 1).ToString();
                _stats.Text = string.Format(LangLibrary.GetText("Broker.Stats"), _levelData.Income, Help.FormatMoney(_levelData.Capacity));
                Player.RealPlayer.BrokerLevel = _level;
                Player.RealPlayer.BrokerIncome = i;
                Player.RealPlayer.BrokerLastUse = DateTime.Now;
                int ps = _packs;
                // A higher capacity can mean fewer packs for the same income, so packs are removed
                // from the top and any MAX badge is taken down.
                if (ps < _moneyPile.Count)
                {
                    TryDestroyMax();
                    while (ps < _moneyPile.Count)
                    {
                        UnityEngine.Object.Destroy(_moneyPile[_moneyPile.Count - 1].gameObject);
                        _moneyPile.RemoveAt(_moneyPile.Count - 1);
                    }
                }
            }));
    }

    void LoadMax()
    {
        _max = new GameObject("MaxBack").AddComponent<KSprite>();
        _max.transform.parent = _pileBack.transform;
        // The badge sits on the top pack, slightly in front of it.
        _max.transform.localPosition = _moneyPile[_moneyPile.Count - 1].transform.localPosition + new Vector3(0f, 0f, -0.1f);
        _max.Load("Atlases/Gameplay/Gameplay", "BrokerMax");

        KText max = new GameObject("Max").AddComponent<KText>();
        max.transform.parent = _max.transform;
        max.transform.localPosition = new Vector3(0f, 42f, -1f);
        max.FontPath = "Fonts/Rodchenko";
        max.FontSize = 30;
        max.Color = Color.white;
        max.Text = "MAX";
        max.Load();

        _collectStroke = new GameObject("CollectStroke").AddComponent<KSlicedSprite>();
        _collectStroke.transform.parent = _collectButton.transform;
        _collectStroke.transform.localPosition = new Vector3(_collectSprite.Size.x * .5f, 0f, 0.01f);
        _collectStroke.Color = Palette.FreeYellow;
        _collectStroke.Load("Atlases/Gameplay/Gameplay", "Rect");
        _collectStroke.SetBorder(.5f, .5f, .5f, .5f);
        // The stroke frames the button plus the "collect" sprite with 10 units of padding on each
        // side.
        _collectStroke.Size = new Vector2(_collectButton.Size.x + _collectSprite.Size.x + 20,
                                          _collectButton.Size.y + 20f);
        Animations.HorizontalFlipIn(_max);
    }

    void TryDestroyMax()
    {
        // No-op when the stack isn't full, so OnCollect and upgrades can call it at any time.
        if (_max == null)
        {
            return;
        }
        for (int i = 0; i < _fallingBanknotes.Length; i++)
        {
            _fallingBanknotes[i].gameObject.SetActive(true);
        }
        // The stroke goes at once, but _max is cleared only after its flip-out ends.
        UnityEngine.Object.Destroy(_collectStroke.gameObject);
        Action act = () =>
            {
                UnityEngine.Object.Destroy(_max.gameObject);
                _max = null;
            };
        Animations.HorizontalFlipOut(_max, 0f, act);
    }

    void AnimateIn()
    {
        // Input is locked until the last element (the upgrade button, 0.9 s delay) has flipped in.
        IsLocked = true;
        _art.Color = Palette.WhiteTransparent;
        _art.RunAction(new ActionColorTo(Color.white, 0.5f));
        Animations.HorizontalFlipIn(_title);
        Animations.HorizontalFlipIn(_circle, 0.3f);
        Animations.HorizontalFlipIn(_stats, 0.5f);
        Animations.VerticalFlipIn(_pileBack, 0.5f);
        Animations.HorizontalFlipIn(_collectButton, 0.7f);
        Animations.HorizontalFlipIn(_upgradeButton, 0.9f, () => { IsLocked = false; });
        // The tutorial step is queued only the first time; the flag is then turned off.
        if (Player.RealPlayer.BrokersBoardTutorialEnabled)
        {
            TutorialControl.Instance.AddStep(66);
            Player.RealPlayer.BrokersBoardTutorialEnabled = false;
        }
        SoundManager.Instance.PlaySfx("Audio/SFX/ui_money_increase");
    }

    /// <summary>
    /// Plays the entrance in reverse. The object is destroyed only after the title, the last to go,
    /// finishes, and then the caller's callback runs.
    /// </summary>
    void AnimateOut(Action callBack = null)
    {
        IsLocked = true;
        Animations.HorizontalFlipOut(_upgradeButton);
        Animations.HorizontalFlipOut(_collectButton, 0.2f);
        Animations.VerticalFlipOut(_pileBack, 0.4f);
        Animations.HorizontalFlipOut(_stats, 0.4f);
        Animations.HorizontalFlipOut(_circle, 0.6f);
        _art.RunAction(new ActionSequence(new ActionFiniteTime[]
            {
                new ActionDelay(0.6f),
                new ActionColorTo(Palette.WhiteTransparent, 0.5f)
            }));
        Animations.HorizontalFlipOut(_title, 0.8f, () =>
            {
                UnityEngine.Object.Destroy(gameObject);
                if (callBack != null)
                {
                    callBack();
                }
            });
    }

    public override void Close(Action callBack)
    {
        AnimateOut(callBack);
    }

    public void SaveState(GameSession session)
    {
        session.AddValue("BrokerMoney", _moneyForSave);
    }

    public void LoadState(GameSession session)
    {
        // Adds the money that was in flight when the session was saved.
        GameSession.Current.Money += (int)session.StateValues["BrokerMoney"].Value;
    }

    protected override void OnDestroy()
    {
        // Unregisters from back-button handling so the helper no longer calls a destroyed board.
        BackButtonHelper.Instance.Free(this);
        base.OnDestroy();
    }

    public Action OnBackButtonPressed
    {
        get
        {
            // Returning null while locked means no action runs during the entrance or exit
            // animations.
            if (IsLocked)
            {
                return null;
            }
            return () =>
                {
                    // Locks first so a second back press can't start another exit.
                    IsLocked = true;
                    Help.ExitToMap(false);
                };
        }
    }
}
