/*
 * Runs a launch pad: TriggerJumper plays a sound, punches the model along local z for
 * jumperTriggerTime and moves its box collider out of reach until the punch ends. The triggered
 * flag blocks a second trigger during that window. GetJumperForceVector maps the pad's local
 * rotation to a launch direction scaled by JumperForce.
 */
using UnityEngine;

public class Jumper : MonoBehaviour {

	// Valores colocados por el editor:
	[SerializeField]	float		jumperForce = 5;
	[SerializeField]	float		jumperTriggerTime = 1.75f;
	[SerializeField]	AudioClip	jumperSound;
	[SerializeField]	PlayerArea	area;

	GameObject model;
	Vector3 originalCenter;

	bool triggered = false;

	public float JumperForce {
		get { return jumperForce; }
		set { jumperForce = value; }
	}

	public void Start() {
		model = gameObject.transform.GetChild(0).gameObject;
		originalCenter = model.GetComponent<BoxCollider>().center;
		
		if( (FindObjectOfType(typeof(GameManager)) as GameManager).LevelsDecoType[StatsManager.GetCurrentLevel()] == LevelDecoType.Elite) {
			SwitchTextureToElite();
		}
	}
	
	public void TriggerJumper() {
		if(!triggered) {
			// Any leftover coroutine or tween is cut and the collider centre is restored before a
			// fresh cycle starts.
			StopAllCoroutines();

			iTween.Stop(gameObject);
			model.GetComponent<BoxCollider>().center = originalCenter;
			
			triggered = true;
			PlayJumperSound ();
			
			StartCoroutine(TriggerJumperCoroutine());
		}
	}

	public Vector3 GetJumperForceVector() {
		
		// Same mapping as the fan: three recognised rotations give +X, -X and -Y, and any other
		// gives +Y.
		if(transform.localRotation == Quaternion.Euler(0, 90, -90)) {
			return new Vector3(1,0,0)*JumperForce;
		}
		if(transform.localRotation == Quaternion.Euler(0, -90, 90)) {
			return new Vector3(-1,0,0)*JumperForce;
		}
		if(transform.localRotation == Quaternion.Euler(90, -90, 90)) {
			return new Vector3(0,-1,0)*JumperForce;
		}
		else {
			return new Vector3(0,1,0)*JumperForce;
		}
	}

	public void Activate() {
	}
	
	public void Deactivate() {
	}

	System.Collections.IEnumerator TriggerJumperCoroutine() {
		// Shifting the centre to local z 1000 keeps the box away from every body until it is
		// restored; with jumperTriggerTime 1.75 it returns after 1.85 s.
		model.GetComponent<BoxCollider>().center = new Vector3(0,0,1000);

		iTween.PunchPosition(model, new Vector3(0,0,1), jumperTriggerTime);
		
		yield return new WaitForSeconds(jumperTriggerTime+0.1f);
		model.GetComponent<BoxCollider>().center = originalCenter;

		triggered = false;
	}

	void PlayJumperSound() {
		if(PlayerPrefs.GetInt("SoundON", 1) == 1 && area == Player.CurrentArea) {
			iTween.Stab(gameObject, iTween.Hash("audioclip", jumperSound, "delay", 0.0f, "volume", AudioManager.Instance.JumperSoundVolume));
		}
	}
	
	public void SwitchTextureToElite() {
		gameObject.GetComponentInChildren<Renderer>().material.color = Color.black;
	}
	
	public void SwitchTextureToNormal() {
	}
}
