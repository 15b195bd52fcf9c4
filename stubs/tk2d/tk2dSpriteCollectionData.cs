// Stand-in for 2D Toolkit's tk2dSpriteCollectionData and tk2dSpriteDefinition: a sprite atlas asset. Its art is not here, so a collection loaded by Resources.Load is blank and learns each sprite name the first time it is asked for one (a 64x64 quad), so every SetSprite succeeds and keeps the name.
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteDefinition
{
    /// <summary>Size in units of a sprite whose art is unknown.</summary>
    public const float BlankSize = 64f;

    public Material material;
    public Vector3[] positions;
    public Vector2[] uvs;
    public int[] indices;
    /// <summary>Local bounds of the sprite mesh: [0] centre, [1] size.</summary>
    public Vector3[] boundsData;

    internal static tk2dSpriteDefinition Blank()
    {
        float h = BlankSize * 0.5f;
        var def = new tk2dSpriteDefinition();
        def.positions = new[] { new Vector3(-h, -h, 0f), new Vector3(h, -h, 0f), new Vector3(-h, h, 0f), new Vector3(h, h, 0f) };
        def.uvs = new[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f) };
        def.indices = new[] { 0, 3, 1, 2, 3, 0 };
        def.boundsData = new[] { Vector3.zero, new Vector3(BlankSize, BlankSize, 0f) };
        return def;
    }
}

public class tk2dSpriteCollectionData : Object
{
    private readonly List<tk2dSpriteDefinition> _definitions = new List<tk2dSpriteDefinition>();
    private readonly Dictionary<string, int> _ids = new Dictionary<string, int>();
    private string _assetName;

    /// <summary>The asset's name (its Resources path when it was loaded from there).</summary>
    public string assetName
    {
        get { return string.IsNullOrEmpty(_assetName) ? name : _assetName; }
        set { _assetName = value; }
    }

    /// <summary>Id of the named sprite; a name the collection does not know yet is added as a blank sprite.</summary>
    public int GetSpriteIdByName(string spriteName)
    {
        if (spriteName == null)
            spriteName = "";
        int id;
        if (_ids.TryGetValue(spriteName, out id))
            return id;
        id = _definitions.Count;
        _definitions.Add(tk2dSpriteDefinition.Blank());
        _ids.Add(spriteName, id);
        return id;
    }

    public tk2dSpriteDefinition GetSpriteDefinition(string spriteName)
    {
        return _definitions[GetSpriteIdByName(spriteName)];
    }

    internal bool IsValidSpriteId(int id)
    {
        return id >= 0 && id < _definitions.Count;
    }

    internal tk2dSpriteDefinition Definition(int id)
    {
        return IsValidSpriteId(id) ? _definitions[id] : null;
    }
}
