/*
 * Shows one tk2dSprite for a map object, tinting it with the object's displayed colour when that
 * colour changes and letting callers swap the sprite by name.
 */
using UnityEngine;
using Alpha;

/// <summary>
/// Object with single sprite inside.
/// </summary>

[RequireComponent(typeof(tk2dSprite))]
public class MapSprite : MapObject
{
	#region Private

	private tk2dSprite		_sprite;

	#endregion
	
	#region Properties

	public tk2dSprite Sprite
	{
		get
		{
			if (_sprite == null)
			{
				_sprite = GetComponent<tk2dSprite>();
			}

			return _sprite;
		}
	}

	#endregion
	
	#region MapObject

	protected override void OnColorChanged()
	{
		Sprite.color = _displayedColor;
	}

	#endregion

	#region Public

	/// <summary>
	/// Loads the collection named by the string through RuntimeTools before setting the sprite.
	/// </summary>
	public void SetSprite(string collection, string spriteName)
	{
		Sprite.SetSprite(RuntimeTools.LoadSpriteCollectionData(collection, true), spriteName);
	}
	
	public void SetSprite(tk2dSpriteCollectionData collection, string spriteName)
	{
		Sprite.SetSprite(collection, spriteName);
	}
	
	public void SetSprite(string spriteName)
	{
		Sprite.SetSprite(spriteName);
	}

	#endregion
}
