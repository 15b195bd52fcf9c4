/*
 * Drives a board button that shows how many consul uses remain. Awake finds the label, button and
 * counter sprite, subscribes to two game events and shows the player's count, with + in place of
 * zero or less. Change events update the number and disable the button at zero. State events
 * switch the button between broker and consul looks, and OnDestroy removes both listeners.
 */
using UnityEngine;

public class ConsulUpdater : MonoBehaviour
{
	KText _text;
	CounterButton _button;

	KSprite _counter;

	private void Awake()
	{
		_text = gameObject.GetComponentInChildren<KText>();
		_button = gameObject.GetComponent<CounterButton>();
		_counter = gameObject.GetComponentInChildren<KSprite>();

		Events.Instance.AddListener<ConsulChangedEvent>(OnConsulChangedEvent);
		Events.Instance.AddListener<ConsulStateEvent>(OnConsulLockEvent);

		_text.Text = Alpha.Player.RealPlayer.Consul <= 0 ? "+" : Alpha.Player.RealPlayer.Consul.ToString();
	}
	public void OnDestroy()
	{
		Events.Instance.RemoveListener<ConsulChangedEvent>(OnConsulChangedEvent);
		Events.Instance.RemoveListener<ConsulStateEvent>(OnConsulLockEvent);
	}
	private void OnConsulChangedEvent(ConsulChangedEvent e)
	{
		_text.Text = e.Left.ToString();
		// At zero or below the number is overwritten with + and the button is disabled, which
		// matches the display Awake sets up.
		if (e.Left <= 0)
		{
			_button.State = KButton.States.Disabled;
			_text.Text = "+";
		}
	}
	private void OnConsulLockEvent(ConsulStateEvent e)
	{
		// A hidden button is restyled at once. A visible one is flipped, and the same restyle runs
		// as the callback passed to VerticalFlip.
		if (_button.Hided)
		{
			if (e.IsBrokersBoard)
			{
				_button.NormalSpritePath = "BrokerButton";
				// The counter sprite is hidden on the brokers board and shown again for the consul
				// look.
				_counter.gameObject.SetActive(false);
				_button.State = e.State;
			}
			else
			{
				_button.NormalSpritePath = "ConsulButton";
				_counter.gameObject.SetActive(true);
				_button.State = e.State;
			}
		}

		else
		{
			if (e.IsBrokersBoard)
			{
				// The lambda captures e, so the state applied later is the one from this event.
				System.Action action = () =>
				{
					_button.NormalSpritePath = "BrokerButton";
					_counter.gameObject.SetActive(false);
					_button.State = e.State;
				};
				Animations.VerticalFlip(_button, delay: 0f, action: action);
			}
			else
			{
				System.Action action = () =>
				{
					_button.NormalSpritePath = "ConsulButton";
					_counter.gameObject.SetActive(true);
					_button.State = e.State;
				};
				Animations.VerticalFlip(_button, delay: 0f, action: action);
			}
		}
	}
}

public class ConsulChangedEvent : GameEvent
{
	public int Left;

	public ConsulChangedEvent(int left)
	{
		Left = left;
	}
}

public class ConsulStateEvent : GameEvent
{
	public bool IsBrokersBoard;
	public KButton.States State;

	public ConsulStateEvent(bool isBrokersBoard, KButton.States state)
	{
		IsBrokersBoard = isBrokersBoard;
		State = state;
	}
}
