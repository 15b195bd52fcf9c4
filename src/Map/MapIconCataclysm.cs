/*
 * Animates a cataclysm icon: two clouds slide in from opposite sides, a flash blinks, and forty
 * drop sprites fall under the second cloud before everything fades. Awake records the clouds' rest
 * positions and builds the drops from the map atlas. Run plays one pass and fires its callback
 * when the first cloud's sequence ends. Together, _inAction and _destroying let Destroy be called
 * mid-run, with removal waiting until that sequence finishes.
 */
using UnityEngine;
using System;
using Alpha;

public class MapIconCataclysm : MapObject
, IMapIcon
{
	// Private Fields ----------------------------------------
	private bool _inAction = false;
	/// <summary>
	/// Set by Destroy while a run is active, so that the first cloud's closing step destroys the
	/// object.
	/// </summary>
	private bool _destroying = false;
	[SerializeField]
	private MapSprite _cloud1 = null;
	[SerializeField]
	private MapSprite _cloud2 = null;
	[SerializeField]
	private MapSprite _flash = null;
	private Vector3 _cloud1Pos = Vector3.zero;
	private Vector3 _cloud2Pos = Vector3.zero;
	private MapSprite[] _drops = null;




	private void Awake()
	{
		_cloud1.Opacity = 0.0f;
		_cloud2.Opacity = 0.0f;
		_cloud1Pos = _cloud1.Position;
		_cloud2Pos = _cloud2.Position;

		_flash.Opacity = 0.0f;

		var spritesMap = Alpha.RuntimeTools.LoadSpriteCollectionData("Atlases/Map/Map", true);

		_drops = new MapSprite[40];
		for (var i = 0; i < _drops.Length; i++)
		{
			var g = new GameObject("drop");
			var m = g.AddComponent<MapSprite>();
			m.SetSprite(spritesMap, "fx_cataclysm_drop");
			m.Opacity = 0.0f;
			this.AddChild(m);
			_drops[i] = m;
		}
	}

	// Interface metdods ----------------------------------------

	public void Run(Action callback)
	{
		_inAction = true;
		var dX = 50.0f;

		_cloud1.Opacity = 0.0f;
		_cloud1.Position = _cloud1Pos + new Vector3(dX, 0.0f);
		// Only this cloud's sequence ends in the callback, and its 0.3 + 2.4 + 0.3 = 3.0 s
		// outlasts the flash (1.25 s) and the last drop (2.35 + 0.5 = 2.85 s), so it marks the end
		// of the run.
		_cloud1.RunAction(
			new ActionSequence(
				new ActionEaseSinOut(
					new ActionUnion(
						new ActionOpacityTo(1.0f, 0.3f),
						new ActionPositionTo(_cloud1Pos, 0.3f)
					)
				),
				new ActionDelay(2.4f),
				new ActionEaseSinIn(
					new ActionUnion(
						new ActionOpacityTo(0.0f, 0.3f),
						new ActionPositionBy(-dX, 0, 0, 0.3f)
					)
				),
				new ActionCallFunc((target) =>
				{
					_inAction = false;
					if (_destroying)
					{ Destroy(); }
					if (callback != null)
					{ callback(); }
				})
			)
		);

		// Cloud2
		_cloud2.Opacity = 0.0f;
		_cloud2.Position = _cloud2Pos - new Vector3(dX, 0.0f);
		_cloud2.RunAction(
			new ActionSequence(
				new ActionEaseSinOut(
					new ActionUnion(
						new ActionOpacityTo(1.0f, 0.3f),
						new ActionPositionTo(_cloud2Pos, 0.3f)
					)
				),
				new ActionDelay(2.4f),
				new ActionEaseSinIn(
					new ActionUnion(
						new ActionOpacityTo(0.0f, 0.3f),
						new ActionPositionBy(dX, 0, 0, 0.3f)
					)
				)
			)
		);

		// Flash
		_flash.Opacity = 0.0f;
		_flash.RunAction(
			new ActionSequence(
				new ActionDelay(1.0f),
				new ActionCallFunc(delegate(IActionTarget target)
				{
					_flash.Opacity = 1.0f;
				}),
				new ActionDelay(0.05f),
				new ActionCallFunc(delegate(IActionTarget target)
				{
					_flash.Opacity = 0.0f;
				}),
				new ActionDelay(0.05f),
				new ActionCallFunc(delegate(IActionTarget target)
				{
					_flash.Opacity = 1.0f;
				}),
				new ActionDelay(0.05f),
				new ActionOpacityTo(0.0f, 0.1f)
			)
		);

		// Drops
		for (var i = 0; i < _drops.Length; i++)
		{
			var drop = _drops[i];
			// Even-indexed drops get half opacity and z -0.1, while odd ones get full opacity and
			// z -0.3, which gives two depth layers.
			var right = (i % 2 == 0);
			var opacity = right ? 0.5f : 1.0f;
			drop.Position = new Vector3(_cloud2Pos.x + Alpha.Help.Random.Next(-50, 50), 0.0f, right ? -0.1f : -0.3f);
			// Drops start 0.05 s apart, with drop 0 at 0.4 s and drop 39 at 0.4 + 0.05 × 39 = 2.35
			// s; each then falls 80 units while fading over 0.5 s.
			drop.RunAction(
				new ActionSequence(
					new ActionDelay(0.4f + 0.05f * i),
					new ActionCallFunc(delegate(IActionTarget target)
					{ 
						drop.Opacity = opacity;
					}),
					new ActionUnion(
						new ActionEaseRateOut(
							new ActionPositionBy(0, -80.0f, 0, 0.5f),
							2
						),
						new ActionOpacityTo(0.0f, 0.5f)
					)
				)
			);
		}
	}

	/// <summary>
	/// During a run this only records the request; the first cloud's closing step clears _inAction
	/// and then calls Destroy again.
	/// </summary>
	public void Destroy()
	{
		if (_inAction)
		{ _destroying = true; }
		else
		{ Destroy(this.gameObject); }
	}

	// IMapIcon
	Transform IMapIcon.transform { get { return this.transform; } }
}
