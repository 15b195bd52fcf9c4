/*
 * Extends a TouchScript pan gesture to report both panning and pinch scaling of a map through
 * three events. Incoming touches are grouped into two clusters. With one touch, the reported
 * position is that touch; with more, it is the midpoint of the two cluster centers. The last
 * two-cluster distance and the last real-time timestamp are kept between callbacks, so each move
 * can report a scale ratio and the elapsed time, and an end or reset reports the time since the
 * previous event.
 */
using System;
using System.Collections.Generic;
using TouchScript;
using TouchScript.Clusters;
using TouchScript.Gestures.Simple;
using UnityEngine;

public class MapGesture : SimplePanGesture
{
    private float _previousDistance;
    private float _previousTimestamp;

    /// <summary>
    /// Touches are added on begin and removed on end; its point count decides which events fire.
    /// </summary>
    private Clusters clusters = new Clusters();

    public event Action<MapGesture, Vector2> ActiveTouchesChanged;
    public event Action<MapGesture, Vector2, float, float> Moved;
    public event Action<MapGesture, float> Ended;

    public override Vector2 ScreenPosition
    {
        get
        {
            if (activeTouches.Count == 0) return TouchManager.INVALID_POSITION;
            if (activeTouches.Count == 1)
                return activeTouches[0].Position;
            else
                return (clusters.GetCenterPosition(0) + clusters.GetCenterPosition(1)) * 0.5f;
        }
    }

    public override Vector2 PreviousScreenPosition
    {
        get
        {
            if (activeTouches.Count == 0) return TouchManager.INVALID_POSITION;
            if (activeTouches.Count == 1)
                return activeTouches[0].PreviousPosition;
            else
                return (clusters.GetPreviousCenterPosition(0) + clusters.GetPreviousCenterPosition(1)) * 0.5f;
        }
    }

    public float DistanceBetweenTwoTouches
    {
        get
        {
            if (activeTouches.Count < 2)
                return 0f;

            Vector2 p1 = clusters.GetCenterPosition(0);
            Vector2 p2 = clusters.GetCenterPosition(1);

            float dx = p1.x - p2.x;
            float dy = p1.y - p2.y;

            return Mathf.Sqrt(dx * dx + dy * dy);
        }
    }

    protected override void touchesBegan(IList<ITouch> touches)
    {
        clusters.AddPoints(touches);

        base.touchesBegan(touches);

        // Reaching one or two points starts a fresh timing window and lets listeners re-anchor on
        // the new position; with exactly two points, the zero distance set here is overwritten
        // just below.
        if (clusters.PointsCount <= 2)
        {
            _previousTimestamp = Time.realtimeSinceStartup;
            _previousDistance = 0;

            if (ActiveTouchesChanged != null)
                ActiveTouchesChanged(this, ScreenPosition);
        }

        if (clusters.PointsCount >= 2)
            _previousDistance = DistanceBetweenTwoTouches;
    }

    protected override void touchesMoved(IList<ITouch> touches)
    {
        // Invalidated before the cluster centers are read in this pass by ScreenPosition and
        // DistanceBetweenTwoTouches.
        clusters.Invalidate();

        base.touchesMoved(touches);

        float dTime = Time.realtimeSinceStartup - _previousTimestamp;
        // Adding dTime makes the stored timestamp equal to now; for example, stored 5.00 and now
        // 5.02 gives dTime 0.02 and stores 5.02.
        _previousTimestamp += dTime;

        float factor = 1;
        // The factor is the current distance divided by the previous one: for example, 100 then
        // 120 gives 1.2 as fingers spread. With fewer than two points it stays 1.
        if (clusters.PointsCount >= 2)
        {
            factor = _previousDistance;
            _previousDistance = DistanceBetweenTwoTouches;
            factor = _previousDistance / factor;
        }

        if (Moved != null)
            Moved(this, ScreenPosition, factor, dTime);
    }

    protected override void touchesEnded(IList<ITouch> touches)
    {
        clusters.RemovePoints(touches);

        base.touchesEnded(touches);

        // Ended fires when the last point lifts; dropping to one point raises ActiveTouchesChanged
        // instead, so listeners can continue the pan from the remaining touch.
        if (clusters.PointsCount == 0 && Ended != null)
        {
            float dTime = Time.realtimeSinceStartup - _previousTimestamp;
            _previousTimestamp += dTime;
            Ended(this, dTime);
        }
        else if (clusters.PointsCount < 2 && ActiveTouchesChanged != null)
        {
            ActiveTouchesChanged(this, ScreenPosition);
        }
    }

    protected override void reset()
    {
        base.reset();

        // Drops every point and, like a normal release, reports Ended with the time since the last
        // event.
        clusters.RemoveAllPoints();
        if (Ended != null)
        {
            float dTime = Time.realtimeSinceStartup - _previousTimestamp;
            _previousTimestamp += dTime;
            Ended(this, dTime);
        }
    }
}
