using UnityEngine;

/// <summary>
/// Demo: moves the object 2 units along x and back, repeating forever.
/// </summary>
public class MoveSample : MonoBehaviour {
	void Start() {
		//Demonstrates baseline iTween in the Inspector, moves this object back on it's starting axis exponentially by 2 and back
		iTween.MoveBy(gameObject, iTween.Hash("x",2,"easeType","easeInOutExpo","loopType","pingPong","delay",.1));
	}
}
