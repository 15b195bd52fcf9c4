using System;
using UnityEngine;

/// <summary>
/// Takes a particle effect away when it has played: destroys its object after its life time and tells OnDestroy
/// </summary>
public class ParticleAutodestroy : MonoBehaviour
{
    /// <summary>
    /// How long the effect plays, in seconds
    /// </summary>
    public float LifeTime = 1f;

    public event Action OnDestroy;

    private float _age;

    private void Update()
    {
        _age += Time.deltaTime;
        if (_age < LifeTime)
            return;

        enabled = false;
        if (OnDestroy != null)
            OnDestroy();
        Destroy(gameObject);
    }
}
