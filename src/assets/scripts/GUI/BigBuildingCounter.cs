/*
 * Shows one building as an icon button in the manage panel, with a red badge holding the
 * building's level, and handles building or upgrading it when pressed. Load(building, regionId)
 * sets up the icon, then the badge sprite and its text, then the press handler; the parameterless
 * Load throws, so the overload is the only way in. Level 0 opens the build dialog; its OK path
 * sets level 1 and raises the player's per-type counters and achievements. Any other level opens
 * the upgrade dialog, whose callback refreshes the badge. The sorting, layer and colour overrides
 * pass their values on to the badge sprite and text.
 */
using System;
using Alpha;
using UnityEngine;

/// <summary>
/// Counter for buildings in manage panel
/// </summary>
public class BigBuildingCounter : KSpriteButton, IBuildingCounter
{
    #region Fields
    protected KSprite _icon;
    protected KText _counter;
    #endregion

    #region Props

    /// <summary>
    /// Setter for sorting order
    /// </summary>
    public override int SortingOrder
    {
        get { return base.SortingOrder; } 
        set
        {
            base.SortingOrder = value;
            // _icon and _counter exist only after the parameterized Load has run, so before that
            // only the base button gets the new value.
            if (!_isLoaded)
                return;
            _icon.SortingOrder = value;
            _counter.SortingOrder = value;
        }
    }

    /// <summary>
    /// Setter for rendering layer
    /// </summary>
    public override int Layer
    {
        set
        {
            base.Layer = value;
            if (!_isLoaded)
                return;
            _icon.Layer = value;
            _counter.Layer = value;
        }
        get { return base.Layer; }
    }

    #endregion
    #region Public methods

    /// <summary>
    /// Not supported method
    /// </summary>
    /// <exception cref="NotSupportedException">Method is not supported</exception>
    public override void Load()
    {
        throw new NotSupportedException("Loading BigBuildingCounter without parameters doesn't supported!");
    }

    /// <summary>
    /// Load the counter
    /// </summary>
    /// <param name="building">Building for counter</param>
    /// <param name="regionId">Region id</param>    
    public void Load(Building building, int regionId = -1)
    {
        // The atlas and sprite name must be set before base.Load, which loads the button sprite
        // from them. A level-0 building gets the inactive art: KeyName "Bank" at level 0 gives
        // "BankIconInactive", while at level 2 it gives "BankIcon".
        CollectionPath = "Atlases/Gameplay/Gameplay";
        NormalSpritePath = string.Format("{0}Icon{1}", building.KeyName, building.Level > 0 ? string.Empty : "Inactive");

        base.Load();

        _icon = new GameObject("CounterBack").AddComponent<KSprite>();
        _icon.transform.parent = gameObject.transform;
        _icon.Color = Palette.Red;
        // Offsets the badge to the lower right of the button centre and 0.1 in front of it, so it
        // overlaps the icon's corner.
        _icon.transform.localPosition = new Vector3(45f, -45f, -0.1f);
		_icon.Load("Atlases/Gameplay/Gameplay", "ButtonCounter");

        _counter = new GameObject("Counter").AddComponent<KText>();
        // The text is parented to the badge, so its local position is measured from the badge
        // centre.
        _counter.transform.parent = _icon.transform;
        _counter.FontPath = "Fonts/Rodchenko";
        _counter.HorizontalAlignment = TextLabel.HorizontalAlignment.Center;
        _counter.VerticalAlignment = TextLabel.VerticalAlignment.Center;
        _counter.FontSize = 36;
        _counter.Color = Color.white;
        _counter.Text = building.Level.ToString();
        _counter.transform.localPosition = new Vector3(0, -4f, -4f);

        // The handler reads building.Level at press time, so after a successful build the same
        // handler opens the upgrade dialog on the next press.
        OnPressed += delegate
        {
            if (building.Level == 0)
            {
                SceneController.Instance.DialogsPool.ShowDialog(Dialogs.Build(building, delegate(DialogResult res)
                {
                    // Any result other than Ok leaves the building at level 0, with its inactive
                    // art and unchanged counters.
                    if (res != DialogResult.Ok)
                        return;
                    building.Level = 1;
                    _counter.Text = building.Level.ToString();
                    NormalSpritePath = building.KeyName + "Icon";
                    State = States.Normal;
                    // GetType() compares exact types, so a subclass of these building types
                    // matches no branch and only the level, art and particle change.
                    if (building.GetType() == typeof(OilDerrick))
                    {
                        Player.RealPlayer.OilDerricks += 1;
                        // regionId defaults to -1, so a counter loaded without a region id counts
                        // as outside the home region unless the home id is itself -1.
                        if (Regions.Instance.Home.Id != regionId)
                            Player.RealPlayer.OilDerricksOuter += 1;
                        GameSession.Current.MaxOilDerricsLevel = Mathf.Max(GameSession.Current.MaxOilDerricsLevel, building.Level);

                        AchievementProgress.IncreaseBy(Player.RealPlayer.Achievements.FindAchievement("Oligarch"), 1);
                        // This is a reference comparison: the achievement counts every derrick
                        // except the home region's own OilDerrick instance. The branches below
                        // apply the same rule to jails, towers and banks.
                        if (building != Regions.Instance.Home.OilDerrick)
                            AchievementProgress.IncreaseBy(Player.RealPlayer.Achievements.FindAchievement("OilKing"), 1);
                    }
                    else if (building.GetType() == typeof(Jail))
                    {
                        Player.RealPlayer.Jails += 1;

                        if (Regions.Instance.Home.Id != regionId)
                            Player.RealPlayer.JailsOuter += 1;

                        if (building != Regions.Instance.Home.Jail)
                            AchievementProgress.IncreaseBy(Player.RealPlayer.Achievements.FindAchievement("Manowner"), 1);
                    }
                    else if (building.GetType() == typeof(AgitpropTower))
                    {
                        Player.RealPlayer.Agitprops += 1;

                        if (Regions.Instance.Home.Id != regionId)
                            Player.RealPlayer.AgitpropsOuter += 1;

                        if (building != Regions.Instance.Home.AgitpropTower)
                            AchievementProgress.IncreaseBy(Player.RealPlayer.Achievements.FindAchievement("Journalist"), 1);
                    }
                    else if (building.GetType() == typeof(Bank))
                    {
                        Player.RealPlayer.Banks += 1;

                        if (Regions.Instance.Home.Id != regionId)
                            Player.RealPlayer.BanksOuter += 1;

                        if (building != Regions.Instance.Home.Bank)
                            AchievementProgress.IncreaseBy(Player.RealPlayer.Achievements.FindAchievement("Backer"), 1);
                    }

                    // The puff particle is spawned 0.1 in front of the button's world position and
                    // is not parented to it.
                    Instantiate(Resources.Load<GameObject>("Particles/Puff")).transform.position = transform.position + new Vector3(0, 0, -0.1f);
                }));
            }
            else
            {
                // The second argument allows upgrading only below level 10, so a level-10 building
                // opens the dialog with upgrading off.
                SceneController.Instance.DialogsPool.ShowDialog(BuildingUpgradeDialog.Show(building, building.Level < 10, delegate(DialogResult res)
                                                                                                                {
                                                                                                                    // The callback ignores res and rereads
                                                                                                                    // building.Level, so the badge shows whatever level
                                                                                                                    // the dialog left.
                                                                                                                    _counter.Text = building.Level.ToString();
                                                                                                                    if (building.GetType() == typeof(OilDerrick))
                                                                                                                    {
                                                                                                                        GameSession.Current.MaxOilDerricsLevel = Mathf.Max(GameSession.Current.MaxOilDerricsLevel, building.Level);
                                                                                                                        // BlackGold is credited whenever this callback finds
                                                                                                                        // the derrick at level exactly 2.
                                                                                                                        if(building.Level == 2)
                                                                                                                            AchievementProgress.IncreaseBy(Player.RealPlayer.Achievements.FindAchievement("BlackGold"), 1);
                                                                                                                    }
                                                                                                                }));
            }
        };
    }

    /// <summary>
    /// Setter and getter for counter color. Setter sets icon and counter in a row
    /// </summary>
    public override Color Color
    {
        set
        {
            base.Color = value;
            // Only the alpha of value reaches the badge and its text, which keep their own red and
            // white RGB, so fading the button fades them with it. The null checks let the setter
            // run before Load creates them.
            if (_icon != null)
                _icon.Color = new Color(_icon.Color.r, _icon.Color.g, _icon.Color.b, value.a);
            if (_counter != null)
                _counter.Color = new Color(_counter.Color.r, _counter.Color.g, _counter.Color.b, value.a);
        }
        get { return base.Color; }
    }


    /// <summary>
    /// Getter for counter size
    /// </summary>
    public override Vector2 Size
    {
        get { return base.Size; }
    }
    #endregion
}
