using Alpha;
using TouchScript.Gestures;
using UnityEngine;

/// <summary>
/// The brokers' gift for a long run of taps on their board: a box dropping onto the screen;
/// a tap on it sends its coins to the coins counter
/// </summary>
public class BrokerPresent : KSprite
{
    public const int COINS = 5;

    private bool _opened;

    private void Awake()
    {
        Load("Atlases/Gameplay/Gameplay", "Present");
        gameObject.layer = Dialog.LAYER;
        Layer = Dialog.LAYER;
        SortingOrder = 5;
        transform.position = new Vector3(Help.ScreenCenter.x, Help.TargetScreenMax.y + 100f, -20f);

        gameObject.AddComponent<BoxCollider2D>();
        TapGesture tap = gameObject.AddComponent<TapGesture>();
        tap.StateChanged += (sender, e) =>
        {
            if (tap.State == Gesture.GestureState.Ended)
                Open();
        };

        SoundManager.Instance.PlaySfx("Audio/SFX/click_shop");
        RunAction(new ActionEaseBounceOut(new ActionPositionTo(new Vector3(Help.ScreenCenter.x, Help.ScreenCenter.y, -20f), 1f)));
    }

    private void Open()
    {
        if (_opened)
            return;
        _opened = true;

        Vector3 target = Gameplay.Instance != null ? Gameplay.Instance.CoinsPosition : new Vector3(Help.ScreenCenter.x, Help.TargetScreenMax.y, -20f);
        MoneyPuff.Show(MoneyPuff.Types.Coins, COINS, transform.position, target, 0f,
            () => { Player.RealPlayer.StarCoins += COINS; }, Dialog.LAYER);

        RunAction(new ActionSequence(
            new ActionScaleTo(0f, 0.3f),
            new ActionCallFunc(t => Destroy(gameObject))));
    }
}
