/*
 * Android assembly carrying an app public key, hidden from the inspector.
 */
using UnityEngine;

public class uxGooglePlayAssembly : uxAndroidAssembly
{
    [HideInInspector]
    public string   AppPublicKey;
}
