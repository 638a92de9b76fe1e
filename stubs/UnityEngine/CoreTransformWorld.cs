// Stand-in for the Unity engine: a transform keeps its world placement when its parent changes.
using System;

namespace UnityEngine
{
	public partial class Transform
	{
		[NonSerialized] Vector3 keptPosition;
		[NonSerialized] Quaternion keptRotation;
		[NonSerialized] Vector3 keptScale;

		partial void CaptureWorld()
		{
			keptPosition = position;
			keptRotation = rotation;
			keptScale = lossyScale;
		}

		partial void RestoreWorld()
		{
			position = keptPosition;
			rotation = keptRotation;
			Vector3 ps = parent != null ? parent.lossyScale : new Vector3(1f, 1f, 1f);
			localScale = new Vector3(Ratio(keptScale.x, ps.x), Ratio(keptScale.y, ps.y), Ratio(keptScale.z, ps.z));
		}
		static float Ratio(float a, float b) { return b == 0f ? a : a / b; }

		partial void PlaceWorld(Vector3 position, Quaternion rotation) { this.position = position; this.rotation = rotation; }
		partial void PlaceAsWorld(Transform other) { position = other.position; rotation = other.rotation; }
	}
}
