/*
 * Drives a crushing block. After timeToStartWorking, TrapCoroutine loops forever: it raises the
 * model to local z 1 and squashes it, then drops it to z 0 over smashTime with falling set and its
 * colliders off until late in the drop. Each landing plays a random hit clip, spawns dust and
 * holds one slot of the static NumberOfSmasherSounds for a quarter of timeBetweenSmashes. Activate
 * stops the cycle and restarts it through Start. Deactivate stops it, raises the block and leaves
 * it there.
 */
using UnityEngine;

public class Smasher : MonoBehaviour {	
	
	// Valores colocados por el editor:
	[SerializeField]	float smashTime = 0.5f;
	[SerializeField]	float raiseSmasherTime = 1.0f;
	[SerializeField]	float timeBeforeSmash = 1.5f;
	[SerializeField]	float timeToStartWorking;
	[SerializeField]	float timeBetweenSmashes = 2;
	
	// Particulas que se generaran:
	[SerializeField]	GameObject dustParticles;
	
	// Audio:
	[SerializeField]	AudioClip[] smashHitAudioClip;
	[SerializeField]	PlayerArea area;

	GameObject model 			= null;
	Vector3 originalScale		= Vector3.one;

	bool falling 				= false;
	bool activated				= true;
	bool playingSmashSound		= false;

	public static int NumberOfSmasherSounds = 0;

	public bool Falling {
		get { return falling; }
		set { falling = value; }
	}
	
	public void Awake() {
		model = transform.FindChild("Model").gameObject;
		originalScale = model.transform.localScale;
		
		falling = false;
		
		// The tip stays solid outside a drop; TrapCoroutine makes it a trigger only while falling.
		model.transform.FindChild("SmashTip").GetComponent<BoxCollider>().isTrigger = false;
	}
	
	public System.Collections.IEnumerator Start()  {
		
		if( (FindObjectOfType(typeof(GameManager)) as GameManager).LevelsDecoType[StatsManager.GetCurrentLevel()] == LevelDecoType.Elite) {
			SwitchTextureToElite();
		}

		if(activated) {
			yield return new WaitForSeconds(timeToStartWorking);
			StartCoroutine(TrapCoroutine());
		}
	}
	
	public System.Collections.IEnumerator TrapCoroutine()  {
		while (true) {
			// Si el Smasher no esta arriba, lo subimos:
			if (model.transform.localPosition != new Vector3(0,0,1)) {
			
				iTween.MoveTo(model,iTween.Hash("islocal", true, "position", new Vector3(model.transform.localPosition.x, model.transform.localPosition.y, 1), "time", raiseSmasherTime, "easetype", iTween.EaseType.easeInSine));
				
				// Example with raiseSmasherTime 1: the squash to z scale 0.75 starts at 0.8 s and
				// the colliders go off. After 0.2 s more, the block waits timeBeforeSmash before
				// dropping.
				yield return new WaitForSeconds(raiseSmasherTime*0.8f);
				
				iTween.ScaleTo(model, new Vector3(model.transform.localScale.x,model.transform.localScale.y,0.75f), raiseSmasherTime*0.3f);
				
				// desactivamos los colliders de subida
				model.transform.FindChild("SmashTip").GetComponent<BoxCollider>().enabled = false;
				model.GetComponent<BoxCollider>().enabled = false;

				yield return new WaitForSeconds(raiseSmasherTime*0.2f);
				
				yield return new WaitForSeconds(timeBeforeSmash);
			}

			model.transform.FindChild("SmashTip").GetComponent<BoxCollider>().isTrigger = true;
			model.transform.FindChild("SmashTip").GetComponent<BoxCollider>().enabled = false;
			model.GetComponent<BoxCollider>().enabled = false;
			
			// Dejamos caer el Smasher
			falling = true;
			iTween.MoveTo(model, iTween.Hash("islocal", true, "position", new Vector3(model.transform.localPosition.x, model.transform.localPosition.y, 0), "time", smashTime, "easetype", iTween.EaseType.easeInSine));
			
			// With smashTime 0.5, the scale is restored and the colliders re-enabled at 0.3 s, in
			// the last 40% of the drop, and the hit lands at 0.5 s.
			yield return new WaitForSeconds(smashTime*0.6f);
			
			iTween.ScaleTo(model, originalScale, smashTime*0.4f);
			
			// activamos los colliders de bajada
			model.transform.FindChild("SmashTip").GetComponent<BoxCollider>().enabled = true;
			model.GetComponent<BoxCollider>().enabled = true;

			yield return new WaitForSeconds(smashTime*0.4f);
			
			// The sound plays, and falling clears, only once the full smashTime has passed.
			PlaySmashSound();
			falling = false;
			model.transform.FindChild("SmashTip").GetComponent<BoxCollider>().isTrigger = false;
			
			// Particulas de polvo
			GameObject dustParticlesObj = null;
			if(dustParticles != null) {
				dustParticlesObj = Instantiate(dustParticles, transform.position, transform.rotation) as GameObject;
				dustParticlesObj.transform.Translate(new Vector3(0,0.5f,-0.75f), Space.Self);
			}
			
			// With timeBetweenSmashes 2, the sound slot is released 0.5 s after landing and the
			// next cycle starts 1.5 s later.
			yield return new WaitForSeconds(timeBetweenSmashes*0.25f);
			if(playingSmashSound) {
				playingSmashSound = false;
				NumberOfSmasherSounds--;
			}

			yield return new WaitForSeconds(timeBetweenSmashes*0.75f);
		}
	}
	
	public void PlaySmashSound() {
		if(PlayerPrefs.GetInt("SoundON", 1) == 1 && NumberOfSmasherSounds < AudioManager.Instance.MaxNumberOfSmasherSounds && area == Player.CurrentArea) {
			NumberOfSmasherSounds++;
			playingSmashSound = true;
			// Random.Range with ints excludes the upper bound, so the index covers every clip in
			// the array.
			int rand = Random.Range(0, smashHitAudioClip.Length);

			iTween.Stab(gameObject, iTween.Hash("audioclip", smashHitAudioClip[rand], "delay", 0.0f, "volume", AudioManager.Instance.SmasherSoundVolume));
		}
	}
	
	public void Activate() {
		if(!activated) {
			StopAllCoroutines();
			iTween.Stop(gameObject);
			
			// ActivateCoroutine waits until the end of the frame and reruns Start, so
			// timeToStartWorking passes again before the first smash.
			StartCoroutine(ActivateCoroutine());
		}
	}
	
	public void Deactivate() {
		if(activated) {
			StopAllCoroutines();
			iTween.Stop(gameObject);
			// The stopped cycle can no longer give back a smash sound slot it holds.
			if(playingSmashSound) {
				playingSmashSound = false;
				NumberOfSmasherSounds--;
			}
			StartCoroutine(DectivateCoroutine());
		}
	}
	
	System.Collections.IEnumerator ActivateCoroutine() {
		activated = true;
		yield return new WaitForEndOfFrame();
		StartCoroutine(Start());
	}
	
	System.Collections.IEnumerator DectivateCoroutine() {
		activated = false;
		// The model is found again before it is tweened up; the colliders are turned off at 80% of
		// raiseSmasherTime, when it is near the top.
		model = transform.FindChild("Model").gameObject;
		falling = false;
		
		iTween.ScaleTo(model, new Vector3(model.transform.localScale.x,model.transform.localScale.y,1), raiseSmasherTime);
		iTween.MoveTo(model, iTween.Hash("islocal", true, "position", new Vector3(model.transform.localPosition.x, model.transform.localPosition.y, 1), "time", raiseSmasherTime, "easetype", iTween.EaseType.easeInSine));
		
		yield return new WaitForSeconds(raiseSmasherTime*0.8f);
		
		// hemos llegadao arriba
		model.transform.FindChild("SmashTip").GetComponent<BoxCollider>().enabled = false;
		model.GetComponent<BoxCollider>().enabled = false;
	}
	
	public void SwitchTextureToElite() {
		gameObject.GetComponentInChildren<Renderer>().material.color = Color.black;
	}
}
