/*
 * Lays out a carousel's children as a scrolling list that ignores taps. Items sit one DistanceStep
 * apart around the selected index, and they shrink and fade near the collider's edges. Scroll
 * deltas are clamped so the first and last items stay inside a border. CorrectSelection reapplies
 * that clamp to the current positions and then reselects.
 */
using UnityEngine;

public class CarrouselListBox : CarrouselMenu
{
    protected override void Awake()
    {
        base.Awake();
        TapEnabled = false;
    }

    protected override void UpdateChilds()
    {
        // Items in the central 1-ScaleStep share of the half-size keep full scale; beyond it scale
        // = 1 - b²/ScaleStep², which reaches 0 at the edge. With ScaleStep 0.5 and dist 0.75, b =
        // 0.25 and scale = 0.75.
        float cleft = 1f - ScaleStep;
        float magic = 1f / (ScaleStep * ScaleStep);

        for (int i = 0; i < _childs.Count; i++)
        {
            KGUI child = _childs[i];
            float dist = Mathf.Abs(_positions[i] * 2f) / (Orientation == ScrollOrientation.Vertical ? ColliderSize.y : ColliderSize.x);
            dist = Mathf.Clamp01(dist);
            float scale = 1f;
            if (dist > cleft)
            {
                float b = dist - cleft;
                scale = 1f - b * b * magic;
            }
            bool vis = scale > 0.0f;
            float p = _positions[i];
            // A shrunk item is pulled toward the centre by half a step times the scale it lost,
            // which closes the gap beside it.
            if (scale < 1f)
            {
                if (p > 0f)
                {
                    p -= DistanceStep / 2f * (1f - scale);
                }
                else
                {
                    p += DistanceStep / 2f * (1f - scale);
                }
            }
            vis = vis && IsPositionInside(p);
            child.gameObject.SetActive(vis);
            if (vis)
            {
                child.transform.localPosition = Orientation == ScrollOrientation.Vertical ? new Vector3(0f, p, ChildsZMargin) : new Vector3(p, 0f, ChildsZMargin);
                child.transform.localScale = new Vector3(1f, scale, scale);
                child.Color = Help.SetOpacity(child.Color, scale);
            }
        }
    }

    protected override float CorrectDelta(float delta)
    {
        // The border is the largest whole number of steps that fits in half the collider, minus
        // 0.3 step: size 500 and step 100 give 170. The last item is held at or below -border and
        // the first at or above border; the first-item check runs second, so it wins when both
        // apply.
        float border = Mathf.Floor((Orientation == ScrollOrientation.Vertical ? ColliderSize.y : ColliderSize.x) * 0.5f / DistanceStep) * DistanceStep - DistanceStep * 0.3f;

        float p;
        p = _positions[_positions.Count - 1] + delta;
        if (p > -border)
        {
            delta += -border - p;
        }
        p = _positions[0] + delta;

        if (p < border)
        {
            delta += border - p;
        }

        return delta;
    }

    protected override void Sort()
    {
        CheckSelectedIndex();
    }

    protected override void SetPositions()
    {
        if (_selectedIndex < 0 || _selectedIndex >= _childs.Count)
        {
            _selectedIndex = 0;
        }

        // The selected item lands on center, which is taken from the vertical size, and each later
        // index sits one DistanceStep lower: selection 2, step 100 and center 200 give 400, 300,
        // 200, 100.
        float center = Mathf.Floor(ColliderSize.y * 0.5f / DistanceStep) * DistanceStep;
        int i = 0;
        int p = -_selectedIndex;

        while (i < _positions.Count)
        {
            _positions[i] = -p * DistanceStep + center;
            i++;
            p = i - _selectedIndex;
        }
    }

    public void CorrectSelection()
    {
        Scroll(CorrectDelta(0.0f));
        SetSelection(_selectedIndex);
    }
}
