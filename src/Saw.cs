/*
 * Drives a spinning saw that moves along one axis chosen by initialDirection. As a dispenser it
 * travels from its start toward a wall found by a raycast in Awake and snaps back when within 0.5
 * units of it. The Wait coroutine then eases it to preparePos, plays the charge sound and
 * relaunches it after timeBetweenSaws. Otherwise it bounces off walls and surfaces. Activate,
 * Deactivate and Reset are called from outside and restart or cut these coroutines. The static
 * NumberOfSawSounds is shared by every saw to cap looping sounds.
 */
using UnityEngine;


public class Saw : MonoBehaviour {
	
	// Valores colocados por el editor:
	[SerializeField]	float timeBetweenSaws = 1;
	[SerializeField]	float speed = 5;
	[SerializeField]	float rotationSpeed = 10;
	[SerializeField]	float timeToStartWorking;
	[SerializeField]	SawInitialDirection initialDirection = SawInitialDirection.Down;
	[SerializeField]	bool	ignoreSmashers		= true;
	[SerializeField]	bool	isDispenser			= true;
	[SerializeField]	bool	activateOnStartWithButton = true;


	// Sounds of saw :
	[SerializeField]	AudioClip sawChargeSound;
	[SerializeField]	AudioClip sawLoopSound;
	[SerializeField]	PlayerArea area;

	AudioSource myAudio;

	Vector3 orientationVector 	= Vector3.zero;
	Vector3 previousPosition 	= Vector3.zero;
	Vector3 initPos 			= Vector3.zero;
	Vector3 preparePos 			= Vector3.zero;
	Vector3 finalPos 			= Vector3.zero;
	Quaternion initRotation 	= Quaternion.identity;

	bool activated 				= true;
	bool isMoving 				= false;
	GameObject dispenser = null;
	
	Vector3 dispenserPos = Vector3.zero;
	Quaternion dispenserRotation = Quaternion.identity;

	public static int NumberOfSawSounds = 0;
	bool playingLoop = false;

	public void Awake() {
		// Esta asignacion hay que hacerla en el awake!! ( En el start no funciona )
		myAudio = audio;

		initPos			= transform.position;
		initRotation	= transform.rotation;

		if(transform.FindChild("Dispenser"))
			dispenser		= transform.FindChild("Dispenser").gameObject;

		if(dispenser != null) {
			dispenserPos = dispenser.transform.position;
		}
		
		switch (initialDirection) {
		case SawInitialDirection.Down:
			orientationVector = new Vector3(0,-1,0);
			break;
		case SawInitialDirection.Up:
			if(dispenser != null) {
				dispenser.transform.Rotate(0,0,180);
			}
			orientationVector = new Vector3(0,1,0);
			break;
		case SawInitialDirection.Left:
			if(dispenser != null) {
				dispenser.transform.Rotate(0,0,-90);
			}
			orientationVector = new Vector3(-1,0,0);
			break;
		case SawInitialDirection.Right:
			if(dispenser != null) {
				dispenser.transform.Rotate(0,0,90);
			}
			orientationVector = new Vector3(1,0,0);
			break;
		default:
			break;
		}
		if(dispenser != null) {
			dispenserRotation = dispenser.transform.rotation;
		}

		// Example: starting at (0,5,0) and facing Down, preparePos is (0,4.25,0), and the ray
		// below starts at (0,3.25,0), past the saw's own spot.
		preparePos = initPos + orientationVector*0.75f;

		int wallLayer = 1 << LayerMask.NameToLayer("Wall");
		int smasherLayer = 1 << LayerMask.NameToLayer("Smashers");
		int rayCastLayerMask;

		if(ignoreSmashers) {
			rayCastLayerMask = wallLayer;
		}
		else {
			rayCastLayerMask = wallLayer | smasherLayer;
		}
		
		RaycastHit hit;
		if(Physics.Raycast(initPos + orientationVector*1.75f, orientationVector, out hit, Mathf.Infinity, rayCastLayerMask)) {
			// finalPos takes the centre of the object hit, not the hit point; with no hit it stays
			// Vector3.zero.
			finalPos = hit.transform.position;
		}
	}

	public System.Collections.IEnumerator Start() {
		
		if( (FindObjectOfType(typeof(GameManager)) as GameManager).LevelsDecoType[StatsManager.GetCurrentLevel()] == LevelDecoType.Elite) {
			SwitchTextureToElite();
		}


		if(activateOnStartWithButton) {
			activated = true;

			if(isDispenser){
				// The start delay is split in half around the charge sound: with
				// timeToStartWorking 2, the sound plays at 1 s and the saw launches at 2 s.
				yield return new WaitForSeconds(timeToStartWorking * 0.5f);
	
				PlayChargeSound();

				yield return new WaitForSeconds(timeToStartWorking * 0.5f);
			}

			PlaySawLoopSound();
			isMoving = true;

			yield return 0;
		}
		else {
			// With the flag off, this first Start only arms it, so the next Start run from
			// ActivateCoroutine launches the saw; activated is set here, so the saw already spins
			// and kills.
			activateOnStartWithButton = true;
			activated = true;
		}
	}
	
	public void Update() {
		if(isMoving) {
			previousPosition = transform.position;
			// previousPosition is kept so that a bounce in OnTriggerEnter can step back out of the
			// wall.
			transform.position = transform.position + Time.deltaTime*speed*orientationVector;
		}

		if(isDispenser && isMoving && Vector3.Distance(transform.position,finalPos) < 0.5f) {
			isMoving = false;
			transform.position = initPos;
			StartCoroutine(Wait());
		}

		if(activated || isMoving)
			transform.Rotate(new Vector3(0,1,0), Time.deltaTime * rotationSpeed);

		// The dispenser is a child, so each frame it is pinned to its world position and rotation
		// from Awake while the saw moves and spins.
		if(dispenser != null) {
			dispenser.transform.position = dispenserPos;
			dispenser.transform.rotation = dispenserRotation;
		}
	}

	public void OnTriggerEnter(Collider hit) {
		if(hit.CompareTag("Item")) {
			return;
		}

		if(hit.CompareTag("Player")) {
			if(activated || isMoving) {
				if(hit.gameObject.GetComponent<Player>() != null) {
					hit.gameObject.GetComponent<Player>().Die(DeathReason.Saw);
				}
			}
		}
		else if(hit.CompareTag("Enemy")) {
			if(activated || isMoving) {
				if(hit.gameObject.GetComponent<Enemy>() != null) {
					hit.gameObject.GetComponent<Enemy>().Die();
				}
			}
		}
		else if(hit.CompareTag("Wall") && !isDispenser) {
			// A non-dispenser steps back one frame and reverses both its travel and its spin, so
			// it shuttles between walls.
			transform.position = previousPosition;
			orientationVector*=-1;
			rotationSpeed*=-1;
		}
		else if(hit.CompareTag("Wall") && !isDispenser && isDispenser && isMoving) {
			if(Vector3.Distance(transform.position, hit.transform.position) < 0.25f && Vector3.Distance(initPos, hit.transform.position) > 0.25f) {
				isMoving = false;
				transform.position = initPos;
				StartCoroutine(Wait());
				return;
			}
		}

		if(hit.CompareTag("Surface") && !isDispenser) {
			transform.position = previousPosition;
			orientationVector*=-1;
			rotationSpeed*=-1;
		}
	}

	public void Reset() {
		myAudio.Stop();
		if(playingLoop) {
			playingLoop = false;
			NumberOfSawSounds--;
		}
		iTween.Stop(gameObject);
		StopAllCoroutines();

		isMoving		= false;
		// activated is left as it was; only motion, tweens, coroutines and the loop slot are
		// reset.
		transform.position  = initPos;
	}
	
	public void Activate() {
		StopAllCoroutines();

		if(isDispenser) {
			isMoving = false;
			activated = true;
		}
		StartCoroutine(ActivateCoroutine());
	}
	
	public void Deactivate() {
		iTween.Stop(gameObject);

		StopAllCoroutines();

		// Near the start, the saw drops its loop slot and is eased to preparePos as if charging. A
		// dispenser caught mid-flight keeps moving, and the Wait it reaches at the wall sees
		// activated false and does not relaunch.
		if(Vector3.Distance(transform.position,initPos) < 0.5f) {
			myAudio.loop = false;
			if(playingLoop) {
				playingLoop = false;
				myAudio.Stop();
				NumberOfSawSounds--;
			}
			iTween.MoveTo(gameObject, iTween.Hash("position", preparePos, "time", timeBetweenSaws/2));
			PlayChargeSound ();
		}

		if(isDispenser)
			activated		= false;
	}

	System.Collections.IEnumerator Wait() {
		myAudio.loop = false;
		if(playingLoop) {
			playingLoop = false;
			myAudio.Stop();
			NumberOfSawSounds--;
		}

		yield return new WaitForEndOfFrame();
		iTween.MoveTo(gameObject, iTween.Hash("position", preparePos, "time", timeBetweenSaws/2));
		transform.rotation = initRotation;
		PlayChargeSound();

		// A dead player halts the cycle after the saw is sent back to preparePos; only while
		// activated does it wait timeBetweenSaws and launch again.
		if((FindObjectOfType(typeof(Player)) as Player).IsDead) {
			isMoving = false;
		}
		else if (activated) {
			yield return new WaitForSeconds(timeBetweenSaws);
			previousPosition = transform.position;
			
			PlaySawLoopSound();
			isMoving = true;
		}
	}
	
	System.Collections.IEnumerator ActivateCoroutine() {
		if(isDispenser) {
			// A dispenser caught mid-flight, more than 0.5 units from both ends, was just halted
			// by Activate; Start then relaunches it from where it stopped.
			if(Vector3.Distance(transform.position, finalPos) > 0.5f && Vector3.Distance(transform.position, initPos) > 0.5f) {
				activated = true;
				yield return null;
			}
			else{
				iTween.MoveTo(gameObject, iTween.Hash("position", preparePos, "time", timeBetweenSaws/2));

				yield return new WaitForSeconds(timeBetweenSaws/2);
			}
		}

		StartCoroutine(Start());
	}
	

	// Audio:
	public void PlayChargeSound() {
		if(PlayerPrefs.GetInt("SoundON", 1) == 1 && area == Player.CurrentArea) {
			// The charge clip plays once and takes no sound slot.
			myAudio.loop = false;
			myAudio.volume = AudioManager.Instance.SawChargeSoundVolume;
			myAudio.clip = sawChargeSound;
			myAudio.Play ();
		}
	}
	
	public void PlaySawLoopSound() {
		if(PlayerPrefs.GetInt("SoundON", 1) == 1 && NumberOfSawSounds < AudioManager.Instance.MaxNumberOfSawSounds && area == Player.CurrentArea) {
			// A saw started again while its loop plays already holds its slot.
			if(!playingLoop)
				NumberOfSawSounds++;
			playingLoop = true;
			myAudio.loop = true;
			myAudio.volume = AudioManager.Instance.SawLoopSoundVolume;
			myAudio.clip = sawLoopSound;
			myAudio.Play ();
		}
	}
	
	public void SwitchTextureToElite() {
		foreach(Renderer r in gameObject.GetComponentsInChildren<Renderer>()) {
			r.material.color = Color.black;
		}
	}
}
