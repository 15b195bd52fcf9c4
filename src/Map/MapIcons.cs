/*
 * Cycles through the active region hazard icons one at a time. SetIcons takes a flag set, creates
 * a prefab instance for each set flag that has none, and destroys instances whose flag is cleared.
 * ShowNextFx runs the next icon with itself as the callback, so each finished icon starts the next
 * one; the chain stops when no icons remain.
 */
using UnityEngine;

public class MapIcons : MapObject
{
	// Private Fields ----------------------------------------
	private MapRegionIcons _icons = 0;
	private bool _inAction = false;

	/// Three elements:
	/// [0] = War,
	/// [1] = Cataclysm,
	/// [2] = Plague
	private IMapIcon[] _items = new IMapIcon[3];

	private int _currentIdx = -1;




	private IMapIcon CreateFx(MapRegionIcons icons)
	{
		IMapIcon fx = null;
		switch (icons)
		{
			case MapRegionIcons.War:
				fx = Instantiate(Resources.Load<MapIconWar>("Prefabs/MapIconWar"));
				break;
			case MapRegionIcons.Cataclysm:
				fx = Instantiate(Resources.Load<MapIconCataclysm>("Prefabs/MapIconCataclysm"));
				break;
			case MapRegionIcons.Plague:
				fx = Instantiate(Resources.Load<MapIconPlague>("Prefabs/MapIconPlague"));
				break;
		}

		if (fx != null)
		{
			AddChild(fx as MapObject);
			fx.transform.localPosition = new Vector3(0,0,0);
			fx.transform.localScale = new Vector3(1,1,1);
		}

		return fx;
	}

	private IMapIcon GetNextFx()
	{
		IMapIcon res = null;

		// idxMax becomes the first filled slot after _currentIdx and idxMin the first filled slot
		// overall, with _items.Length meaning none was found. With slots 0 and 2 filled and
		// _currentIdx 2, nothing lies later, so it wraps to 0.
		int idxMin = _items.Length;
		int idxMax = idxMin;

		for (var i = 0; i < _items.Length; i++)
		{
			res = _items[i];
			if (res == null)
			{ continue; }

			if (i < idxMin)
			{ idxMin = i; }

			if (i > _currentIdx && i < idxMax)
			{ idxMax = i; }
		}

		if (idxMax == _items.Length)
		{
			idxMax = idxMin;
			if (idxMax == _items.Length)
			{ return null; }
		}

		_currentIdx = idxMax;
		return _items[_currentIdx];
	}

	private void ShowNextFx()
	{
		var fx = GetNextFx();

		if (fx == null)
		{
			_inAction = false;
			return;
		}

		_inAction = true;
		fx.Run(ShowNextFx);
	}



	// Public Properties ----------------------------------------

	public MapRegionIcons Icons
	{
		set { SetIcons(value); }
		get { return _icons; }
	}

	public void SetIcons(MapRegionIcons icons)
	{
		_icons = icons;

		UpdateFxItem(0, MapRegionIcons.War);
		UpdateFxItem(1, MapRegionIcons.Cataclysm);
		UpdateFxItem(2, MapRegionIcons.Plague);

		// A running chain reads the updated slots on its next callback, so only an idle chain is
		// restarted here.
		if (!_inAction)
		{ ShowNextFx(); }
	}

	private void UpdateFxItem(int idx, MapRegionIcons type)
	{
		var mapIcon = _items[idx];
		if ((_icons & type) != 0)
		{
			if (mapIcon == null)
			{
				_items[idx] = CreateFx(type);
			}
		}
		else
		{
			if (mapIcon != null)
			{
				_items[idx] = null;
				mapIcon.Destroy();
			}
		}
	}

	void OnDrawGizmosSelected()
	{
		var width = 62.0f;
		var x = -width * 0.5f;
		var box = new Rect(x, -31, width, 62);
		Gizmos.matrix = this.transform.localToWorldMatrix;
		Gizmos.color = new Color(0, 0, 0, 0.2f);
		Gizmos.DrawCube(box.center, box.size);
		Gizmos.color = Color.white;
		Gizmos.matrix = Matrix4x4.identity;
	}
}
