using UnityEngine;

/// <summary>
/// Demo: rotates a quarter turn on x and back, repeating forever.
/// </summary>
public class RotateSample : MonoBehaviour {
	
	void Start() {
		//Demonstrates baseline iTween in the Inspector, rotates this object back on it's starting axis elastically by .25 and back
		iTween.RotateBy(gameObject, iTween.Hash("x",.25,"easeType","easeInOutBack","loopType","pingPong","delay",.4));
	}
}
