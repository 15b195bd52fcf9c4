// Stand-in for TouchScript's Clusters (TouchScript.Clusters): splits a set of touches into two clusters (around the two touches farthest apart) and gives each cluster's centre now and before the last move.
using System.Collections.Generic;
using UnityEngine;

namespace TouchScript.Clusters
{
    public class Clusters
    {
        private readonly List<ITouch> _points = new List<ITouch>();
        private readonly List<ITouch> _cluster1 = new List<ITouch>();
        private readonly List<ITouch> _cluster2 = new List<ITouch>();
        private bool _dirty;

        public int PointsCount
        {
            get { return _points.Count; }
        }

        public void AddPoints(IList<ITouch> points)
        {
            for (int i = 0; i < points.Count; i++)
            {
                if (!_points.Contains(points[i]))
                    _points.Add(points[i]);
            }
            _dirty = true;
        }

        public void RemovePoints(IList<ITouch> points)
        {
            for (int i = 0; i < points.Count; i++)
                _points.Remove(points[i]);
            _dirty = true;
        }

        public void RemoveAllPoints()
        {
            _points.Clear();
            _dirty = true;
        }

        /// <summary>Marks the clusters to be rebuilt (the points moved).</summary>
        public void Invalidate()
        {
            _dirty = true;
        }

        /// <summary>Centre of cluster 0 or 1; INVALID_POSITION while there are fewer than two points.</summary>
        public Vector2 GetCenterPosition(int id)
        {
            return Center(id, false);
        }

        public Vector2 GetPreviousCenterPosition(int id)
        {
            return Center(id, true);
        }

        private Vector2 Center(int id, bool previous)
        {
            if (_points.Count < 2 || id < 0 || id > 1)
                return TouchManager.INVALID_POSITION;
            if (_dirty)
                Distribute();
            return Gestures.Gesture.Centroid(id == 0 ? _cluster1 : _cluster2, previous);
        }

        private void Distribute()
        {
            _dirty = false;
            _cluster1.Clear();
            _cluster2.Clear();

            // seeds: the two points farthest apart
            int a = 0, b = 1;
            float best = -1f;
            for (int i = 0; i < _points.Count; i++)
            {
                for (int j = i + 1; j < _points.Count; j++)
                {
                    float d = (_points[i].Position - _points[j].Position).sqrMagnitude;
                    if (d > best)
                    {
                        best = d;
                        a = i;
                        b = j;
                    }
                }
            }

            Vector2 seedA = _points[a].Position;
            Vector2 seedB = _points[b].Position;
            for (int i = 0; i < _points.Count; i++)
            {
                Vector2 p = _points[i].Position;
                if (i == a || (i != b && (p - seedA).sqrMagnitude <= (p - seedB).sqrMagnitude))
                    _cluster1.Add(_points[i]);
                else
                    _cluster2.Add(_points[i]);
            }
        }
    }
}
