/*
 * Shows the game map as a moving, non-interactive backdrop. Awake loads the map prefab, puts a
 * radial gradient under it and marks every region unavailable. Start recolours the regions, turns
 * off map gestures and extras, and starts a coroutine that fires a missile every two seconds. Each
 * frame, Update moves the map around an ellipse centred on the screen. The nested action animates
 * the centre offset that UpdateMapPosition adds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MapAsBackground : KGUI
{
    public MapController Map;
    public bool MoveAround = true;

    /// <summary>
    /// Extra shift added to the screen-centre position; ActionMapZeroPositionOffestTo animates it.
    /// </summary>
    protected Vector2 _mapZeroPositionOffest = Vector2.zero;
    private Vector2 _mapZeroPosition;
    /// <summary>
    /// Angle in radians of the elliptical drift, advanced by Update.
    /// </summary>
    private float _mapOffsetAngle;
    private Coroutine _missilesCoroutine;

    protected virtual void Awake()
    {
        Map = Instantiate(Resources.Load<GameObject>("Prefabs/Map")).GetComponent<MapController>();
        Map.transform.parent = transform;
        Map.transform.localPosition = new Vector3(0, 0 , 20);

        var bg = new GameObject("Background").AddComponent<RadialGradient>();
        bg.transform.parent = Map.transform;
        // The -20 shift and the +40 size make the gradient overhang the target screen by 20 units
        // on each side.
        bg.transform.position = Help.TargetScreenZero + new Vector3(-20, -20, 0);
        bg.transform.Translate(0, 0, 11f);
        bg.ContentSize = Help.TargetScreenSize + new Vector3(40, 40, 0);
        bg.Proportional = false;
        bg.Color1 = new Color32(0, 0, 93, 225);
        bg.Color2 = new Color32(218, 0, 0, 255);
        bg.Opacity = 0.4f;
        bg.UvShift = 0.169f;
        bg.UvSpread = 0.153f;
        bg.UpdateView(false);

        foreach (var region in Map.Regions)
        {
            Map.SetRegionColor(region, Region.States.Unavailable, null);
        }

        // Half the target screen size is the screen centre, the point the drift ellipse is centred
        // on.
        _mapZeroPosition = Help.TargetScreenSize / 2;
        Map.MapContent.AnchorPoint = new Vector2(0.5f, 0.56f);

        UpdateMapPosition();
    }

    /// <summary>
    /// The map follows an ellipse 300 units wide and 60 tall around the centre plus offset; at
    /// angle 0 it sits 300 units left of centre.
    /// </summary>
    private void UpdateMapPosition()
    {
        var mapPos = _mapZeroPosition + _mapZeroPositionOffest;
        mapPos.x -= Mathf.Cos(_mapOffsetAngle) * 300f;
        mapPos.y += Mathf.Sin(_mapOffsetAngle) * 60;
        Map.MapContent.Position = mapPos;
    }

    protected override void Start()
    {
        base.Start();

        Map.MapContent.MapGesture.enabled = false;

        for (var i = 0; i < Map.Regions.Length; i++)
        {
            Map.Regions[i].RegionView.RegionColor1 = new Color32(0xC6, 0, 0x21, 0xFF);
            Map.Regions[i].RegionView.RegionColor2 = new Color32(0xC6, 0, 0x21, 0xFF);
            Map.Regions[i].RegionView.EdgeColor = new Color32(255, 0, 42, 255);
        }

        Map.EnableEnvironment = false;
        Map.EnableOilWells = false;
        Map.Background.Color1 = new Color32(255, 0, 42, 255);
        Map.Background.Color2 = new Color32(255, 0, 42, 255);

        _missilesCoroutine = StartCoroutine(LaunchMissile());
    }

    void Update()
    {
        if (!MoveAround)
        {
            return;
        }

        // At 0.08 rad/s one full loop of the ellipse takes 2π/0.08, about 78.5 seconds.
        _mapOffsetAngle += Time.deltaTime * 0.08f;
        UpdateMapPosition();
    }

    IEnumerator LaunchMissile()
    {
        // The same indices are used for Regions.Instance and Map.Regions.
        var count = Regions.Instance.All.Length;

        while (true)
        {
            var idxFrom = Help.Random.Next(count);
            var idxTo = -1;

            var lst = new List<int>();
            // Only regions at distance 2 or more from the origin are candidates, so a missile
            // never targets its own region.
            for (var i = 0; i < count; i++)
            {
                if (Regions.Instance.GetDistanceBetween(idxFrom, i) >= 2)
                {
                    lst.Add(i);
                }
            }

            // If no region is far enough, this round launches nothing and just waits.
            if (lst.Count > 0)
            {
                idxTo = lst[Help.Random.Next(lst.Count)];

                var mm = Map.CreateMissile(Map.Regions[idxFrom], Map.Regions[idxTo]);
                mm.TurnsVisible = false;
                mm.Factor = 0;
                mm.Opacity = 0;
                // The missile starts hidden and at factor 0. The sequence fades it in, holds it,
                // fades it out and then destroys its object.
                mm.RunAction(new MapMissile.ActionFactorTo(1, 5));
                mm.RunAction(new Alpha.ActionSequence(
                     new MapMissile.ActionOpacityTo(1, 1),
                     new Alpha.ActionDelay(2),
                     new MapMissile.ActionOpacityTo(0, 2),
                     new Alpha.ActionDestroy(mm.gameObject)
                    )
                );
            }

            yield return new WaitForSeconds(2);
        }
    }

    protected override void OnDestroy()
    {
        // Stops the missile loop before base teardown.
        StopCoroutine(_missilesCoroutine);
        base.OnDestroy();
    }

    protected class ActionMapZeroPositionOffestTo : Alpha.ActionInterval
    {
        private Vector2 _startValue;
        private Vector2 _delta;
        private MainMenuController _mm;

        public ActionMapZeroPositionOffestTo(MainMenuController mm, Vector2 to, float duration) : base(duration)
        {
            _mm = mm;
            // Holds the target value only until Start turns it into start and delta.
            _startValue = to;
        }

        internal override void Start(Alpha.IActionTarget target)
        {
            base.Start(target);
            // Start reads the current offset, so the tween begins from wherever the offset is when
            // the action runs. Going from (0,0) to (100,0), f = 0.5 gives (50,0).
            _delta = _startValue - _mm._mapZeroPositionOffest;
            _startValue = _mm._mapZeroPositionOffest;
        }

        internal override void Update(float f)
        {
            _mm._mapZeroPositionOffest = _startValue + _delta * f;
        }
    }
}
