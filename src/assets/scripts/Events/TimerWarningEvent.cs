/*
 * Event carrying a seconds-left count for listeners registered on this exact type.
 */
using UnityEngine;

public class TimerWarningEvent : GameEvent {
	public int SecondsLeft;
	
	public TimerWarningEvent(int secondsLeft) {
		SecondsLeft = secondsLeft;
	}
}
