// Stand-in for 2D Toolkit's tk2dFontData: a bitmap font asset. Its glyphs are not here; it keeps only its line height (32 units unless set), which text meshes use to measure text.
using UnityEngine;

public class tk2dFontData : Object
{
    public float lineHeight = 32f;
}
