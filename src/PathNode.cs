using UnityEngine;

/// <summary>
/// A waypoint; GridManager turns its gizmo on and off.
/// </summary>
public class PathNode : MonoBehaviour
{
	public bool drawGizmos = true;

	public void OnDrawGizmos()
	{
		if (!drawGizmos) return;
		Gizmos.color = Color.yellow;
		Gizmos.DrawLine(transform.position - Vector3.right * 0.25f, transform.position + Vector3.right * 0.25f);
		Gizmos.DrawLine(transform.position - Vector3.up * 0.25f, transform.position + Vector3.up * 0.25f);
	}
}
