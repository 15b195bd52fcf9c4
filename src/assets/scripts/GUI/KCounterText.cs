/*
 * Text label showing an integer that either jumps to a value or counts toward it over about half a
 * second, formatted by Formatter when one is set.
 */
using UnityEngine;
using System;

[AddComponentMenu("K HUD/KCounterText")]
public class KCounterText : KText {
	private int _actualValue = 0;
	private int _currentValue;
	private int _startedValue;
	public Func<int, string> Formatter;
	private float _progress = 0f;
	
	public int Value {
		get {
			return _actualValue;
		}

		set {
			_actualValue = _currentValue = value;
			Text = Formatter == null ? value.ToString() : Formatter(value);
		}
	}

	/// <summary>
	/// Counting starts from the number currently shown, so a change made mid-count continues from
	/// there; going from 100 to 200 shows 150 after 0.25 s.
	/// </summary>
	public void ChangeValue(int value) {
		_progress = 1;
		_actualValue = value;
		_startedValue = _currentValue;
	}
	
	private void Update() {
		if (_progress <= 0) {
			return;
		}
		
		_progress -= Time.deltaTime * 2;
		
		if (_progress > 0.0) {
			// The cast truncates toward zero, and the final frame snaps to the exact target.
			_currentValue = _startedValue + (int) ((_actualValue - _startedValue) * (1 - _progress));
		} else {
			_currentValue = _actualValue;
		}
		

		Text = Formatter == null ? _currentValue.ToString() : Formatter(_currentValue);
	}
}
