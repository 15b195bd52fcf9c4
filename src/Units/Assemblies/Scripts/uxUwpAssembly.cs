/*
 * UWP assembly adding a package SID field shown in the inspector.
 */
using UnityEngine;

public class uxUwpAssembly : uxAssembly
{
    public string   PackageSID;
}
