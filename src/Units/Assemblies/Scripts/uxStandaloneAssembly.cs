/*
 * Standalone assembly variant that adds no fields to its base class.
 */
using UnityEngine;

public class uxStandaloneAssembly : uxAssembly
{
}
