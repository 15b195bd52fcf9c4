/*
 * Builds a dialog button that can charge a resource before its press goes through. Load sets the
 * color, click sound and icon from the Resource type, adds an icon and an optional counter as
 * child objects, then UpdateCost sizes and lays them out. InvokePress passes the press on only
 * when CheckResources approves: stars and money are deducted on success, a shortfall opens another
 * dialog, and a rewarded video forwards the press from its completion callback. The SortingOrder,
 * Layer and Color overrides keep the children in step with the button.
 */
using System;
using Alpha;
using UnityEngine;

public class DialogButton : KSlicedButton {

    public static readonly Vector2 SIZE = new Vector2(350, 76);
    public static readonly Vector2 BIG_SIZE = new Vector2(400, 100);
    public static readonly Vector2 SMALL_SIZE = new Vector2(228, 100);

    public enum Resource {
        None = 0,
        Money = 1,
        Stars = 2,
        RewardedVideo = 3,
    }

    /// <summary>
    /// The icon and counter exist only for resource types with an icon, hence the null checks. Load
    /// copies the order in effect when they are created, and later changes reach them through this
    /// setter.
    /// </summary>
    public override int SortingOrder {
        get { return base.SortingOrder; }
        set {
            base.SortingOrder = value;
            if(_icon != null) {
                _icon.SortingOrder = value;
            }
            if(_count != null) {
                _count.SortingOrder = value;
            }
        }
    }

    public override int Layer {
        get { return base.Layer; }
        set {
            base.Layer = value;
            if(_icon != null) {
                _icon.gameObject.layer = value;
            }
            if(_count != null) {
                _count.gameObject.layer = value;
            }
        }
    }

    /// <summary>
    /// Run instead of opening the black market when the player has too few stars (set inside the black market).
    /// </summary>
    public Action NotEnoughStartsAction;

    private Resource _currentResource;
    private KSprite _icon;
    private KText _count;
    private int _cost;

    /// <summary>
    /// Sets the base loaded flag up front, because the parameterless Load always throws and content
    /// comes only from Load(text, ...).
    /// </summary>
    private void Awake() {
        _isLoaded = true;
    }

    public override void Load() {
        throw new NotSupportedException("Loading DialogButton without parameters doesn't supported!");
    }

    public void Load(string text, DialogButton.Resource type = DialogButton.Resource.None, int count = -1, Color? color = null) {
        _currentResource = type;

        CollectionPath = "Atlases/Gameplay/Gameplay";
        NormalSpritePath = "Rect";
        FontPath = "Fonts/MyriadPro";
        FontSize = 30;
        Text = text;
        TextOffsetY = 3f;
        TextColor = Color.black;

        // An explicit color wins over the resource default, and None falls through to gray.
        if(color.HasValue) {
            NormalColor = color.Value;
        } else if(type == Resource.Stars) {
            NormalColor = Palette.ButtonsBlue;
        } else if(type == Resource.Money || type == Resource.RewardedVideo) {
            NormalColor = Palette.MoneyGreen;
        } else {
            NormalColor = Palette.ButtonsGray;
        }

        var iconColor = Color.white;

        // Stays empty for None, so no icon or counter is created below. None and RewardedVideo
        // keep whatever ClickSfx the base already has.
        var iconSprite = string.Empty;
        switch(type) {
            case Resource.Money:
                iconSprite = "MoneyIcon";
                ClickSfx = SoundManager.Instance.GetClip("Audio/SFX/ui_buy");
                break;
            case Resource.Stars:
                iconSprite = "CoinsIcon";
                ClickSfx = SoundManager.Instance.GetClip("Audio/SFX/ui_buy_star");
                break;
            case Resource.RewardedVideo:
                iconSprite = "AdsIcon";
                iconColor = Palette.VungleGreen;
                break;
        }

        base.Load();

        if(!string.IsNullOrEmpty(iconSprite)) {
            _icon = new GameObject("Icon").AddComponent<KSprite>();
            _icon.transform.parent = this.transform;
            _icon.SortingOrder = SortingOrder;
            _icon.gameObject.layer = Layer;
            _icon.Load("Atlases/Gameplay/Gameplay", iconSprite);
            _icon.Color = iconColor;

            // A counter needs both an icon and a count of at least 0, so the default of -1 leaves
            // the icon alone.
            if(count >= 0) {
                _count = new GameObject("Counter").AddComponent<KText>();
                _count.transform.parent = this.transform;
                _count.SortingOrder = SortingOrder;
                _count.Layer = Layer;
                _count.FontPath = "Fonts/Rodchenko";
                _count.FontSize = 45;
                _count.Color = Color.black;
                _count.Load();
            }
        }

        UpdateCost(count);
    }

    public void UpdateCost(int cost) {
        _cost = cost;

        Label.transform.localPosition = new Vector3(0, TextOffsetY, -2);
        var newSizeX = Label.Text == string.Empty ? 20 : Label.Size.x + 40;
        if(_icon != null) {
            newSizeX += _icon.Size.x + 10;
            _icon.transform.localPosition = new Vector3(0, 0, -0.1f);
            if(_count != null) {
                _count.Text = Help.FormatMoney(_cost);
                _count.transform.localPosition = new Vector3((_icon.Size.x - Label.Size.x) * 0.5f, -4.0f, -4);
                newSizeX += _count.Size.x + 10;
            }
            // Moves the icon left and the label right of their starting points. With a label of
            // 100, an icon of 40 and no counter, the icon moves -55 and the label +25, leaving
            // them about 80 apart.
            _icon.transform.Translate((Label.Size.x + (_count == null ? 0 : _count.Size.x)) * -0.5f - 5f, 0, 0);
            Label.transform.Translate((_icon.Size.x + (_count == null ? 0 : _count.Size.x)) * 0.5f + 5f, 0, 0);
        }

        // The width never drops below SIZE.x, and the height is always SIZE.y.
        Size = newSizeX > SIZE.x ? new Vector2(newSizeX, SIZE.y) : SIZE;
    }

    private bool CheckResources() {
        switch(_currentResource) {
            case Resource.Stars:
                var result = Player.RealPlayer.StarCoins >= _cost;
                if(!result) {
                    if(NotEnoughStartsAction != null) {
                        NotEnoughStartsAction();
                    } else {
                        SceneController.Instance.DialogsPool.ShowDialogImmediate(BlackMarketDialog.Create());
                    }
                } else {
                    Player.RealPlayer.StarCoins -= _cost;
                    GameSession.Current.CoinsSpend += _cost;
                }
                return result;
            case Resource.Money:
                var resultM = GameSession.Current.Money >= _cost;
                if(!resultM) {
                    // The multiplier is the shortfall in whole millions plus one, using integer
                    // division. With Money 300 and cost 2500000 it is 2499700 / 1000000 = 2, plus
                    // 1 = 3. That grant brings Money to 3000300, which covers the cost when the
                    // dialog returns Inaction.
                    int multiplier = ((GameSession.Current.Money - _cost) / -1000000) + 1;
                    SceneController.Instance.DialogsPool.ShowDialogImmediate(Dialogs.NoMoney(multiplier, (res) => {
                        if(res == DialogResult.Inaction) {
                            GameSession.Current.Money += 1000000 * multiplier;
                        }
                    }));
                } else {
                    GameSession.Current.Money -= _cost;
                    GameSession.Current.MoneySpend += _cost;
                }
                return resultM;
            // The synchronous press is always refused. It is replaced by base.InvokePress from the
            // ad callback, which skips this override and so does not check resources again.
            // Nothing happens when no video is available or the ad reports failure.
            case Resource.RewardedVideo:
                if(AdHelper.HasVideoAds) {
                    AdHelper.ShowVideoAds((result) => {
                        if(result) {
                            base.InvokePress();
                        }
                    });
                }
                return false;
            default:
                return true;
        }
    }

    public override void InvokePress() {
        if(CheckResources()) {
            base.InvokePress();
        }
    }

    /// <summary>
    /// Only alpha is passed to the children, so fading the button fades the icon and counter while
    /// keeping their own tints, such as the rewarded-video green.
    /// </summary>
    public override Color Color {
        get { return base.Color; }
        set {
            base.Color = value;

            if(_icon != null) {
                _icon.Color = new Color(_icon.Color.r, _icon.Color.g, _icon.Color.b, value.a);
            }
            if(_count != null) {
                _count.Color = new Color(_count.Color.r, _count.Color.g, _count.Color.b, value.a);
            }
        }
    }
}
