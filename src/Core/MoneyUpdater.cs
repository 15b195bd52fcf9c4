/*
 * Keeps an on-screen money counter in step with the game session. On Start it takes the child
 * KCounterText, installs the formatter and shows the current money. It then passes each
 * MoneyChangedEvent amount to the label's ChangeValue until OnDestroy removes the listener.
 */
using UnityEngine;

public class MoneyUpdater : MonoBehaviour 
{
	private const int LIMIT = 100000000; //100KK
	private const int SHORTER = 1000000;

	private KCounterText _text;
	
	private void Start() 
	{
		_text = gameObject.GetComponentInChildren<KCounterText>();

		Events.Instance.AddListener<MoneyChangedEvent>(OnMoneyChangedEvent);

		_text.Formatter = Formatter;
		_text.Value = GameSession.Current.Money;
	}
	public void OnDestroy()
	{
		Events.Instance.RemoveListener<MoneyChangedEvent>(OnMoneyChangedEvent);
	}
	private void OnMoneyChangedEvent(MoneyChangedEvent e)
	{
		_text.ChangeValue(e.Money);
	}
	private string Formatter(int value)
	{
		// Large amounts are shortened by integer division. For example, 123456789 is at least
		// LIMIT, so it divides by SHORTER to 123, drops the remainder, and shows with the KK
		// suffix.
		if (value >= LIMIT)
		{
			return (value / SHORTER).ToString("N0", Help.MoneyFormat) + "KK";
		}

		return value.ToString("N0", Help.MoneyFormat);
	}
}

public class MoneyChangedEvent : GameEvent
{ 
	public int Money;

	public MoneyChangedEvent(int money)
	{
		Money = money;
	}
}
