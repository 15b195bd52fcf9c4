/*
 * Stores the component's Transform on first read and returns that stored reference on later reads.
 */
using UnityEngine;

public class UnityObject : MonoBehaviour
{
	private Transform _transform;
	
	public new Transform transform
	{
		get
		{
			if(_transform == null)
			{
				_transform = base.transform;
			}
			
			return _transform;
		}
	}
}
