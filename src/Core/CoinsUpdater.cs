/*
 * Keeps a coin label in sync with the player's star coins. Start shows the current amount through
 * a custom formatter, and each CoinsChangedEvent animates the label to the new value and bubbles
 * the parent Counter.
 */
using UnityEngine;

public class CoinsUpdater : MonoBehaviour
{
	private const int LIMIT = 10000;
	private const int SHORTER = 1000;

	private KCounterText _text;
	private Counter _counter;

	private void Start()
	{
		_text = gameObject.GetComponentInChildren<KCounterText>();
		_counter = gameObject.GetComponentInParent<Counter>();

		Events.Instance.AddListener<CoinsChangedEvent>(OnCoinsChangedEvent);

		_text.Formatter = Formatter;
		_text.Value = Alpha.Player.RealPlayer.StarCoins;
	}
	public void OnDestroy()
	{
		Events.Instance.RemoveListener<CoinsChangedEvent>(OnCoinsChangedEvent);
	}
	private void OnCoinsChangedEvent(CoinsChangedEvent e)
	{
		_text.ChangeValue(e.Coins);
		_counter.StopAllActions();
		Animations.Bubble(_counter);
	}
	/// <summary>
	/// Amounts from LIMIT up are shown in thousands, truncated by integer division: 12345 gives 12
	/// and prints as "12K", while 9999 prints in full.
	/// </summary>
	private string Formatter(int value)
	{
		if (value >= LIMIT)
		{
			return (value / SHORTER).ToString("N0", Help.MoneyFormat) + "K";
		}

		return value.ToString("N0", Help.MoneyFormat);
	}
}

public class CoinsChangedEvent : GameEvent
{ 
	public int Coins;

	public CoinsChangedEvent(int coins)
	{
		Coins = coins;
	}
}
