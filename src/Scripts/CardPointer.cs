using UnityEngine;

/// <summary>
/// The aim a dragged card draws in a battle: a chain of dots bending from the card up to the arrow's head
/// </summary>
public class CardPointer : MonoBehaviour
{
	/// <summary>
	/// The arrow's head, moved by the finger
	/// </summary>
	public GameObject Arrow;

	/// <summary>
	/// The dots of the curve, from the card to the arrow
	/// </summary>
	[SerializeField]
	private Transform[] _dots = new Transform[0];

	/// <summary>
	/// How far the curve bends aside, a part of its length
	/// </summary>
	[SerializeField]
	private float _bend = 0.25f;

	/// <summary>
	/// Lays the dots along a quadratic curve from the pointer's origin to the arrow
	/// </summary>
	public void UpdateCurve()
	{
		if (Arrow == null || _dots == null || _dots.Length == 0)
			return;

		Vector3 start = transform.position;
		Vector3 end = Arrow.transform.position;
		Vector3 line = end - start;
		Vector3 normal = new Vector3(-line.y, line.x, 0f) * _bend;
		Vector3 control = start + line * 0.5f + normal;

		for (int i = 0; i < _dots.Length; i++)
		{
			float t = (i + 1f) / (_dots.Length + 1f);
			float u = 1f - t;
			Vector3 p = u * u * start + 2f * u * t * control + t * t * end;
			p.z = start.z - 0.05f;
			_dots[i].position = p;

			Vector3 tangent = 2f * u * (control - start) + 2f * t * (end - control);
			_dots[i].rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(tangent.y, tangent.x) * Mathf.Rad2Deg);
		}
	}
}
