/*
 * Holds an editor-set speed tolerance, readable and writable through SpikeSpeedTolerance.
 */
using UnityEngine;

public class Spikes : MonoBehaviour {

	[SerializeField]
	float spikeSpeedTolerance = 3;

	public float SpikeSpeedTolerance {
		get { return spikeSpeedTolerance; }
		set { spikeSpeedTolerance = value; }
	}
}
