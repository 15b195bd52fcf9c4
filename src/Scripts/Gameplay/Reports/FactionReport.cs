/*
 * Draws one faction row of the report as crosses: a base row of up to ten and a second "gold" row
 * for reputation above ten. Create draws the value from before this turn's changes, and
 * UpdateValue then animates crosses dropping in or vanishing, driving the +/- counter and the
 * low-reputation warning strip. Items holds the crosses by logical index (0–9 base, 10+ gold), and
 * CreateCross replaces or appends entries there. Press and release gestures flip the row to show
 * the faction name and flip it back. The static Width and Height must be set before Create, which
 * sizes the row from them.
 */
using System.Collections.Generic;
using UnityEngine;
using Alpha;
using TouchScript.Gestures;

public class FactionReport : KSlicedSprite
{
    /// <summary>
    /// Shared by all rows; ReportControl derives them from the screen size.
    /// </summary>
    public static float Height;
    public static float Width;

    /// <summary>
    /// Indexed by cross position. Gold crosses live at index 10 and above.
    /// </summary>
    public List<KSprite> Items = new List<KSprite>();
    /// <summary>
    /// Mirrors the counter's value after each animated step, so it can be saved mid-animation.
    /// </summary>
    public int Changes;
    public KSprite Icon;
    private const int MARGIN = 80;
    private KText _name;
    private BoxCollider2D _collider;
    private KSlicedSprite _wBack;
    private KText _wText;
    protected Faction _faction;
    protected GameObject _xPanel;
    protected KCounterText _changesText;
    /// <summary>
    /// Horizontal gap between crosses. The column pitch is _xSize.x + _offset.
    /// </summary>
    protected int _offset = 6;
    /// <summary>
    /// Set from Help.ReportCrossSize when the first base cross is created. It stays zero until
    /// then, which is why Create falls back when no cross exists.
    /// </summary>
    protected Vector2 _xSize = Vector2.zero;
    
    protected int maxSize = GameConst.REPUTATION_MAX_TWICE;

    protected Color flipColor = Palette.Teal;
    protected Color positiveColor = Palette.Teal;
    protected Color normalColor = Palette.Gray;

    private ActionTransformTarget _target;
    /// <summary>
    /// Created lazily on first use and used to run flip animations on the whole row.
    /// </summary>
    public ActionTransformTarget ActionTarget
    {
        get
        {
            if (_target == null)
            {
                _target = new ActionTransformTarget(this.transform, true);
            }
            return _target;
        }
    }

    
    private ActionTransformTarget _panelTarget;
    /// <summary>
    /// Lazy like ActionTarget, but it needs _xPanel, so it can only be used after Create.
    /// </summary>
    public ActionTransformTarget ActionPanelTarget
    {
        get
        {
            if (_panelTarget == null)
            {
                _panelTarget = new ActionTransformTarget(_xPanel.transform, true);
            }
            return _panelTarget;
        }
    }

    /// <summary>
    /// changes is how much of the faction's current reputation is new this turn. The row first
    /// shows Reputation - changes, and UpdateValue(0, changes) at the end animates the rest in.
    /// </summary>
    public virtual void Create(Faction faction, Color color, int changes = 0)
    {
        _faction = faction;

        Changes = changes;
        
        Load("Atlases/Gameplay/Gameplay", "Rect");
        Size = new Vector2(Width, Height);
        Color = color;

        Icon = new GameObject("Icon").AddComponent<KSprite>();
        Icon.transform.parent = transform;
        Icon.Load("Atlases/Gameplay/Gameplay", faction.KeyName + "Small");

        _xPanel = new GameObject("XPanel");
        _xPanel.transform.parent = transform;

        // More than ten crosses means a full black base row plus a second row whose colours warn
        // about overflow.
        if (faction.Reputation - changes > 10)
        {
            for (int i = 0; i < 10; i++)
            {
                CreateCross(i, Color.black);
            }

            for (int i = 10; i < faction.Reputation - changes ; i++)
            {
                // Index equal to OVERFLOW_WARNING_ZONE is orange, indices past it are red, and
                // earlier indices are green.
                CreateCross(i - 10, i == GameConst.OVERFLOW_WARNING_ZONE ? Palette.Orange : i>GameConst.OVERFLOW_WARNING_ZONE ? Palette.Red : Palette.MoneyGreen, 0, true);
            }

            // -4.5 pitches centres ten columns on the row. With a width of 40 and a gap of 6 the
            // pitch is 46, so the panel sits at -207. It is raised by half a cross to leave room
            // for the second row.
            _xPanel.transform.localPosition = new Vector3(-4.5f*(_xSize.x + _offset), _xSize.y/2, -0.1f);
        }
        else
        {
            var crColor = Color.black;
            // Reputation of three or less turns the crosses red. During a rebellion, the warning
            // strip shows the turns left out of three.
            if (faction.Reputation - changes <= 3)
            {
                crColor = Palette.Red;

                if (faction.ActiveTrouble != null && faction.ActiveTrouble.Type == FactionTrouble.Types.Rebellion)
                {
                    ReputationWarning((faction.ActiveTrouble.StartedTurn + 3 - GameSession.Current.Turns).ToString());
                }
            }
            else if (faction.Jailed > 0)
            {
                crColor = Palette.MiddleGray;
            }
            
            for (int i = 0; i < faction.Reputation - changes; i++)
            {
                CreateCross(i, crColor);
            }

            // With no crosses drawn, _xSize would be zero, which would collapse the panel, icon
            // and counter positions.
            if (faction.Reputation - changes <= 0 && _xSize == Vector2.zero)
            {
                _xSize = Help.ReportCrossSize;
            }

            _xPanel.transform.localPosition = new Vector3(-4.5f*(_xSize.x + _offset), 0, -0.1f);
        }
        Icon.transform.localPosition = new Vector3(_xPanel.transform.localPosition.x - MARGIN, 0, -0.1f);

        if (faction.ActiveTrouble != null && faction.ActiveTrouble.Type == FactionTrouble.Types.Attempt)
        {
            CreateStatusIcon("AttemptIcon");
        }

        if (_faction.Jailed > 0)
        {
            KSprite factionJail = new GameObject("Icon").AddComponent<KSprite>();
            factionJail.transform.parent = Icon.transform;
            factionJail.transform.localPosition = new Vector3(0, 0, -0.1f);
            factionJail.Load("Atlases/Gameplay/Gameplay", "ReportJail");

            // A fresh jailing plays the drop-down once and clears the flag, so later reports show
            // the plain icon. The warning then shows one less than Jailed.
            if(_faction.JustJailed)
            {
                _faction.JustJailed = false;
                Animations.DropDown(factionJail, 1, () => SoundManager.Instance.PlaySfx("Audio/SFX/ui_faction_in_jail"));
                ReputationWarning((_faction.Jailed - 1).ToString());
            }
            else
            {
                ReputationWarning(_faction.Jailed.ToString());                
            }
        }

        _changesText = new GameObject("Changes").AddComponent<KCounterText>();
        _changesText.transform.parent = transform;
        // Placed just past the tenth column, mirroring the icon on the left.
        _changesText.transform.localPosition = new Vector3(5*(_xSize.x + _offset) + MARGIN, 0, -4);
        _changesText.FontPath = "Fonts/Rodchenko";
        _changesText.FontSize = 40;
        _changesText.Color = normalColor;
        _changesText.Formatter = RepFormatter;
        // Starts at 0; UpdateValue counts it up or down one step per animated cross.
        _changesText.Value = 0;

        // Shared by the press and release handlers: press stores the counter colour, and release
        // restores it.
        var changesColor = Color.black;
        _collider = gameObject.AddComponent<BoxCollider2D>();

        gameObject.AddComponent<PressGesture>().StateChanged += (sender, e) =>
        {
            if (e.State != Gesture.GestureState.Ended)
            {
                return;
            }

            // Stops a flip that is still running, so rapid taps do not stack animations.
            ActionTarget.StopAllActions();

            // The name label is built on the first press only and is then reused.
            if (_name == null)
            {
                _name = new GameObject("Name").AddComponent<KText>();
                _name.transform.parent = transform;
                _name.gameObject.layer = gameObject.layer;
                _name.transform.localPosition = new Vector3(_xPanel.transform.localPosition.x - _xSize.x / 2, 0, -0.1f);
                _name.transform.localScale = new Vector3(1, 1, 1);
                _name.FontPath = "Fonts/Rodchenko";
                _name.HorizontalAlignment = TextLabel.HorizontalAlignment.Left;
                _name.VerticalAlignment = TextLabel.VerticalAlignment.Center;
                _name.FontSize = 40;
                _name.Color = Color.black;
                _name.Text = _faction.Name;
                _name.Load();
                _name.gameObject.SetActive(false);
            }

            // The colour is saved only while the crosses are visible. A second press while flipped
            // would otherwise store the black flipped colour.
            if (_xPanel.activeSelf)
            {
                changesColor = _changesText.Color;
            }

            Animations.HorizontalFlip(ActionTarget, 0, () =>
            {
                _name.gameObject.SetActive(true);
                _changesText.Color = Color.black;
                Color = flipColor;
                _xPanel.SetActive(false);
            });
        };

        gameObject.AddComponent<ReleaseGesture>().StateChanged += (sender, e) =>
        {
            if (e.State != Gesture.GestureState.Ended)
            {
                return;
            }

            ActionTarget.StopAllActions();

            Animations.HorizontalFlip(ActionTarget, 0, () =>
            {
                _changesText.Color = changesColor;
                Color = color;
                _xPanel.SetActive(true);
                _name.gameObject.SetActive(false);
            });
        };

        // Animates from Reputation - changes up or down to the current reputation.
        UpdateValue(0, changes);
    }

    /// <summary>
    /// Adds a 50-wide red strip at the row's right edge showing warn. With animate set, it fades in
    /// from transparent over half a second.
    /// </summary>
    protected virtual void ReputationWarning(string warn, bool animate = false)
    {
        _wBack = new GameObject("Warning").AddComponent<KSlicedSprite>();
        _wBack.transform.parent = transform;
        _wBack.Load("Atlases/Gameplay/Gameplay", "Rect");
        _wBack.Size = new Vector2(50, Size.y);
        _wBack.Color = Palette.Red;
        // (Size.x - 50) / 2 puts the strip flush with the right edge of a centred row.
        _wBack.transform.localPosition = new Vector3((Size.x - _wBack.Size.x) / 2, 0, -0.1f);
        _wBack.transform.localScale = new Vector3(1, 1, 1);

        _wText = new GameObject("Counter").AddComponent<KText>();
        _wText.transform.parent = _wBack.transform;
        _wText.transform.localPosition = new Vector3(0, 0, -4);
        _wText.transform.localScale = new Vector3(1, 1, 1);
        _wText.FontPath = "Fonts/Rodchenko";
        _wText.FontSize = 40;
        _wText.Text = warn;
        _wText.Load();

        if (!animate)
        {
            return;
        }

        _wBack.Color = new Color(_wBack.Color.r, _wBack.Color.g, _wBack.Color.b, 0);
        _wText.Color = Palette.WhiteTransparent;
        
        _wBack.RunAction(new ActionColorTo(Palette.Red, 0.5f));
        _wText.RunAction(new ActionColorTo(Color.white, 0.5f));
    }

    private void RemoveWarning()
    {
        // Does nothing if no warning was ever shown.
        if(_wBack == null)
        {
            return;
        }

        _wBack.RunAction(new ActionOpacityTo(0, 0.5f));
        _wText.RunAction(new ActionSequence(
            new ActionOpacityTo(0, 0.5f),
            new ActionCallFunc((arg1) => {
                // Both objects are destroyed only after the text fade completes.
                Destroy(_wBack.gameObject);
                Destroy(_wText.gameObject);
            })
        ));
    }

    /// <summary>
    /// Animates from Reputation - changes to Reputation + delta clamped to 0..maxSize, and returns
    /// that clamped value. callback runs after the last cross lands or vanishes, or immediately
    /// when nothing moves. For example, Reputation 8, changes 2 and delta 0 give oldValue 6 and
    /// newValue 8, and crosses 6 and 7 drop in.
    /// </summary>
    public int UpdateValue(int delta, int changes = 0, float delay=0, System.Action callback = null)
    {
        // A jailed faction gets no animation and keeps its reputation unchanged.
        if (_faction.Jailed > 0)
        {
            if (callback != null)
            {
                callback();
            }
            return _faction.Reputation;
        }

        var oldValue = _faction.Reputation - changes;

        var newValue = _faction.Reputation + delta;

        if (newValue < 0)
        {
            newValue = 0;
        }

        if (newValue > maxSize)
        {
            newValue = maxSize;
        }
        
        // From here delta is the full visible step, including changes not yet shown.
        delta +=  changes;

        if (delta > 0)
        {
            var greenCrossW = (_xSize.x + _offset)*9;
            // Above ten, the nine pitches of the gold row are shared among the gold crosses, so
            // the spacing shrinks as they multiply.
            var greenCrOffset = newValue < 10 ? _offset : greenCrossW/(newValue - 10 - 1) - _xSize.x;

            // The gold row is first needed here, so the panel slides up half a cross height after
            // delay, with a sound.
            if (newValue > 10 && Items.Count <= 10)
            {
                ActionPanelTarget.RunAction(new ActionSequence(new ActionDelay(delay), new ActionCallFunc((fu) =>
                {
                    SoundManager.Instance.PlaySfx("Audio/SFX/reputation_grow_gold");
                }),new ActionEaseExponentialIn(new ActionPositionBy(0, _xSize.y/2, 0, 0.2f))));
            }

            for (int i = oldValue; i < newValue; i++)
            {
                bool last = i == newValue - 1;

                if (i >= 10)
                {
                    Color goldCrossColor = i == GameConst.OVERFLOW_WARNING_ZONE ? Palette.Orange : i > GameConst.OVERFLOW_WARNING_ZONE ? Palette.Red : Palette.LightGreen;

                    // Each cross is staggered by 0.2 s, and live places gold crosses at the last
                    // column.
                    var cr = CreateCross(i - 10, goldCrossColor, 0.2f*(i - oldValue), true, true);
                    // A null from CreateCross skips that cross, and with it the counter step and
                    // the callback tied to it.
                    if(cr == null) {
                        continue; 
                    }
                    Animations.DropDown(cr, 0.2f * (i - oldValue) + delay, () =>
                    {
                        IncreseCounter();
                        if (callback != null && last)
                        {
                            callback();
                        }
                    });

                    if (newValue > maxSize && i < newValue - 1)
                    {
                        cr.RunAction(new ActionPositionBy(new Vector3(-(_xSize.x + greenCrOffset) * (newValue - i - 1), 0, 0), 0.3f));
                    }

                    // The first gold cross queues tutorial step 17 once per player.
                    if (Player.RealPlayer.GreenCrossesTutorialEnabled)
                    {
                        Player.RealPlayer.GreenCrossesTutorialEnabled = false;
                        TutorialControl.Instance.AddStep(17);
                    }
                }
                else
                {
                    // Red and black mark a redrawn cross over an existing one (red within the
                    // first three). Teal marks a cross that is new this turn.
                    var cr = CreateCross(i, (Items.Count > i) ? (i < 3 ? Palette.Red : Color.black) : Palette.Teal, 0.2f*(i - oldValue));
                    Animations.DropDown(cr, 0.2f * (i - oldValue) + delay, () =>
                    {
                        IncreseCounter();
                        if (callback != null && last)
                        {
                            callback();
                        }
                    });
                }
            }

            // Moving out of the danger zone turns the first three red crosses black and fades the
            // warning away.
            if (oldValue <= 3 && newValue > 3)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Help.IsTheSame(Items[i].Color, Palette.Red))
                    {
                        Animations.ApplyOnlyColor(Items[i], Color.black, delay);
                    }
                }

                RemoveWarning();

                SoundManager.Instance.PlaySfx("Audio/SFX/reputation_grow");
            }
        }
        else if (delta < 0)
        {
            // Walks from the highest cross down to newValue. Counting j removals, crosses still
            // covered by the positive counter vanish completely, and older ones are shaded.
            for (int i = oldValue - 1, j = 0; i >= newValue; --i, ++j)
            {
                bool last = i == newValue;

                if (_changesText.Value - j > 0)
                {
                    var red = i;
                    // The delay grows toward lower indices, so the rightmost cross goes first.
                    Animations.Void(Items[red], 0.05f * (Items.Count - red) + delay, () =>
                    {
                        DecreseCounter();
                    }, () =>
                    {
                        // The cross is removed from Items only when its animation ends, so indices
                        // stay valid for the earlier callbacks.
                        Destroy(Items[red].gameObject);
                        Items.RemoveAt(red);

                        if (last)
                        {
                            // When the row drops back to ten or fewer crosses, the panel slides
                            // back down.
                            if (oldValue > 10 && Items.Count <= 10)
                            {
                                ActionPanelTarget.RunAction(new ActionSequence(new ActionDelay(delay),
                                    new ActionEaseExponentialIn(new ActionPositionBy(0, _xSize.y / -2, 0, 0.2f))));
                            }

                            if (callback != null)
                            {
                                callback();
                            }
                        }
                    });
                }
                else
                {
                    var black = i;
                    Animations.ShadeVoid(Items[black], 0.05f*(Items.Count - black) + delay, () =>
                    {
                        DecreseCounter();

                        if (last)
                        {
                            if (oldValue > 10 && Items.Count <= 10)
                            {
                                ActionPanelTarget.RunAction(new ActionSequence(new ActionDelay(delay),
                                    new ActionEaseExponentialIn(new ActionPositionBy(0, _xSize.y/-2, 0, 0.2f))));
                            }

                            if (callback != null)
                            {
                                callback();
                            }
                        }
                    });
                }
            }

            // Entering the danger zone turns the remaining black crosses red, shows an animated
            // "3" warning and plays a sound.
            if (oldValue > 3 && newValue <= 3)
            {
                for (int i = newValue - 1; i >= 0; i--)
                {
                    if (Help.IsTheSame(Items[i].Color, Color.black))
                    {
                        Animations.ApplyColorFast(Items[i], Palette.Red, 0.05f * (newValue - i) + delay);
                    }
                }

                ReputationWarning("3", true);

                SoundManager.Instance.PlaySfx("Audio/SFX/reputation_fall");
                
                // Tutorial steps 18 and 19 are queued together, once per player.
                if (Player.RealPlayer.RedCrossesTutorialEnabled)
                {
                    Player.RealPlayer.RedCrossesTutorialEnabled = false;
                    TutorialControl.Instance.AddStep(18);
                    TutorialControl.Instance.AddStep(19);
                }
            }
        }
        else
        {
            if (callback != null)
            {
                callback();
            }
        }

        return newValue;
    }

    /// <summary>
    /// Puts the named sprite one MARGIN left of the faction icon; animate has no effect here.
    /// </summary>
    protected void CreateStatusIcon(string name, bool animate = false)
    {
        var status = new GameObject("Status").AddComponent<KSprite>();
        status.transform.parent = transform;
        status.transform.position = Icon.transform.position + new Vector3(-MARGIN, 0, -0.1f);
        status.Load("Atlases/Gameplay/Gameplay", name);
    }

    protected void IncreseCounter()
    {
        // Going from -1 to 0 restores the normal colour, and counting up from zero or more uses
        // the positive colour. Values below -1 keep red.
        if (_changesText.Value == -1)
        {
            _changesText.Color = normalColor;
        }
        else if (_changesText.Value > -1)
        {
            _changesText.Color = positiveColor;
        }

        _changesText.Value++;
        Changes = _changesText.Value;
        
		SoundManager.Instance.PlaySfx("Audio/SFX/ui_x_appear");
    }

    string RepFormatter(int value)
    {
        // 3 gives "+3", 0 gives "0" and -2 gives "-2".
        return value > 0 ? value.ToString("+0") : value.ToString();
    }

    protected void DecreseCounter()
    {
        // Going from 1 to 0 restores the normal colour, and going from 0 or below turns it red.
        if (_changesText.Value <= 1)
        {
            _changesText.Color = (_changesText.Value == 1) ? normalColor : Palette.Red;
        }

        _changesText.Value--;
        Changes = _changesText.Value;

		SoundManager.Instance.PlaySfx("Audio/SFX/ui_gray_x");
    }


	/// <summary>
	/// num is the column within its row; gold crosses map to Items index num + 10. A fake cross is
	/// drawn but kept out of Items.
	/// </summary>
	protected virtual KGUI CreateCross(int num, Color color, float destructionDelay = 0, bool isGold = false,
		bool live = false, bool fake = false)
    {
        int index = num + (isGold ? 10 : 0);
        
        KSprite item = new GameObject("X").AddComponent<KSprite>();
        item.transform.parent = _xPanel.transform;
        item.Color = color;

        item.Load("Atlases/Gameplay/Gameplay", "X");

        if (!fake)
        {
            // If a cross already sits at this index, the new one takes its slot. The old one fades
            // to transparent gray after destructionDelay and is destroyed.
            if (Items.Count > index)
            {
                var toDestroy = Items[index];
                Items[index] = item;   
                Animations.ApplyColorFast(toDestroy, new Color(Palette.Gray.r, Palette.Gray.g, Palette.Gray.b, 0), destructionDelay, () =>
                {
                    Destroy(toDestroy.gameObject);
                });
            }
            else
            {
                Items.Add(item);
            }
        }
        
        if (num == 0 && !isGold)
        {
            _xSize = Help.ReportCrossSize;
        }

        if (isGold)
        {
            // When reputation exceeds REPUTATION_MAX_TWICE, static gold crosses are compressed
            // into nine pitches, and live ones start at the last column.
            if (_faction.Reputation > GameConst.REPUTATION_MAX_TWICE)
            {
                if (!live)
                {
                    var greenCrossW = (_xSize.x + _offset) * 9;
                    var greenCrOffset = greenCrossW / (_faction.Reputation - 10 - 1) - _xSize.x;
                    item.transform.localPosition = new Vector3(num * (_xSize.x + greenCrOffset), -_xSize.y - _offset, 0);
                }
                else
                {
                    item.transform.localPosition = new Vector3(9*(_xSize.x + _offset), -_xSize.y - _offset, 0);
                }
            }
            else
            {
                // Gold crosses sit one cross height plus one gap below the base row.
                item.transform.localPosition = new Vector3(num * (_xSize.x + _offset), -_xSize.y - _offset, 0);
            }
        }
        else
        {
            item.transform.localPosition = new Vector3(num * (_xSize.x + _offset), 0, 0);
        }

        return item;
    }

    public void SetInput(bool value)
    {
        // Does nothing before Create has added the collider.
        if (_collider != null)
        {
            _collider.enabled = value;
        }
    }

    protected override void OnDestroy()
    {
        // Both targets are lazy, so only those that were created are stopped.
        if (_target != null)
        {
            _target.StopAllActions();
        }

        if(_panelTarget != null)
        {
            _panelTarget.StopAllActions();
        }
    }
}
