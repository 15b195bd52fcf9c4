/*
 * Drives the map view from gameplay state: for each map region it sets the name, fill colours, pin
 * and status icons from the matching Region data, and it keeps curved missile objects for
 * in-flight and hit missiles. Entries of Regions are paired by index with Regions.Instance.All, so
 * both arrays must share order. PrepareMissiles must run first, because it creates the _missiles
 * list that the lookup and update methods read. UpdateGameplayData then refreshes everything,
 * keeping matched missiles and fading out the rest. Controller opacity is pushed to the background
 * and to missiles, and nested actions animate MapContent scale, position and region colours.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ActionInterval = Alpha.ActionInterval;
using ActionUnion = Alpha.ActionUnion;
using ActionEaseExponentialIn = Alpha.ActionEaseExponentialIn;
using ActionEaseSinInOut = Alpha.ActionEaseSinInOut;
using ActionColorTo = Alpha.ActionColorTo;
using ActionScaleTo = Alpha.ActionScaleTo;
using ActionPositionTo = Alpha.ActionPositionTo;

public class MapController : MapObject
{
    public MapContent MapContent;

    public RadialGradient Background;

    /// <summary>
    /// Map regions, indexed in step with Regions.Instance.All; each loop here uses the same index i
    /// into both arrays.
    /// </summary>
    public MapRegion[] Regions;

    /// <summary>
    /// Missiles currently on the map; null until PrepareMissiles runs, which is why OnColorChanged
    /// checks it before use.
    /// </summary>
    private List<MapMissile> _missiles;

    [SerializeField] private MapObject _fish;
    [SerializeField] private MapDots _mapDots;
    [SerializeField] private MapClouds _mapClouds;
    [SerializeField] private MapBirds _mapBirds;
    [SerializeField] private MapObject _mapWaves;
    [SerializeField] private MapObject _mapOilWells;

    /// <summary>
    /// Chooses a pin and an icon set for a region from its data and applies them. Regions that are
    /// not Owned get pin None, no icons and a hidden income label.
    /// </summary>
    public void UpdatePinAndIcons(MapRegion region, Region data)
    {
        MapRegionPins pin = MapRegionPins.None;
        MapRegionIcons icons = MapRegionIcons.None;

        if (data.State == Region.States.Owned)
        {
            pin = MapRegionPins.Info;

            // A Danger event always wins: once pin is Danger, a later Notification event cannot
            // lower it. For example, a Sabotage event followed by a WarStarted event gives Danger,
            // and the same two events in reverse order also give Danger.
            for (int i = 0; i < data.Events.Count; i++)
            {
                RegionEvent regionEvent = data.Events[i];
                if (regionEvent.Type == RegionEvent.Types.PopularPassion ||
                    regionEvent.Type == RegionEvent.Types.AssassinationWarning ||
                    regionEvent.Type == RegionEvent.Types.WarStarted)
                {
                    pin = MapRegionPins.Danger;
                }
                else if (regionEvent.Type == RegionEvent.Types.Assassination ||
                         regionEvent.Type == RegionEvent.Types.Sabotage ||
                         regionEvent.Type == RegionEvent.Types.WarVictory)
                {
                    if (pin != MapRegionPins.Danger)
                        pin = MapRegionPins.Notification;
                }

                // War events add a flag instead of changing the pin, so icons can hold War
                // together with a trouble flag set below.
                switch (regionEvent.Type)
                {
                    case RegionEvent.Types.PopularPassion:
                    case RegionEvent.Types.AssassinationWarning:
                    case RegionEvent.Types.WarStarted:
                        pin = MapRegionPins.Danger;
                        break;

                    case RegionEvent.Types.Assassination:
                    case RegionEvent.Types.Sabotage:
                    case RegionEvent.Types.WarVictory:
                        if (pin != MapRegionPins.Danger)
                            pin = MapRegionPins.Notification;
                        break;

                    case RegionEvent.Types.War:
                        icons |= MapRegionIcons.War;
                        break;
                }
            }

            if (data.ActiveTrouble != null)
            {
                switch (data.ActiveTrouble.Type)
                {
                    case RegionTrouble.Types.Cataclysm:
                        icons |= MapRegionIcons.Cataclysm;
                        break;

                    case RegionTrouble.Types.Plague:
                        icons |= MapRegionIcons.Plague;
                        break;
                }
            }

            // The income label is shown only for a non-zero last income.
            if (data.LastIncome != 0)
                region.ShowLastIncome(data.LastIncome, data.Id);
        }
        else
        {
            region.HideLastIncome(true);
        }

        // A pin that is already showing is just switched. A hidden pin is first activated, set
        // without the transition, and then played in with a vertical flip.
        if (region.PinObject.gameObject.activeSelf)
        {
            region.PinObject.SetPin(pin, true, -1);
        }
        else
        {
            region.PinObject.gameObject.SetActive(true);
            region.PinObject.SetPin(pin, false, 0);
            Animations.VerticalFlipIn(region.PinObject);
        }

        region.IconsObject.SetIcons(icons);
    }

    /// <summary>
    /// Convenience overload that takes the state and events from the region data.
    /// </summary>
    public void SetRegionColor(MapRegion region, Region data, float duration = 0)
    {
        SetRegionColor(region, data.State, data.Events, duration);
    }

    /// <summary>
    /// Picks two fill colours from the state and either sets them at once (duration &lt;= 0) or
    /// animates them over duration seconds. Any state other than the three handled ones throws
    /// NotSupportedException.
    /// </summary>
    public void SetRegionColor(MapRegion region, Region.States state, IList<RegionEvent> events, float duration = 0)
    {
        Color color1;
        Color color2;

        switch (state)
        {
            case Region.States.Available:
                color1 = new Color32(61, 189, 217, 255);
                color2 = new Color32(62, 160, 210, 255);
                break;

            case Region.States.Unavailable:
                color1 = new Color32(174, 180, 188, 255);
                color2 = new Color32(174, 180, 188, 255);
                break;

            case Region.States.Owned:
                color1 = new Color32(102, 188, 0, 255);
                color2 = new Color32(102, 188, 0, 255);

                // Owned regions start green; any PlotWarning or OverflowWarning event switches
                // both colours to the red pair. A null events list leaves them green.
                if (events != null)
                {
                    for (int i = 0; i < events.Count; i++)
                    {
                        RegionEvent regionEvent = events[i];
                        if (regionEvent.Type == RegionEvent.Types.PlotWarning ||
                            regionEvent.Type == RegionEvent.Types.OverflowWarning)
                        {
                            color1 = new Color32(248, 11, 39, 255);
                            color2 = new Color32(176, 0, 55, 255);
                        }
                    }
                }
                break;

            default:
                throw new NotSupportedException("Unknown state");
        }

        if (duration <= 0)
        {
            region.RegionView.RegionColor1 = color1;
            region.RegionView.RegionColor2 = color2;
        }
        else
        {
            if (color1 != region.RegionView.RegionColor1 || color2 == region.RegionView.RegionColor2)
                RunAction(new ActionMapRegionColorTo(region.RegionView, color1, color2, duration));
        }
    }

    /// <summary>
    /// Matches by reference to the Missile data object. Null data, or no match, returns null.
    /// </summary>
    private MapMissile FindMissile(Missile missileData)
    {
        if (missileData != null)
        {
            for (int i = 0; i < _missiles.Count; i++)
            {
                if (_missiles[i] != null && _missiles[i].MissileData == missileData)
                    return _missiles[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the first missile whose data was launched from region id, so only one missile per
    /// origin is found.
    /// </summary>
    private MapMissile FindMissileByOrigin(int id)
    {
        for (int i = 0; i < _missiles.Count; i++)
        {
            if (_missiles[i] != null && _missiles[i].MissileData != null && _missiles[i].MissileData.Origin == id)
                return _missiles[i];
        }

        return null;
    }

    /// <summary>
    /// A missile counts as valid when its origin region is not owned and its target region is
    /// owned. Origin and Target are used directly as indices into regions.
    /// </summary>
    private bool IsValidMissile(Region[] regions, Missile missile)
    {
        return regions[missile.Origin].State != Region.States.Owned && regions[missile.Target].State == Region.States.Owned;
    }

    /// <summary>
    /// Builds a curve from the origin's rocket place to the target's. l is the distance as a
    /// fraction of the content width: at half the width, l = 0.5 and v = (470, 450). The bulge
    /// vector replaces the start tangent when the missile flies downward, or the end tangent when
    /// it flies upward, and its x is negated for up-right and down-left flights. With equal y both
    /// tangents stay (0, 180).
    /// </summary>
    private void CalcMissileCurve(MapMissile missile, MapRegion from, MapRegion to)
    {
        missile.Curve.Point0 = from.transform.localPosition + (Vector3)from.RocketPlace;
        missile.Curve.Point1 = to.transform.localPosition + (Vector3)to.RocketPlace;

        missile.Curve.Vector0 = new Vector2(0, 180);
        missile.Curve.Vector1 = new Vector2(0, 180);

        float l = Vector2.Distance(missile.Curve.Point0, missile.Curve.Point1) / MapContent.ContentSize.x;
        Vector2 v = new Vector2(-30 + 1000 * l, 50 + 800 * l);

        if (missile.Curve.Point0.y < missile.Curve.Point1.y)
        {
            if (missile.Curve.Point0.x < missile.Curve.Point1.x)
                v.x = -v.x;
            missile.Curve.Vector1 = v;
        }

        if (missile.Curve.Point0.y > missile.Curve.Point1.y)
        {
            if (missile.Curve.Point0.x > missile.Curve.Point1.x)
                v.x = -v.x;
            missile.Curve.Vector0 = v;
        }

        missile.Curve.SegmentsCount = 30;

        missile.StartingFactor = 0.05f;

        // The missile takes the map's current opacity so that it matches a map that is faded.
        missile.Opacity = _displayedColor.a;
        missile.UpdateView(true);
    }

    /// <summary>
    /// Creates the map object for missile data, registers it in _missiles and sets its progress at
    /// once without animation.
    /// </summary>
    private MapMissile CreateMissile(Missile missileData)
    {
        if (missileData == null)
            return null;

        MapMissile missile = CreateMissile(Regions[missileData.Origin], Regions[missileData.Target]);
        missile.Target = missileData.Target;
        missile.MissileData = missileData;
        _missiles.Add(missile);
        UpdateMissileFactor(missile, false);
        return missile;
    }

    /// <summary>
    /// Creates a bare missile under MapContent with its curve set; it is not added to _missiles.
    /// </summary>
    public MapMissile CreateMissile(MapRegion from, MapRegion to)
    {
        MapMissile missile = MapMissile.Create();
        missile.transform.parent = MapContent.transform;
        missile.transform.localPosition = new Vector3(0, 0, -6.6f);
        missile.transform.localScale = new Vector3(1, 1, 1);
        CalcMissileCurve(missile, from, to);
        return missile;
    }

    /// <summary>
    /// Drops the missile from tracking and fades it to zero opacity over 0.5 seconds.
    /// </summary>
    private void RemoveMissile(MapMissile missile)
    {
        _missiles.Remove(missile);
        missile.RunAction(new MapMissile.ActionOpacityTo(0f, 0.5f));
    }

    /// <summary>
    /// Sets the turns-remaining text and the flight progress. With LaunchedTurn 2, HitTurn 6 and
    /// current turn 4, two turns remain and factor = 2 / 4 = 0.5. Once the hit turn is reached, the
    /// text stays "1" and factor = 3 / 4 = 0.75, so the missile never visually lands here.
    /// </summary>
    private void UpdateMissileFactor(MapMissile missile, bool animate = true)
    {
        float factor = missile.Factor;

        if (missile.MissileData.HitTurn - GameSession.Current.Turns > 0)
        {
            missile.TurnsRemain = missile.MissileData.HitTurn - GameSession.Current.Turns;
            missile.Text = missile.TurnsRemain.ToString();
            factor = (float)(GameSession.Current.Turns - missile.MissileData.LaunchedTurn) / (missile.MissileData.HitTurn - missile.MissileData.LaunchedTurn);
        }
        else
        {
            missile.TurnsRemain = 1;
            missile.Text = "1";
            factor = (float)(missile.MissileData.HitTurn - missile.MissileData.LaunchedTurn - 1) / (missile.MissileData.HitTurn - missile.MissileData.LaunchedTurn);
        }

        // The progress is animated over one second only when the value changes.
        if (factor != missile.Factor)
        {
            if (animate)
                missile.RunAction(new ActionEaseSinInOut(new MapMissile.ActionFactorTo(factor, 1)));
            else
                missile.Factor = factor;
        }
    }

    /// <summary>
    /// Finds the region's missile by origin and creates a fresh one when none exists or its target
    /// has changed. A replaced missile stays in _missiles and so is faded out by
    /// UpdateGameplayData.
    /// </summary>
    private MapMissile UpdateRegionMissile(MapRegion region, Missile missileData)
    {
        if (missileData == null)
            return null;

        MapMissile missile = FindMissileByOrigin(missileData.Origin);
        bool recreateMissile = missileData != null && missile == null;
        if (missileData != null && missile != null)
            recreateMissile = missile.Target != missileData.Target;

        if (recreateMissile)
            missile = CreateMissile(missileData);

        if (missile != null)
        {
            UpdateMissileFactor(missile);
        }

        return missile;
    }

    /// <summary>
    /// Rebuilds the missile list from scratch: one missile for each region that has a missile in
    /// flight, plus each already-hit missile that is still valid.
    /// </summary>
    public void PrepareMissiles()
    {
        Region[] regions = global::Regions.Instance.All;

        _missiles = new List<MapMissile>();
        for (int i = 0; i < Regions.Length; i++)
        {
            if (regions[i].Missile != null)
                CreateMissile(regions[i].Missile);
        }

        if (GameSession.Current != null)
        {
            for (int i = 0; i < GameSession.Current.HitMissiles.Count; i++)
            {
                if (IsValidMissile(regions, GameSession.Current.HitMissiles[i]))
                    CreateMissile(GameSession.Current.HitMissiles[i]);
            }
        }
    }

    /// <summary>
    /// Expects GameSession.Current to be set. Invalid hit missiles at the head of the session's
    /// HitMissiles list are removed from that list. The first valid one is left in place and its
    /// map missile is returned, or null if the list empties.
    /// </summary>
    public MapMissile ProcessMissiles()
    {
        Region[] regions = global::Regions.Instance.All;
        List<Missile> hitMissiles = GameSession.Current.HitMissiles;
        Missile missileData = null;
        while (hitMissiles.Count > 0)
        {
            missileData = hitMissiles[0];
            if (IsValidMissile(regions, missileData))
            {
                break;
            }
            else
            {
                hitMissiles.RemoveAt(0);
            }
            missileData = null;
        }

        return FindMissile(missileData);
    }

    /// <summary>
    /// The getter reports only the dots' active state. Enabling also starts the cloud and bird
    /// motion again through Run.
    /// </summary>
    public bool EnableEnvironment
    {
        get { return _mapDots.gameObject.activeSelf; }
        set
        {
            _mapDots.gameObject.SetActive(value);
            _fish.gameObject.SetActive(value);
            _mapClouds.gameObject.SetActive(value);
            _mapBirds.gameObject.SetActive(value);
            _mapWaves.gameObject.SetActive(value);

            if (value)
            {
                _mapClouds.Run();
                _mapBirds.Run();
            }
        }
    }

    public bool EnableOilWells
    {
        get { return _mapOilWells.gameObject.activeSelf; }
        set { _mapOilWells.gameObject.SetActive(value); }
    }

    /// <summary>
    /// Sets the name and snaps the colours with no animation.
    /// </summary>
    public void PrepareRegion(MapRegion region, Region data)
    {
        region.Name.Text = data.Name;
        SetRegionColor(region, data, 0);
    }

    /// <summary>
    /// Refreshes pins, icons and colours (over 0.5 s) for every region, then rebuilds the missile
    /// list. Missiles that are still matched are moved into the new list; whatever remains in the
    /// old list is faded out.
    /// </summary>
    public void UpdateGameplayData()
    {
        Region[] regions = global::Regions.Instance.All;
        List<MapMissile> missiles = new List<MapMissile>(_missiles.Count);
        for (int i = 0; i < Regions.Length; i++)
        {
            MapRegion mapRegion = Regions[i];
            Region region = regions[i];

            UpdatePinAndIcons(mapRegion, region);
            SetRegionColor(mapRegion, region, 0.5f);

            MapMissile missile = UpdateRegionMissile(mapRegion, region.Missile);
            if (missile != null)
            {
                _missiles.Remove(missile);
                missiles.Add(missile);
            }
        }

        if (GameSession.Current != null)
        {
            for (int j = 0; j < GameSession.Current.HitMissiles.Count; j++)
            {
                MapMissile missile = FindMissile(GameSession.Current.HitMissiles[j]);
                if (missile != null && IsValidMissile(regions, missile.MissileData))
                {
                    _missiles.Remove(missile);
                    missiles.Add(missile);
                }
            }
        }

        for (int i = _missiles.Count - 1; i >= 0; i--)
        {
            RemoveMissile(_missiles[i]);
        }

        _missiles = missiles;
    }

    /// <summary>
    /// Clears pins, icons and income labels on all regions but leaves colours and missiles
    /// unchanged.
    /// </summary>
    public void HideGameplayData()
    {
        for (int i = 0; i < Regions.Length; i++)
        {
            MapRegion mapRegion = Regions[i];

            mapRegion.PinObject.SetPin(MapRegionPins.None, true, 0);
            mapRegion.IconsObject.SetIcons(MapRegionIcons.None);
            mapRegion.HideLastIncome(true);
        }
    }

    /// <summary>
    /// Centres the view on the region's pin. A negative scale means 1. The animated path hands the
    /// target to MapContent.SnapTo; the immediate path moves the anchor to that point and puts it
    /// at the view centre.
    /// </summary>
    public void SnapToRegion(MapRegion region, float scale = -1f, bool animate = false)
    {
        if (scale < 0)
            scale = 1f;

        Vector2 position = region.transform.localPosition + region.PinObject.transform.localPosition;
        if (animate)
        {
            MapContent.SnapTo(position, scale);
        }
        else
        {
            MapContent.MoveAnchorPoint(position);
            MapContent.Position = MapContent.ViewSize / 2;
            if (scale >= 0)
                MapContent.Scale = new Vector2(scale, scale);
        }
    }

    /// <summary>
    /// Passes the controller's alpha to the background and to each tracked missile, so the whole
    /// map fades together.
    /// </summary>
    protected override void OnColorChanged()
    {
        Background.Opacity = _displayedColor.a;
        Background.UpdateMaterial(false);

        if (_missiles != null)
        {
            for (int i = 0; i < _missiles.Count; i++)
            {
                if (_missiles[i] != null)
                {
                    _missiles[i].Opacity = _displayedColor.a;
                    _missiles[i].UpdateView(false);
                }
            }
        }
    }

    /// <summary>
    /// Zooms so that the region's ZoomInSize fills the larger view side: for a 1024 by 768 view and
    /// ZoomInSize 256 the scale is 4. MaxScale is raised first so that this scale is allowed. The
    /// map fades out, moves and scales in parallel over the same duration.
    /// </summary>
    public ActionInterval ActionZoomIntoRegion(MapRegion region, float duration)
    {
        float scale = Mathf.Max(MapContent.ViewSize.x, MapContent.ViewSize.y) / region.ZoomInSize;
        Vector3 position = region.transform.localPosition + (Vector3)region.ZoomInCenter;

        MapContent.MaxScale = new Vector2(scale, scale);

        return new ActionUnion(
            new ActionEaseExponentialIn(new ActionColorTo(new Color(1, 1, 1, 0), duration)),
            new ActionEaseSinInOut(new ActionMapPositionTo(MapContent, position, duration)),
            new ActionEaseExponentialIn(new ActionMapScaleTo(MapContent, scale, duration))
        );
    }

    /// <summary>
    /// Scales MapContent instead of the action target. The start value is read from the map's Scale
    /// when the action starts.
    /// </summary>
    private class ActionMapScaleTo : ActionScaleTo
    {
        private MapContent _map;

        public ActionMapScaleTo(MapContent map, float scale, float duration) : base(scale, duration, Alpha.Axes.All)
        {
            _map = map;
        }

        internal override void Start(Alpha.IActionTarget target)
        {
            base.Start(target);

            _startValue = _map.Scale;
            _delta = _endValue - _startValue;
        }

        internal override void Update(float f)
        {
            _map.Scale = _startValue + _delta * f;
        }
    }

    /// <summary>
    /// Moves MapContent so that the given point ends at the view centre.
    /// </summary>
    private class ActionMapPositionTo : ActionPositionTo
    {
        private MapContent _map;

        public ActionMapPositionTo(MapContent map, Vector2 position, float duration) : base(position, duration)
        {
            _map = map;
        }

        internal override void Start(Alpha.IActionTarget target)
        {
            base.Start(target);

            // The map is snapped to the target point first, and its resulting Position becomes the
            // start. The end is half the view size, which matches the immediate path of
            // SnapToRegion.
            _map.SnapTo(_endValue);

            _startValue = _map.Position;
            _map.Position = _startValue;
            _endValue = _map.ViewSize * 0.5f;
            _delta = _endValue - _startValue;
        }

        internal override void Update(float f)
        {
            _map.Position = _startValue + _delta * f;
        }
    }

    /// <summary>
    /// Animates both region colours together. Unity Color arithmetic works per channel, so each
    /// channel moves linearly.
    /// </summary>
    private class ActionMapRegionColorTo : ActionColorTo
    {
        private MapRegionView _region;
        private Color _color1;
        private Color _color2;

        private Color _dColor1;
        private Color _dColor2;

        public ActionMapRegionColorTo(MapRegionView rv, Color color1, Color color2, float duration) : base(color1, duration)
        {
            _region = rv;
            _color1 = color1;
            _color2 = color2;
        }

        internal override void Start(Alpha.IActionTarget target)
        {
            base.Start(target);

            // The targets are turned into deltas from the view's current colours, and the stored
            // colours become the start values that Update interpolates from.
            _dColor1 = _color1 - _region.RegionColor1;
            _dColor2 = _color2 - _region.RegionColor2;
            _color1 = _region.RegionColor1;
            _color2 = _region.RegionColor2;
        }

        internal override void Update(float f)
        {
            _region.RegionColor1 = _color1 + _dColor1 * f;
            _region.RegionColor2 = _color2 + _dColor2 * f;
        }

    }
}
