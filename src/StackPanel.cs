/*
 * Lays out KGUI children in a column or a row, centred on the panel. Offset is the gap between
 * neighbours and Margin is extra padding at both ends of the cross axis. AddChild parents a
 * control and places it at the origin, Sort then arranges all children, and Size reports the
 * extent that Sort's layout uses.
 */
using System.Collections.Generic;
using Alpha;
using UnityEngine;

public class StackPanel : KGUI
{
    /// <summary>
    /// Children in layout order, from top to bottom or from left to right.
    /// </summary>
    private List<KGUI> _childs;
    /// <summary>
    /// Extra depth per child index, so later children are set further along z.
    /// </summary>
    public float ZOffset;
    public int Margin;
    public int Offset = 20;
    public Orientation Orientation = Orientation.Vertical;

    private void Awake()
    {
        _childs = new List<KGUI>();
    }

    public int ChildsCount
    {
        get { return _childs.Count; }
    }

    /// <summary>
    /// An index out of range appends the control. The control gets the panel's sorting order and
    /// layer and starts at the origin, which Sort's two-child case relies on.
    /// </summary>
    public void AddChild(KGUI control, int i = -1)
    {
        if (i < 0 || i >= _childs.Count)
            _childs.Add(control);
        else
            _childs.Insert(i, control);
        control.transform.parent = transform;
        control.transform.localPosition = new Vector3(0, 0, 0);
        control.SortingOrder = SortingOrder;
        control.Layer = gameObject.layer;
    }

    /// <summary>
    /// Only removes the control from the list; its parent is not changed.
    /// </summary>
    public void RemoveChild(KGUI control)
    {
        _childs.Remove(control);
    }

    public KGUI this[int i]
    {
        // Returns null for an index past the end.
        get { return i < _childs.Count ? _childs[i] : null; }
    }

    public void Clear()
    {
        _childs.Clear();
    }

    public void Sort()
    {
        if (Orientation == Orientation.Vertical)
        {
            if (_childs.Count <= 1)
                return;

            // Two children are moved from where they stand, not placed, so each calls to Sort
            // moves them again.
            if (_childs.Count == 2)
            {
                _childs[0].transform.Translate(0, (_childs[1].Size.y + Offset)*0.5f, 0);
                _childs[1].transform.Translate(0, (_childs[0].Size.y + Offset)*-0.5f, ZOffset);
            }
            else
            {
                // Vertical layout: the first child is placed at the top. With heights 40, 60, 40,
                // Offset 20 and Margin 0, Size.y is 180 and the centres land at 70, 0 and −70.
                _childs[0].transform.localPosition = new Vector3(0, 0, 0);
                _childs[0].transform.Translate(0, (Size.y - _childs[0].Size.y)*0.5f - Margin, 0);

                for (int i = 1; i < _childs.Count; i++)
                    _childs[i].transform.localPosition = new Vector3(0,
                        _childs[i - 1].transform.localPosition.y -
                        (_childs[i - 1].Size.y + _childs[i].Size.y)*0.5f - Offset, ZOffset*i);
            }
        }
        else
        {
            if (_childs.Count <= 1)
                return;

            if (_childs.Count == 2)
            {
                _childs[0].transform.Translate((_childs[1].Size.x + Offset)*-0.5f, 0, 0);
                _childs[1].transform.Translate((_childs[0].Size.x + Offset)*0.5f, 0, ZOffset);
            }
            else
            {
                // Horizontal layout: the first child's left edge meets the panel's left edge, and
                // the others follow to the right with Offset gaps.
                _childs[0].transform.localPosition = new Vector3(0, 0, 0);
                _childs[0].transform.Translate((Size.x - _childs[0].Size.x)*-0.5f, Margin, 0);

                for (int i = 1; i < _childs.Count; i++)
                    _childs[i].transform.localPosition = new Vector3(
                        _childs[i - 1].transform.localPosition.x + (_childs[i - 1].Size.x + _childs[i].Size.x)*0.5f +
                        Offset, Margin, ZOffset*i);
            }
        }
    }

    /// <summary>
    /// Moves the panel half its width along its negative x axis, so its left edge lands where its
    /// centre was.
    /// </summary>
    public void SetLeftSideAnchor()
    {
        transform.Translate(Size.x*-0.5f, 0, 0);
    }

    /// <summary>
    /// Sums the sizes along the stacking axis with Offset between neighbours, takes the largest
    /// size across, and adds Margin twice to the height.
    /// </summary>
    public override Vector2 Size
    {
        get
        {
            if (_childs.Count == 0)
                return new Vector2(0, 0);

            float width = 0;
            float height = 0;

            if (Orientation == Orientation.Vertical)
            {
                width = -1;

                for (int i = 0; i < _childs.Count; i++)
                {
                    if (i == 0)
                    {
                        width = _childs[i].Size.x;
                    }
                    else
                    {
                        width = Mathf.Max(_childs[i].Size.x, width);
                        height += Offset;
                    }

                    height += _childs[i].Size.y;
                }

                if (width == -1)
                    width = _childs[0].Size.x;

                return new Vector2(width, height + Margin*2);
            }

            height = -1;

            for (int i = 0; i < _childs.Count; i++)
            {
                if (i == 0)
                {
                    height = _childs[i].Size.y;
                }
                else
                {
                    height = Mathf.Max(_childs[i].Size.y, height);
                    width += Offset;
                }

                width += _childs[i].Size.x;
            }

            if (height == -1)
                height = _childs[0].Size.y;

            return new Vector2(width, height + Margin*2);
        }
    }
}
