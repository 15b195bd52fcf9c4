/*
 * Abstract common base for Android assemblies, declaring no members itself.
 */
using UnityEngine;

public abstract class uxAndroidAssembly : uxAssembly
{
}
