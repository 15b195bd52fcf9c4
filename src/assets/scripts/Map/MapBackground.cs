/*
 * On each Changed event of the parent MapContent, scales and places the background so it covers
 * the view rect.
 */
using Alpha;
using UnityEngine;

public class MapBackground : MapObject
{
	private MapContent _map;
	public bool LockInViewRect = true;


	#region MonoBehaviour
	private void Awake()
	{
		if (_map == null)
		{
			_map = GetComponentInParent<MapContent>();
		}

		_map.Changed += content =>
		{
			var r = content.GetViewRect();

			var scale = 1f;
			
			// Scale is the larger view/content ratio and is never below 1; content 1000x500 seen
			// through an 800x600 view gives 1.2.
			if (r.size.y > _map.ContentSize.y)
			{
				scale = r.size.y / _map.ContentSize.y;
			}

			if (r.size.x > _map.ContentSize.x)
			{
				scale = Mathf.Max(scale, r.size.x / _map.ContentSize.x);
			}

			var pos = transform.localPosition;

			// Centers the scaled background on the content: a height of 500 at scale 1.2 gives y =
			// -50.
			pos.x = _map.ContentSize.x * 0.5f * (1f - scale);
			pos.y = _map.ContentSize.y * 0.5f * (1f - scale);

			// Shifts the background so that neither edge ends up inside the view rect.
			if (LockInViewRect)
			{
				var size = _map.ContentSize * scale;

				if (pos.y > r.position.y)
				{
					pos.y = r.position.y;
				}
				else if ((pos.y + size.y) < (r.position.y + r.size.y))
				{
					pos.y = r.position.y + r.size.y - size.y;
				}

				if (pos.x > r.position.x)
				{
					pos.x = r.position.x;
				}
				else if ((pos.x + size.x) < (r.position.x + r.size.x))
				{
					pos.x = r.position.x + r.size.x - size.x;
				}
			}
			
			transform.localPosition = pos;
			transform.localScale = new Vector3(scale, scale, 1f);
		};
	}
	#endregion
}
