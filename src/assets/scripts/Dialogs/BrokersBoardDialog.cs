/*
 * Shows a modal offer to upgrade the broker level: a titled panel compares current income and
 * capacity with the next level's values and shows the upgrade price. Show creates and lays out the
 * dialog from two level records and attaches the caller's close handler. Pressing upgrade closes
 * with a positive result, while the close button closes with the default answer; any upgrade work
 * is left to the close handler.
 */
using UnityEngine;

public class BrokersBoardDialog : BaseAnimationDialog
{
    public const int TOP_BOTTON_MARGIN = 20;
    public const int LEFT_RIGHT_MARGIN = 16;

    private KSlicedSprite _back;
    private KSlicedSprite _innerBack;
    private KText _title;
    private KSprite _circle;
    private KText _currentLvl;
    private KText _stats;
    private KText _nextStats;
    private DialogButton _upgradeButton;
    private KSpriteButton _closeButton;

    /// <summary>
    /// The dialog's size is the fixed 560 by 560 background.
    /// </summary>
    public override Vector2 Size
    {
        get { return _back.Size; }
    }

    public static BrokersBoardDialog Show(BrokersBoard.Level current, BrokersBoard.Level next, DialogHandler onClose)
    {
        var dialog = new GameObject("UpgradeBrokersBoard").AddComponent<BrokersBoardDialog>();
        dialog.Load(current, next);
        // A null handler is skipped, so the dialog still closes but nobody is notified.
        if(onClose != null)
            dialog.OnCloseHandler += onClose;
        return dialog;
    }

    void Load(BrokersBoard.Level current, BrokersBoard.Level next)
    {
        gameObject.layer = Dialog.LAYER;

        _back = new GameObject("Back").AddComponent<KSlicedSprite>();
        _back.transform.parent = transform;
        _back.transform.localPosition = new Vector3(0, 0, 0);
        _back.gameObject.layer = Dialog.LAYER;
        _back.Load("Atlases/Gameplay/Gameplay", "DialogBack");
        _back.SetBorder(0.5f, 0.5f, 0.5f, 0.5f);
        _back.Size = new Vector2(560, 560);

        _title = new GameObject("Title").AddComponent<KText>();
        _title.transform.parent = _back.transform;
        _title.transform.position = new Vector3(0, 172, -1);
        _title.Layer = Dialog.LAYER;
        _title.FontPath = "Fonts/Rodchenko";
        _title.FontSize = 26;
        _title.Color = Palette.AlmostBlack;
        // The title shows BrokerLevel + 2, one more than the circle's BrokerLevel + 1: at
        // BrokerLevel 0 the circle reads 1 and the title reads 2, the level being offered.
        _title.Text = string.Format("{0} {1}", LangLibrary.GetText("Broker.UpgradeTitle"), Alpha.Player.RealPlayer.BrokerLevel + 2 );
        _title.Load();

        KSprite iconTitle = new GameObject("TitleIcon").AddComponent<KSprite>();
        iconTitle.transform.parent = _title.transform.parent;
        iconTitle.Layer = _title.Layer;
        iconTitle.Load("Atlases/Gameplay/Gameplay", "BrokerUpgrade");
        // The icon is placed 10 units left of the title's left edge, then the title is moved right
        // by half the icon width plus 10, so icon and text together sit near the center.
        Vector3 pos = _title.transform.localPosition + new Vector3(_title.Size.x * -0.5f - 10, 6, 0);
        pos.z = -0.1f;
        iconTitle.transform.localPosition = pos;
        _title.transform.Translate(iconTitle.Size.x * 0.5f + 10, 0, 0);
        
        _innerBack = new GameObject("InnerBack").AddComponent<KSlicedSprite>();
        _innerBack.transform.parent = _back.transform;
        _innerBack.transform.localPosition = new Vector3(0, 18, -0.01f);
        _innerBack.gameObject.layer = Dialog.LAYER;
        _innerBack.Load("Atlases/Gameplay/Gameplay", "BrokerUpgradeBack");
        _innerBack.SetBorder(0.5f, 0.5f, 0.5f, 0.5f);
        _innerBack.Size = new Vector2(475, 140);

        _circle = new GameObject("LevelBack").AddComponent<KSprite>();
        _circle.transform.parent = _innerBack.transform;
        _circle.Layer = Dialog.LAYER;
        _circle.transform.localPosition = new Vector3(0, 70, -0.01f);
        _circle.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
        _circle.Color = Palette.Red;
        _circle.Load("Atlases/Gameplay/Gameplay", "Round");

        _currentLvl = new GameObject("Text").AddComponent<KText>();
        _currentLvl.transform.parent = _circle.transform;
        _currentLvl.transform.localPosition = new Vector3(0, -3, -1);
        _currentLvl.Layer = Dialog.LAYER;
        _currentLvl.FontPath = "Fonts/Rodchenko";
        _currentLvl.FontSize = 30;
        _currentLvl.Color = Color.white;
        _currentLvl.Text = (Alpha.Player.RealPlayer.BrokerLevel + 1).ToString();
        _currentLvl.Load();

        _stats = new GameObject("Stats").AddComponent<KText>();
        _stats.transform.parent = _innerBack.transform;
        _stats.Layer = Dialog.LAYER;
        _stats.transform.localPosition = new Vector3(-217, -10, -2);
        _stats.FontPath = "Fonts/MyriadPro";
        _stats.FontSize = 27;
        // Current values use a localized format string, while the next values beside them only
        // list the same two numbers in green, one per line.
        _stats.Text = string.Format(LangLibrary.GetText("Broker.Stats"), current.Income, Help.FormatMoney(current.Capacity));
        _stats.Color = Palette.AlmostBlack;
        _stats.HorizontalAlignment = TextLabel.HorizontalAlignment.Left;
        _stats.Load();

        _nextStats = new GameObject("NewStats").AddComponent<KText>();
        _nextStats.transform.parent = _innerBack.transform;
        _nextStats.Layer = Dialog.LAYER;
        _nextStats.transform.localPosition = new Vector3(90, -10, -2);
        _nextStats.FontPath = "Fonts/MyriadPro";
        _nextStats.FontSize = 27;
        _nextStats.Text = string.Format("{0}\n{1}", next.Income, Help.FormatMoney(next.Capacity));
        _nextStats.Color = Palette.MoneyGreen;
        _nextStats.HorizontalAlignment = TextLabel.HorizontalAlignment.Left;
        _nextStats.Load();

        KSprite iconIncome = new GameObject("IncomeIcon").AddComponent<KSprite>();
        iconIncome.transform.parent = _nextStats.transform.parent;
        Vector3 position = _nextStats.transform.localPosition + new Vector3(-15, 15, 0);
        position.z = -0.1f;
        iconIncome.transform.localPosition = position;
        iconIncome.Layer = _nextStats.Layer;
        iconIncome.Load("Atlases/Gameplay/Gameplay", "BrokerUpgradeParameter");

        KSprite iconCaracity = new GameObject("CaracityIcon").AddComponent<KSprite>();
        iconCaracity.transform.parent = iconIncome.transform.parent;
        // The capacity icon sits 32 units below the income icon, lining up with the second line of
        // the next-level stats.
        iconCaracity.transform.localPosition = iconIncome.transform.localPosition + new Vector3(0, -32, 0);
        iconCaracity.Layer = iconIncome.Layer;
        iconCaracity.Load("Atlases/Gameplay/Gameplay", "BrokerUpgradeParameter");

        _upgradeButton = new GameObject("Yes").AddComponent<DialogButton>();
        _upgradeButton.transform.parent = _back.transform;
        _upgradeButton.Layer = Dialog.LAYER;
        _upgradeButton.transform.localPosition = new Vector3(0, -142f, -0.01f);
        _upgradeButton.OnPressed += delegate
        {
            OnCloseHandler(DialogResult.Positive);
        };
        // The button shows the money cost stored on the current level, not on the next one.
        _upgradeButton.Load(string.Empty, DialogButton.Resource.Money, current.Upgrade);

        _closeButton = new GameObject("CloseButton").AddComponent<KSpriteButton>();
        _closeButton.transform.parent = _back.transform;
        _closeButton.transform.localPosition = new Vector3(226, 222, -0.01f);
        _closeButton.gameObject.layer = Dialog.LAYER;
        _closeButton.CollectionPath = "Atlases/Gameplay/Gameplay";
        _closeButton.NormalSpritePath = "CloseButton";
        _closeButton.NormalColor = Palette.Gray;
        _closeButton.Load();
        _closeButton.OnPressed += delegate
        {
            OnCloseHandler(DefaultCloseAnswer);
        };
    }
}
