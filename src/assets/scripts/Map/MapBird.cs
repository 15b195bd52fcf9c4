/*
 * Bird sprite that loops a flapping sequence, advancing one frame every 0.1 seconds.
 */
using Alpha;
using UnityEngine;

public class MapBird : MapSprite
{
	private float _frameTime;
	private int _currentFrame;

	/// <summary>
	/// Frames run 1 to 5 and back, so the loop ping-pongs.
	/// </summary>
	private readonly string[] _frames = 
	{
		"bird_1", "bird_2", "bird_3", "bird_4", "bird_5", "bird_4", "bird_3", "bird_2"
	};


	#region Public members
	public void SetSprite(tk2dSpriteCollectionData atlas = null, int frame = 0)
	{
		if (atlas == null)
		{
			atlas = RuntimeTools.LoadSpriteCollectionData("Atlases/Map/Map", true);
		}
		SetSprite(atlas, _frames[frame]);
		_currentFrame = frame;
	}
	#endregion


	#region MonoBehaviour
	private void Update()
	{
		_frameTime += Time.deltaTime;
		if (_frameTime >= 0.1f)
		{
			// Subtracting keeps leftover time, so frame timing does not drift.
			_frameTime -= 0.1f;

			if (++_currentFrame >= _frames.Length)
			{
				_currentFrame = 0;
			}

			SetSprite(_frames[_currentFrame]);
		}
	}
	#endregion
}
