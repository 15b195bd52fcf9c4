/*
 * Loads one tk2d animation asset from Resources for shared static use.
 */
using UnityEngine;

public static class AnimLib
{
	public static tk2dSpriteAnimation CardEffects = Resources.Load<tk2dSpriteAnimation>("Animations");
}
