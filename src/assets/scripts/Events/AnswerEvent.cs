/*
 * Event carrying an integer answer id for listeners registered on this exact type.
 */
using UnityEngine;

public class AnswerEvent : GameEvent {
	public int AnswerId;
	
	public AnswerEvent(int answerId) {
		AnswerId = answerId;
	}
}
