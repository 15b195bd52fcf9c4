/*
 * Builds a row of reputation icons centred on this object, one for each faction whose entry in the
 * pattern is positive, then drops them in with random delays of up to half a second.
 */
using System;
using UnityEngine;

public class ReputationHint : UnityObject
{
	private System.Collections.Generic.List<ReputationIcon> _icons;

	public void Create(Region region, int[] repPattern)
	{
		_icons = new System.Collections.Generic.List<ReputationIcon>();
		for (var i = 0; i < region.Factions.Length; i++)
		{
			// repPattern is indexed like region.Factions, and zero or negative entries get no
			// icon.
			if (repPattern[i] <= 0) continue;

			var icon = new GameObject(i.ToString()).AddComponent<ReputationIcon>();
			icon.transform.parent = transform;
			icon.transform.localPosition = new Vector3(0, 0, 0);
			icon.Load(region.Factions[i], repPattern[i], i % 2 == 0);
			_icons.Add(icon);
		}

		if (_icons.Count == 0) return;

		if (_icons.Count == 2)
		{
			_icons[0].transform.Translate((_icons[1].Size.x + 1) * 0.5f, 0, 0);
			_icons[1].transform.Translate((_icons[0].Size.x + 1) * -0.5f, 0, 0);
		}
		else
		{
			// For example, three icons 90 wide put the first at (270 + 2 - 90) / 2 = 91, then 0
			// and -91, from right to left with 1-unit gaps. A single icon stays at 0.
			_icons[0].transform.Translate((_icons[0].Size.x * _icons.Count + _icons.Count - 1 - _icons[0].Size.x) * 0.5f, 0, 0.1f);

			for (var i = 1; i < _icons.Count; i++)
				_icons[i].transform.localPosition = new Vector3(_icons[i - 1].transform.localPosition.x -
							(_icons[i - 1].Size.x + _icons[i].Size.x) * 0.5f - 1, 0, 0);
		}

		AnimateIn();
	}

	private void AnimateIn()
	{
		for (var i = 0; i < _icons.Count; i++)
			Animations.DropDown(_icons[i], (float)(Help.Random.NextDouble() * 0.5));
	}
}
