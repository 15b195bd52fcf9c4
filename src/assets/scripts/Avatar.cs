/*
 * Builds a character portrait from four sprites: a face tinted with a skin colour plus top, centre
 * and bottom part sprites parented to it. Each index picks an entry from Palette.SkinColors or one
 * of the AvatarParts arrays. A negative index means "use the value saved on
 * Alpha.Player.RealPlayer". Load creates the sprites once, and UpdateView later swaps colour and
 * sprite names on those same objects, so Load must run before UpdateView.
 */
using System;
using UnityEngine;

public class Avatar : KGUI
{
	
	/// <summary>
	/// Local z offsets of the part sprites relative to the face, which keep the layers at distinct
	/// depths; the centre part sits furthest from the face at -0.3.
	/// </summary>
	public const float TOP_OFFSET = -0.2f;
	public const float CENTER_OFFSET = -0.3f;
	public const float BOTTOM_OFFSET = -0.1f;
	
	private KSprite _face;
    private KSprite _top;
    private KSprite _center;
    private KSprite _bottom;

    public override void Load()
    {
        // All four indices are -1, so every choice comes from the player's saved avatar.
        Load(-1, -1, -1, -1);
    }
	
	public void LoadRandom()
	{
		// Random.Next(n) returns 0 to n-1, so each pick is a valid index into its own array.
		Load( Help.Random.Next(Palette.SkinColors.Length), 
			  Help.Random.Next(AvatarParts.Top.Length), 
			  Help.Random.Next(AvatarParts.Center.Length), 
			  Help.Random.Next(AvatarParts.Bottom.Length) );
	}

    public void Load(int skin = -1, int top = -1, int center = -1, int bottom = -1)
    {
        // Only negative values fall back to the saved choice; a value at or above the array length
        // throws when indexed below.
        if (skin < 0)
        {
            skin = Alpha.Player.RealPlayer.AvatarSkinColor;
        }

        if (top < 0)
        {
            top = Alpha.Player.RealPlayer.AvatarTop;
        }

        if (center < 0)
        {
            center = Alpha.Player.RealPlayer.AvatarCenter;
        }

        if (bottom < 0)
        {
            bottom = Alpha.Player.RealPlayer.AvatarBottom;
        }

        // The face lives on this object itself, while each part gets its own new GameObject.
        _face = gameObject.AddComponent<KSprite>();
        _face.SortingOrder = SortingOrder;
        _face.Color = Palette.SkinColors[skin];
        _face.Load("Atlases/Gameplay/Gameplay", "Face");

        _top = new GameObject("Top").AddComponent<KSprite>();
        // Parenting to the face makes the parts move, scale and hide together with it.
        _top.transform.parent = _face.transform;
		_top.Layer = Layer;
        _top.SortingOrder = SortingOrder;
        _top.transform.localPosition = new Vector3(0, 0, TOP_OFFSET);
        _top.Load("Atlases/Gameplay/Gameplay", AvatarParts.Top[top]);

        _center = new GameObject("Center").AddComponent<KSprite>();
        _center.transform.parent = _face.transform;
		_center.Layer = Layer;
        _center.SortingOrder = SortingOrder;
        _center.transform.localPosition = new Vector3(0, 0, CENTER_OFFSET);
        _center.Load("Atlases/Gameplay/Gameplay", AvatarParts.Center[center]);

        _bottom = new GameObject("Bottom").AddComponent<KSprite>();
        _bottom.transform.parent = _face.transform;
		_bottom.Layer = Layer;
        _bottom.SortingOrder = SortingOrder;
        _bottom.transform.localPosition = new Vector3(0, 0, BOTTOM_OFFSET);
        _bottom.Load("Atlases/Gameplay/Gameplay", AvatarParts.Bottom[bottom]);

        // Runs after the children exist so the base KGUI setup sees the complete hierarchy.
        base.Load();
    }

    /// <summary>
    /// Uses the same -1 fallback rules as Load, but only recolours and renames the existing
    /// sprites.
    /// </summary>
    public void UpdateView(int skin = -1, int top = -1, int center = -1, int bottom = -1)
    {
        if (skin < 0)
        {
            skin = Alpha.Player.RealPlayer.AvatarSkinColor;
        }
        if (top < 0)
        {
            top = Alpha.Player.RealPlayer.AvatarTop;
        }
        if (center < 0)
        {
            center = Alpha.Player.RealPlayer.AvatarCenter;
        }
        if (bottom < 0)
        {
            bottom = Alpha.Player.RealPlayer.AvatarBottom;
        }

        _face.Color = Palette.SkinColors[skin];
        _top.SpriteName = AvatarParts.Top[top];
        _center.SpriteName = AvatarParts.Center[center];
        _bottom.SpriteName = AvatarParts.Bottom[bottom];
    }
}
