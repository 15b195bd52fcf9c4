/*
 * Amazon variant of the Android assembly that adds nothing to its base.
 */
using UnityEngine;

public class uxAmazonAssembly : uxAndroidAssembly
{
}
