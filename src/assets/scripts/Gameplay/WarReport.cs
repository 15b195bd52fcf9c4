/*
 * Renders the report row of a faction at war, with ten weapon slots drawn in place of the base
 * row's crosses. Create sets the row's colors, maximum and spacing before base.Create runs, then
 * lays ten placeholder weapons and a camouflage overlay over the row and adds a war icon.
 * CreateCross draws or replaces the weapon in each slot.
 */
using UnityEngine;

public class WarReport : FactionReport
{
	public override void Create(Faction faction, Color color, int changes = 0)
	{
		maxSize = 10;
		flipColor = Palette.Millitary;
		positiveColor = Palette.Red;
		normalColor = Color.black;
		_offset = -8;

		// At reputation 0 the weapon width is measured from a throwaway sprite, because
		// CreateCross sets _xSize only when slot 0 is drawn.
		if (faction.Reputation == 0)
		{
			KSprite sprite = new GameObject("tmp").AddComponent<KSprite>();
			sprite.Load("Atlases/Gameplay/Gameplay", "WarWeapon");
			_xSize = sprite.Size;
			GameObject.Destroy(sprite.gameObject);
		}

		base.Create(faction, Palette.Millitary, changes);

		// Ten white placeholder weapons, pushed 0.01 back and kept out of Items.
		for (int i = 0; i < 10; i++)
		{
			CreateCross(i, Color.white, fake: true).gameObject.transform.Translate(0f, 0f, 0.01f);
		}

		RectMesh camouflage = new GameObject("Camouflage").AddComponent<RectMesh>();
		camouflage.transform.parent = transform;
		camouflage.transform.localPosition = new Vector3(0f, 0f, -0.05f);
		// The material is instantiated, so changing its tiling here affects only this row.
		camouflage.Build(
			(Material)Object.Instantiate(Resources.Load<Material>("Materials/Camouflage")),
			new Vector3(Width, Height, 0f));

		camouflage.GetComponent<Renderer>().material.mainTextureScale = new Vector2(1.35f * Help.TargetScreenScale.x, 0.27f);
		camouflage.GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0f, 0.02f);

		// The flag is true when the war began on the current turn.
		CreateStatusIcon("WarIcon", faction.ActiveTrouble.StartedTurn == GameSession.Current.Turns);
	}

	protected override KGUI CreateCross(int num, Color color, float destructionDelay = 0f, bool isGold = false, bool live = false, bool fake = false)
	{
		// Slots stop at ten, so higher numbers draw nothing and return null.
		if (num >= 10)
			return null;

		KSprite cross = new GameObject("W").AddComponent<KSprite>();
		cross.transform.parent = _xPanel.transform;
		cross.Color = color == Palette.Teal ? Palette.Red : color;
		cross.Load("Atlases/Gameplay/Gameplay", "WarWeapon");

		if (!fake)
		{
			// An existing slot is replaced: the old weapon fades to transparent gray after
			// destructionDelay and is then destroyed.
			if (Items.Count > num)
			{
				KGUI toDestroy = Items[num];
				Items[num] = cross;

				Animations.ApplyColorFast(toDestroy, new Color(Palette.Gray.r, Palette.Gray.g, Palette.Gray.b, 0f),
					destructionDelay, () => { GameObject.Destroy(toDestroy.gameObject); });
			}
			else
				Items.Add(cross);
		}

		if (num == 0)
            _xSize = cross.Size;

        // Slots are spaced by the weapon width plus _offset, so a 40-unit weapon gives 32 and puts
        // slot 3 at 96.
        cross.transform.localPosition = new Vector3(num * (_xSize.x + _offset), 0f, 0f);

		return cross;
	}

	/// <summary>
	/// War rows do nothing here, replacing the inherited warning.
	/// </summary>
	protected override void ReputationWarning(string warn, bool animate = false)
	{
		
	}
}
