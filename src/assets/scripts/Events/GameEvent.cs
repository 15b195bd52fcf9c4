/*
 * Base type for every event passed through Events; it carries no data.
 */
using UnityEngine;

public class GameEvent {
	public GameEvent() {
	}
}
