using System;
using UnityEngine;

/// <summary>
/// An animated icon over a map region (war, cataclysm, plague): runs once, then calls back
/// </summary>
public interface IMapIcon
{
	Transform transform { get; }

	void Run(Action callback);

	void Destroy();
}
