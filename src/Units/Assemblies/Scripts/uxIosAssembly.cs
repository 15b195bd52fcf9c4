/*
 * iOS assembly holding display name, Apple ID and build number, all hidden.
 */
using UnityEngine;

public class uxIosAssembly : uxAssembly
{
    [HideInInspector]
    public string   AppDisplayName;

    [HideInInspector]
    public string   AppAppleId;

    [HideInInspector]
    public int      BuildNumber;
}
