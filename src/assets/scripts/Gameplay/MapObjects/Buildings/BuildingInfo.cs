/*
 * Shows one building parameter as a sprite icon with a left-aligned text label to its right, such
 * as a money amount or a counted noun. Load(parameter, counter) creates both children and must run
 * before UpdateView or Size, which read them. The SortingOrder and Layer setters pass their value
 * on to the children once those exist.
 */
using System;
using UnityEngine;

public class BuildingInfo : KGUI
{
    const float MARGIN = 10;
    KSprite _icon;
    KText _label;

    public override int SortingOrder
    {
        get { return base.SortingOrder; }
        set
        {
            base.SortingOrder = value;
            if (_icon != null)
            {
                _icon.SortingOrder = value;
            }
            if (_label != null)
            {
                _label.SortingOrder = value;
            }
        }
    }

    public override int Layer
    {
        get { return base.Layer; }
        set
        {
            // Writes the layer to this object directly instead of through the base setter, then
            // copies it to the children.
            gameObject.layer = value;
            if (_icon != null)
            {
                _icon.gameObject.layer = value;
            }
            if (_label != null)
            {
                _label.gameObject.layer = value;
            }
        }
    }

    public override void Load()
    {
        throw new NotImplementedException("Loading BuildingInfo without parameters doesn't supported!");
    }

    public void Load(BuildingParam parameter, int counter)
    {
        string pName = GetName(parameter);

        _icon = new GameObject("Icon").AddComponent<KSprite>();
        _icon.transform.parent = gameObject.transform;
        _icon.gameObject.layer = gameObject.layer;
        _icon.SortingOrder = SortingOrder;
        _icon.Load("Atlases/Gameplay/Gameplay", "Buildings" + pName);
        // The icon is shifted right by half its width, and the label starts MARGIN past the icon's
        // full width, which matches the width that Size reports.
        _icon.transform.localPosition = new Vector3(_icon.Size.x * 0.5f, 0f, 0f);

        _label = new GameObject("Label").AddComponent<KText>();
        _label.transform.parent = transform;
        _label.gameObject.layer = gameObject.layer;
        _label.SortingOrder = SortingOrder;
        _label.HorizontalAlignment = TextLabel.HorizontalAlignment.Left;
        _label.FontSize = 36;
        _label.FontPath = "Fonts/MyriadPro";
        _label.Color = Color.black;
        _label.Load();
        _label.transform.localPosition = new Vector3(_icon.Size.x + MARGIN, 0f, 0f);
        UpdateView(parameter, counter);
        base.Load();
    }

    public void UpdateView(BuildingParam parameter, int counter)
    {
        string pName = GetName(parameter);

        _icon.SpriteName = "Buildings" + pName;
        // Money amounts below 50000 get a trailing percent sign; other parameters show the count
        // followed by the localized numeral form looked up under Building.<name>, for example
        // Building.Jail.
        if (parameter == BuildingParam.Money)
        {
            _label.Text = Help.FormatMoney(counter);
            if (counter < 50000)
            {
                _label.Text += " %";
            }
        }
        else
        {
            _label.Text = string.Format("{0} {1}", counter, LangLibrary.GetNumeral(counter, string.Format("Building.{0}", pName)));
        }
    }

    string GetName(BuildingParam parameter)
    {
        // Unlisted parameters yield an empty name; Reputation and Time use the sprite and key
        // names Cross and Turn.
        string str = string.Empty;
        switch (parameter)
        {
            case BuildingParam.Jail:
                str = "Jail";
                break;
            case BuildingParam.Money:
                str = "Money";
                break;
            case BuildingParam.Reputation:
                str = "Cross";
                break;
            case BuildingParam.Time:
                str = "Turn";
                break;
        }
        return str;
    }

    public override Vector2 Size
    {
        get
        {
            // Width is label plus icon plus MARGIN, and height is the taller of the two; both
            // children are null until Load(parameter, counter) has run.
            return new Vector2(_label.Size.x + _icon.Size.x + MARGIN, Mathf.Max(_icon.Size.y, _label.Size.y));
        }
        set
        {
            throw new NotSupportedException("You can not set the size of BuildingInfo!");
        }
    }
}
