/*
 * Builds a building dialog that either shows information with an OK button or offers an upgrade
 * paid with money or stars. Load fills a vertical stack panel with the title, icon, hint, optional
 * profit text and buttons, sorts it, sizes the background to the result, then places the level and
 * info boxes beside the icon by hand, since they are not panel children. Both upgrade buttons call
 * OnUpgradePressed, which raises the building's level and either closes the dialog at level 10 or
 * flips each changed element in turn to show the new values. Touch input stays off from the press
 * until the last flip's callback.
 */
using UnityEngine;

public class BuildingUpgradeDialog : BaseAnimationDialog
{
    // =============================================
    // Private fields
    // =============================================

    private KSlicedSprite _back = null;
    private StackPanel _panel = null;

    private KText _title = null;

    private KSprite _icon = null;

    private KSlicedSprite _levelBack = null;
    private SimpleCounter _level = null;

    private KSlicedSprite _infoBack = null;
    private BuildingInfo _info = null;

    private KText _hint = null;
    private KText _profit = null;

    private DialogButton _upgradeForMoney = null;
    private DialogButton _upgradeForStars = null;

    private KSpriteButton _closeButton = null;
    
    /// <summary>
    /// Shared by Load, OnUpgradePressed and UpdateView; the dialog changes this building's Level
    /// directly.
    /// </summary>
    private Building _building = null;
    

    // =============================================
    // Public static methods
    // =============================================

    public static BuildingUpgradeDialog Show(Building building, bool upgrade, DialogHandler onClose)
    {
        GameObject go = new GameObject(building.KeyName);
        BuildingUpgradeDialog dialog = go.AddComponent<BuildingUpgradeDialog>();
        // The close handler is attached before Load, so it is already in place when the buttons
        // are wired up.
        dialog.OnCloseHandler += onClose;
        dialog.Load(building, upgrade);

        return dialog;
    }


    // =============================================
    // Private methods
    // =============================================

    private void Load(Building building, bool upgrade)
    {
        _building = building;

        gameObject.layer = Dialog.LAYER;

        #region Dialog elements


        // Shared width for the background, the two info boxes, the icon shift and the close
        // button.
        float width = Help.ScreenSize.x * 0.9f;

        #region Back

        _back = new GameObject("Back").AddComponent<KSlicedSprite>();
        _back.transform.parent = this.transform;
        _back.gameObject.layer = Dialog.LAYER;
        _back.SortingOrder = 1;
        _back.Load("Atlases/Gameplay/Gameplay", "DialogBack");
        _back.SetBorder(0.5f, 0.5f, 0.5f, 0.5f);

        #endregion

        #region Panel

        _panel = new GameObject("Panel").AddComponent<StackPanel>();

        // The panel is a child of the background, so everything it stacks moves with the
        // background.
        _panel.transform.parent = _back.transform;
        _panel.transform.localPosition = new Vector3(0f, -10f, -0.1f);

        _panel.Layer = Dialog.LAYER;
        _panel.SortingOrder = 1;

        _panel.Margin = 30;
        _panel.Offset = 50;
        _panel.ZOffset = -0.02f;

        _panel.Load();

        #endregion

        #region Title

        _title = new GameObject("Title").AddComponent<KText>();

        _title.FontPath = "Fonts/Rodchenko";
        _title.FontSize = 36;
        _title.Color = Palette.AlmostBlack;

        _title.Text = LangLibrary.GetText(_building.KeyName + ".Title").ToLower();
        _title.Load();

        _panel.AddChild(_title);

        #endregion


        #region Icon

        _icon = new GameObject("Icon").AddComponent<KSprite>();
        _icon.Load("Atlases/Gameplay/Gameplay", _building.KeyName + "Upgrade");

        _panel.AddChild(_icon);

        #endregion

        #region Level

        _levelBack = new GameObject("LevelBack").AddComponent<KSlicedSprite>();
        // Parented to the background rather than added to the panel, so Sort does not stack it; it
        // is positioned after sorting.
        _levelBack.transform.parent = _back.transform;

        _levelBack.Layer = Dialog.LAYER;
        _levelBack.SortingOrder = 1;

        _levelBack.Load("Atlases/Gameplay/Gameplay", "DialogHint");
        _levelBack.SetBorder(0.5f, 0.5f, 0.5f, 0.5f);
        // Example: width 720 and icon width 200 give 720 - 200 - 32 - 80 = 408; the height is half
        // the icon's plus 1, so the two boxes stacked together cover the icon's height.
        _levelBack.Size = new Vector2(width - _icon.Size.x - 2 * 16 - 80, _icon.Size.y * 0.5f + 1);

        _level = new GameObject("Level").AddComponent<SimpleCounter>();
        _level.transform.parent = _levelBack.transform;

        _level.Layer = Dialog.LAYER;
        _level.SortingOrder = 1;

        _level.transform.localPosition = new Vector3(15 - _levelBack.Size.x / 2, 0f, -0.1f);
        _level.Load(_building.Level, LangLibrary.GetText("Building.Level"), false);

        #endregion

        #region Info

        _infoBack = new GameObject("InfoBack").AddComponent<KSlicedSprite>();
        _infoBack.transform.parent = _back.transform;

        _infoBack.Layer = Dialog.LAYER;
        _infoBack.SortingOrder = 1;

        _infoBack.Load("Atlases/Gameplay/Gameplay", "DialogHint");
        _infoBack.SetBorder(0.5f, 0.5f, 0.5f, 0.5f);
        _infoBack.Size = new Vector2(width - _icon.Size.x - 2 * 16 - 80, _icon.Size.y * 0.5f + 1);
        int paramsCount;
        string fullInfo;
        _info = new GameObject("Info").AddComponent<BuildingInfo>();
        _info.transform.parent = _infoBack.transform;

        _info.Layer = Dialog.LAYER;
        _info.SortingOrder = 1;

        _info.transform.localPosition = new Vector3(15 - _infoBack.Size.x / 2, 0f, -0.1f);
        // GetInfo also returns fullInfo through an out parameter, which the profit text reuses in
        // upgrade mode.
        _info.Load(_building.GetInfo(out paramsCount, out fullInfo), paramsCount);

        #endregion

        #region Hint

        _hint = new GameObject("Hint").AddComponent<KText>();

        _hint.MaxWidth = width * 0.85f;

        _hint.FontPath = "Fonts/MyriadPro";
        _hint.FontSize = 30;
        _hint.Color = Palette.SoftGray;

        _hint.Text = LangLibrary.GetText(_building.KeyName + ".Hint");
        _hint.Load();

        _panel.AddChild(_hint);

        #endregion

        #region Profit

        if (upgrade)
        {
            _profit = new GameObject("Profit").AddComponent<KText>();

            _profit.MaxWidth = Help.ScreenSize.x * 0.8f;

            _profit.FontPath = "Fonts/MyriadPro";
            _profit.FontSize = 30;
            _profit.Color = Palette.MoneyGreen;

            _profit.Text = fullInfo;
            _profit.Load();

            _panel.AddChild(_profit);
        }

        #endregion

        #region Buttons

        if (upgrade)
        {
            _upgradeForMoney = new GameObject("UpgradeForMoney").AddComponent<DialogButton>();
            _upgradeForMoney.Load(LangLibrary.GetText("Building.Upgrade"), DialogButton.Resource.Money, _building.UpgradeMoneyCost);
            _upgradeForMoney.OnPressed += OnUpgradePressed;

            _panel.AddChild(_upgradeForMoney);

            _upgradeForStars = new GameObject("UpgradeForStars").AddComponent<DialogButton>();
            _upgradeForStars.Load(LangLibrary.GetText("Building.Upgrade"), DialogButton.Resource.Stars, _building.UpgradeStarsCost);
            // The stars button copies the money button's width so the two match.
            _upgradeForStars.Size = new Vector2(_upgradeForMoney.Size.x, DialogButton.SIZE.y);
            _upgradeForStars.OnPressed += OnUpgradePressed;
        }
        else
        {
            _upgradeForStars = new GameObject("Ok").AddComponent<DialogButton>();
            _upgradeForStars.Load(LangLibrary.GetText("ok"), DialogButton.Resource.None, -1, Palette.MoneyGreen);
            _upgradeForStars.DisabledColor = Palette.MoneyGreen;
            _upgradeForStars.OnPressed += (sender, e) => { InvokeClosing(DialogResult.Negative); };
        }

        // In both modes _upgradeForStars holds the last button, either the stars upgrade or OK,
        // and it goes to the bottom of the panel.
        _panel.AddChild(_upgradeForStars);

        #endregion

        #endregion

        #region Positioning

        // Sort has to run first, because the background height is the sorted panel height plus 40.
        _panel.Sort();

        _back.Size = new Vector2(width, _panel.Size.y + 40);

        // Example: an icon 200 wide in a 720 wide dialog moves by (200 - 720) / 2 + 56 = -204,
        // leaving its left edge 56 units inside the background.
        _icon.transform.Translate((_icon.Size.x - width) / 2 + 16 + 40, 0f, 0f);

        // The x offset (408 + 200) / 2 = 304 puts the box's left edge at the icon's right edge;
        // the level box sits above the icon's center and the info box below it.
        _levelBack.transform.position = _icon.transform.position + new Vector3((_levelBack.Size.x + _icon.Size.x) * 0.5f, _levelBack.Size.y * 0.5f - 1, -0.1f);
        _infoBack.transform.position = _icon.transform.position + new Vector3((_infoBack.Size.x + _icon.Size.x) * 0.5f, _infoBack.Size.y * -0.5f, -0.1f);

        _upgradeForStars.transform.Translate(0f, 20, 0f);

        if (!upgrade)
            _hint.transform.Translate(0f, 10, 0f);

        #endregion

        #region Close button

        _closeButton = new GameObject("CloseButton").AddComponent<KSpriteButton>();

        _closeButton.transform.parent = _back.transform;
        _closeButton.gameObject.layer = Dialog.LAYER;
        _closeButton.SortingOrder = 1;

        _closeButton.CollectionPath = "Atlases/Gameplay/Gameplay";
        _closeButton.NormalSpritePath = "CloseButton";
        _closeButton.NormalColor = Palette.Gray;

        _closeButton.Load();

        // The button is placed from the panel height rather than the background height.
        _closeButton.transform.localPosition = new Vector3(width / 2 - 25 - _closeButton.Size.x, _panel.Size.y / 2 - 10 - _closeButton.Size.y, -0.1f);

        _closeButton.OnPressed += (sender, e) => { OnCloseHandler(DefaultCloseAnswer); };

        #endregion
    }

    private void OnUpgradePressed(object sender, System.EventArgs e)
    {
        // Touch stays off during the flips; it is turned back on only by UpdateView's final
        // callback, and the level 10 path closes instead.
        Alpha.SceneController.Instance.TouchEnabled = false;

        // The level is raised before UpdateView calls GetInfo and reads the costs, so the
        // refreshed view shows the new level's values.
        _building.Level++;

        SoundManager.Instance.PlaySfx("Audio/SFX/sound_construction", true);

        AnalyticsHelper.Instance.LogBuildingUpgradeEvent(_building);

        // Levels below 10 stay open and refresh; reaching 10 closes the dialog with a positive
        // result.
        if (_building.Level < 10)
        {
            UpdateView(() => { Alpha.SceneController.Instance.TouchEnabled = true; }); 
        }
        else
            InvokeClosing(DialogResult.Positive);
    }

    private void UpdateView(System.Action callback)
    {
        int paramsCount;
        string fullInfo;
        // Each `time += 0.1f` staggers the flips, at 0.1, 0.2, 0.3, 0.4 and 0.5.
        float time = 0f;
        var value = _building.GetInfo(out paramsCount, out fullInfo);
        Animations.HorizontalFlip(_upgradeForMoney, time += 0.1f, () => { _upgradeForMoney.UpdateCost(_building.UpgradeMoneyCost); }, null);
        Animations.HorizontalFlip(_upgradeForStars, time += 0.1f, () =>
        {
            _upgradeForStars.UpdateCost(_building.UpgradeStarsCost);
            _upgradeForStars.Size = new Vector2(_upgradeForMoney.Size.x, DialogButton.SIZE.y);
        }, null);
        // _profit exists here because only upgrade mode creates it and connects this path.
        Animations.HorizontalFlip(_profit, time += 0.1f, () => { _profit.Text = fullInfo; }, null);
        Animations.HorizontalFlip(_infoBack, time += 0.1f, () => { _info.UpdateView(value, paramsCount); }, null);
        // The callback goes only to the last flip, the level counter.
        Animations.HorizontalFlip(_levelBack, time += 0.1f, () => { _level.UpdateCounter(_building.Level); }, callback);
    }
}
