/*
 * Shows the current session's turn count in a child KText label: it is set from
 * GameSession.Current in Start and then replaced by the count in each TurnsChangedEvent.
 */
using UnityEngine;

public class TurnsUpdater : MonoBehaviour
{
	private KText _text;

	private void Start()
	{
		_text = gameObject.GetComponentInChildren<KText>();

		Events.Instance.AddListener<TurnsChangedEvent>(OnTurnsChangedEvent);

		_text.Text = GameSession.Current.Turns.ToString();
	}
	public void OnDestroy()
	{
		Events.Instance.RemoveListener<TurnsChangedEvent>(OnTurnsChangedEvent);
	}
	private void OnTurnsChangedEvent(TurnsChangedEvent e)
	{
		_text.Text = e.Turns.ToString();
	}
}

public class TurnsChangedEvent : GameEvent
{ 
	public int Turns;

	public TurnsChangedEvent(int turns)
	{
		Turns = turns;
	}
}
