// Stand-in for 2D Toolkit's tk2dSpriteAnimation and tk2dSpriteAnimationClip: a library of named clips (frames of sprites at a frame rate). The library asset's data is not here, so a blank library learns each clip name when asked, as a clip with no frames.
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteAnimationFrame
{
    public tk2dSpriteCollectionData spriteCollection;
    public int spriteId;
}

public class tk2dSpriteAnimationClip
{
    public string name;
    public float fps = 30f;
    public bool loop;
    public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
}

public class tk2dSpriteAnimation : Object
{
    private readonly List<tk2dSpriteAnimationClip> _clips = new List<tk2dSpriteAnimationClip>();

    public tk2dSpriteAnimationClip GetClipByName(string clipName)
    {
        foreach (tk2dSpriteAnimationClip clip in _clips)
        {
            if (clip.name == clipName)
                return clip;
        }
        var added = new tk2dSpriteAnimationClip();
        added.name = clipName;
        _clips.Add(added);
        return added;
    }
}
