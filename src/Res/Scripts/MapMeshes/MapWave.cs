/*
 * Passes the displayed colour to a serialized polygon mesh and refreshes that mesh's view.
 */
using UnityEngine;

/// <summary>
/// Animated background for map.
/// </summary>

public class MapWave : MapObject
{
	#region Private

	[SerializeField] private PolygonMesh	_waveMesh;
	
	#endregion

	#region MapObject

	protected override void OnColorChanged()
	{
		_waveMesh.Color = _displayedColor;
		_waveMesh.UpdateView();
	}

	#endregion
}
