/*
 * Runs a fan trap: while active, each frame spins the model, scrolls the Fan_Flat texture and
 * keeps a looping sound going whenever the player's area matches its own. Trigger callbacks push
 * the player and standard enemies along GetFanForceVector and kill a player within 0.5 units of
 * the centre. Awake must run first, as it finds the children and flips force and visuals for pull
 * fans. The static NumberOfFanSounds is shared by every fan to cap looping sounds.
 */
using UnityEngine;

public class Fan : MonoBehaviour {

	[SerializeField]
	float fanForce = 10;

	[SerializeField]
	float fanSpeed = 10;

	[SerializeField]
	bool pull = false;

	[SerializeField]
	bool	activated = true;

	public bool 	Activated {
		get { return activated; }
		set { activated = value; }
	}

	public float 	FanForce {
		get { return fanForce; }
		set { fanForce = value; }
	}

	public static int NumberOfFanSounds = 0;
	GameObject particles;


	Quaternion originalRotation 			= Quaternion.identity;


	[SerializeField]	PlayerArea area;
	[SerializeField]	AudioClip fanLoopSound;
	[SerializeField]	AudioClip fanStartSound;
	[SerializeField]	AudioClip fanStopSound;
		GameObject 			model = null;

	GameObject			fanFlat = null;
	bool				playingFanLoopSound = false;
		
	float				scrollTimer			= 0;
	float				scrollInterval		= 0.0168f;
	float				offset			= 0.125f;

	AudioSource myAudio;

	public void Awake() {

		myAudio = audio;
		particles = transform.FindChild("FanParticles").gameObject;
		model  = transform.FindChild("Model").gameObject;
		fanFlat = transform.FindChild("Fan_Flat").gameObject;

		this.originalRotation = model.transform.rotation;

		// Particle lifetime follows the trigger's length: a capsule height of 4 gives 0.15*4 = 0.6
		// for both bounds.
		particles.GetComponent<ParticleEmitter>().minEnergy = 0.15f*GetComponent<CapsuleCollider>().height;
		particles.GetComponent<ParticleEmitter>().maxEnergy = 0.15f*GetComponent<CapsuleCollider>().height;

		offset = 0.125f;

		if(pull) {
			// From here a pull fan's force is negative, so each push vector points back toward the
			// fan; a value set later through FanForce is not re-signed.
			fanForce *= -1;

			particles.transform.Rotate(Vector3.up, 180);
			particles.transform.Translate(new Vector3(0,0,-particles.GetComponent<ParticleEmitter>().maxEnergy*5.5f), Space.Self);
			
			// Invertiendo los colores
			System.Collections.Generic.List<Color> colors = new System.Collections.Generic.List<Color>(particles.GetComponent<ParticleAnimator>().colorAnimation);		
			colors.Reverse();
			particles.GetComponent<ParticleAnimator>().colorAnimation = colors.ToArray();

		}

		if(activated)
			particles.GetComponent<ParticleEmitter>().emit = true;
		else
			particles.GetComponent<ParticleEmitter>().emit = false;
	}

	public void Start() {
		if( (FindObjectOfType(typeof(GameManager)) as GameManager).LevelsDecoType[StatsManager.GetCurrentLevel()] == LevelDecoType.Elite) {
			SwitchTextureToElite();
		}
	}
	
	public void Update() {		
		if(activated) {
			model.transform.RotateAroundLocal(Vector3.forward, fanSpeed * Time.deltaTime);
			
			if(fanFlat != null) {
				scrollTimer += Time.deltaTime;
				// After each scrollInterval the offset steps by 0.125, cycling through eight
				// positions. In pull mode C#'s remainder keeps the sign, so x runs 0, -0.125 …
				// -0.875, then -1 % 1 = 0.
				if(scrollTimer > scrollInterval) {
					scrollTimer = 0;
					
					if(pull) {
						fanFlat.renderer.material.mainTextureOffset = new Vector2((fanFlat.renderer.material.mainTextureOffset.x-offset)%1, 0);
					}
					else {
						fanFlat.renderer.material.mainTextureOffset = new Vector2((fanFlat.renderer.material.mainTextureOffset.x+offset)%1, 0);
					}
				}
			}

			if(area == Player.CurrentArea) {
				PlayFanLoopSound();
			}
			else if(playingFanLoopSound) {
				NumberOfFanSounds--;
				playingFanLoopSound = false;
				myAudio.Stop();
			}
		}
	}

	public void OnTriggerEnter( Collider col ) {
		if(activated) {
			if(Vector3.Distance(transform.position, col.transform.position) < 0.5f && col.CompareTag("Player")) {
				col.GetComponent<Player>().Die(DeathReason.Fan);
			}
			
			// OnTriggerStay reruns this each physics step, so the impulse adds up while a body
			// stays inside; only Player-tagged bodies and StandardEnemy enemies are pushed.
			if(col.rigidbody && col.CompareTag("Player")) {
				col.rigidbody.AddForce(GetFanForceVector()*Time.deltaTime, ForceMode.Impulse);
			}
			
			if(col.rigidbody && col.CompareTag("Enemy") && col.GetComponent<Enemy>().EnemyType == EnemyType.StandardEnemy) {
				col.rigidbody.AddForce(GetFanForceVector()*Time.deltaTime, ForceMode.Impulse);
			}
		}
	}

	public void OnTriggerStay( Collider col ) {
		OnTriggerEnter(col);
	}

	public Vector3 GetFanForceVector() {
		
		// Three local rotations map to +X, -X and -Y; any other, including the default, gives +Y.
		// A pull fan's negative FanForce flips each result, e.g. Euler(0,90,-90) with force -10
		// gives (-10,0,0).
		if(transform.localRotation == Quaternion.Euler(0, 90, -90)) {
			return new Vector3(1,0,0)*FanForce;
		}
		if(transform.localRotation == Quaternion.Euler(0, -90, 90)) {
			return new Vector3(-1,0,0)*FanForce;
		}
		if(transform.localRotation == Quaternion.Euler(90, -90, 90)) {
			return new Vector3(0,-1,0)*FanForce;
		}
		else {
			return new Vector3(0,1,0)*FanForce;
		}
	}

	public void Activate() {
		activated = true;

		if(particles != null) {
			particles.GetComponent<ParticleEmitter>().emit = true;
		}
	}
	
	public void Deactivate() {
		// Once activated is false, Update skips its sound branch, so the slot must be given back
		// through StopFanLoopSound here.
		if(playingFanLoopSound) {
			StartCoroutine(StopFanLoopSound());
		}

		activated = false;

		// Rotamos haca atras el ventilador
		if(model != null) {
			iTween.RotateTo(model, originalRotation.eulerAngles, 1);
		}

		if(particles != null) {
			particles.GetComponent<ParticleEmitter>().emit = false;
		}
	}


	System.Collections.IEnumerator StopFanLoopSound() {
		// The slot is freed before the stop clip plays; the clip then runs for its length before
		// the source stops.
		NumberOfFanSounds--;
		playingFanLoopSound = false;
		myAudio.Stop();
		myAudio.clip = fanStopSound;
		myAudio.volume = AudioManager.Instance.FanLoopSoundVolume;
		myAudio.Play();
		yield return new WaitForSeconds(fanStopSound.length);
		myAudio.Stop();
	}

	// Funciones de audio	:
	public void PlayFanLoopSound() {
		// Sound must be on in PlayerPrefs (default on), the player must be in this area and a slot
		// must be free; the counter rises once per fan, not on each per-frame call.
		if(PlayerPrefs.GetInt("SoundON", 1) == 1 && area == Player.CurrentArea && NumberOfFanSounds < AudioManager.Instance.MaxNumberOfFanSounds) {
			if(!playingFanLoopSound) {
				NumberOfFanSounds++;
				playingFanLoopSound = true;
			}

			if(!myAudio.isPlaying) {
				StartCoroutine(PlayStartLoopSound());
			}
		}
	}
	
	System.Collections.IEnumerator PlayStartLoopSound() {
		myAudio.loop = true;
		myAudio.clip = fanStartSound;
		myAudio.volume = AudioManager.Instance.FanLoopSoundVolume;
		myAudio.Play();
		yield return new WaitForSeconds(fanStartSound.length);
		// Deactivated or left behind meanwhile, the fan no longer holds its slot: no loop starts.
		if(!playingFanLoopSound)
			yield break;
		myAudio.clip = fanLoopSound;
		myAudio.volume = AudioManager.Instance.FanLoopSoundVolume;
		myAudio.Play();
	}

	public void SwitchTextureToElite() {
		gameObject.GetComponentInChildren<Renderer>().material.color = Color.black;
	}
}
