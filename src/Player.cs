/*
 * Drives the player character. Each frame, Update reads input and casts a ray along gravity to
 * decide whether the player is grounded or airborne; it then applies jump impulses, picks an
 * animation and manages a speech bubble. The collision and trigger callbacks detect surface types,
 * hazards, hard landings, grabs and exits. Death, stun, door travel and level exit run as
 * coroutines that freeze physics, play sounds and animations, and report to StatsManager. Play
 * time and airborne time build up in per-instance counters, which are flushed to StatsManager and
 * reset on death, stun, pause, quit, area change and exit.
 */
using UnityEngine;
using System.Collections;

public class Player : MonoBehaviour {

	/// <summary>
	/// Static, so every instance shares it and it outlives this object; GotoNextEntranceCoroutine
	/// compares it with the next entrance's area and then overwrites it.
	/// </summary>
	static PlayerArea currentArea = PlayerArea.Playroom;
	/// <summary>
	/// Snapshot of the level's coin stats, taken only when a door leads into an entrance with a
	/// different area.
	/// </summary>
	public static int LastCoinsGathered;
	public static bool LastBigCoinFound;
	/// <summary>
	/// Seconds of controllable play not yet flushed to StatsManager; it is reset to zero after each
	/// flush.
	/// </summary>
	float currentTmpPlayTime;
	
	public static PlayerArea CurrentArea{
		get{return currentArea;}
		set{currentArea = value;}
	}
	
	public float CurrentTmpPlayTime{
		get{return currentTmpPlayTime;}
		set{currentTmpPlayTime = value;}
	}
	
	#region SerializedFields
	/// <summary>
	/// Selects which landing rule in OnCollisionEnter applies: ImpactOnly checks force alone,
	/// DistanceOrImpact needs force plus fall distance, DistanceOnly checks distance alone, and
	/// None disables the force-based rules.
	/// </summary>
	[SerializeField] DeathType deathType = DeathType.DistanceOrImpact;
	[SerializeField] float deathTime = 3f;
	/// <summary>
	/// When set, FixedUpdate makes the body kinematic and disables its capsule once dead, so the
	/// body stops where it died.
	/// </summary>
	[SerializeField] bool stopAtDeath = true;
	/// <summary>
	/// The landing rules call Stun instead of Die(DeathReason.Falling) when this is set.
	/// </summary>
	[SerializeField] bool stunInsteadOfKill = true;
	/// <summary>
	/// Compared against the magnitude of the collision's impactForceSum.
	/// </summary>
	[SerializeField] float maximumImpact = 10f;
	/// <summary>
	/// Compared against the straight-line distance from onAirPosition, where the current airborne
	/// period began.
	/// </summary>
	[SerializeField] float maximumHitDistance = 4f;
	[SerializeField] float maximumRockImpact = 10f;
	[SerializeField] float jumpForce = 3f;
	/// <summary>
	/// The three speeds form ascending bands for the animation choice: above slideSpeed slides,
	/// above runSpeed runs, above walkSpeed walks, and anything else stands.
	/// </summary>
	[SerializeField] float walkSpeed = 0.75f;
	[SerializeField] float runSpeed = 1.5f;
	[SerializeField] float slideSpeed = 2f;
	[SerializeField] GameObject deathParticles;
	[SerializeField] GameObject dustParticles;
	[SerializeField] GameObject stickyParticles;
	[SerializeField] GameObject slipperyParticles;
	/// <summary>
	/// Bypasses both the speed limit and the wall/surface test for grabbing, and snaps the rotation
	/// to the nearest wall on a grab.
	/// </summary>
	[SerializeField] bool canGrabAtAnySpeed;
	/// <summary>
	/// When set, impact rules only consider contacts whose normal is within 60 degrees of the
	/// player's up.
	/// </summary>
	[SerializeField] bool impactFromFloorOnly;
	/// <summary>
	/// With a tilt controller present, right mouse or space only requests a jump or grab when this
	/// is set.
	/// </summary>
	[SerializeField] bool canGrabGround;
	[SerializeField] bool allowSpeechBubble = true;
	[SerializeField] GameObject speechBubble;
	[SerializeField] AudioClip openDoorSound;
	[SerializeField] AudioClip dieSound;
	[SerializeField] AudioClip[] jumpSound;
	[SerializeField] AudioClip[] touchGroundSounds;
	[SerializeField] AudioClip[] stickySounds;
	[SerializeField] AudioClip[] oneStarVictorySounds;
	[SerializeField] AudioClip[] twoStarsVictorySounds;
	[SerializeField] AudioClip[] threeStarsVictorySounds;
	[SerializeField] AudioClip[] fourStarsVictorySounds;
	[SerializeField] AudioClip[] levelArriveSounds;
	[SerializeField] AudioClip[] slideSounds;
	[SerializeField] AudioClip[] takeItemSounds;
	[SerializeField] AudioClip stunSound;
	[SerializeField] Transform headTranformReference;
	[SerializeField] GameObject pumpkinHeadPrefab;
	#endregion

	GameObject currentHead;
	HeadType currentHeadType = HeadType.Pumpkin;

	/// <summary>
	/// Both sources are added in Awake. Voice clips are skipped while this one is still playing,
	/// and effects go to myOtherAudioSource so they can overlap with the voice.
	/// </summary>
	AudioSource myVoiceAudioSource;
	AudioSource myOtherAudioSource;
	bool growingSpeechBubble;
	/// <summary>
	/// Countdown that starts once the bubble reaches full size; when it hits zero the bubble
	/// shrinks.
	/// </summary>
	float speechBubbleShowTime;
	float maxSpeechBubbleShowTime = 1.5f;
	/// <summary>
	/// Thresholds on onAirTime: above 1.2 s the bubble appears, above 2.4 s the text becomes
	/// "great!", and above 4.8 s it becomes "awesome!".
	/// </summary>
	float maxSpeechBubbleAirTime = 1.2f;

	Animation anim;
	bool dead = false;
	/// <summary>
	/// Set by jumpers and DontKillOnFall surfaces; it suppresses impact deaths until Update clears
	/// it after 0.2 s.
	/// </summary>
	bool hitJumper = false;
	bool wantJump = false;
	bool wantGrab = false;
	bool isGrabbing = false;
	bool onAir = false;
	/// <summary>
	/// True while the player holds a press on the character itself; it blocks jump and grab input
	/// and wins the animation choice.
	/// </summary>
	bool beingKilled = false;
	bool canBeControlled = true;
	bool onStickySurface = false; 
	bool onSlipperySurface = false;
	/// <summary>
	/// Seconds since the last jumper or DontKillOnFall contact; compared with 0.2 to end the grace.
	/// </summary>
	float hitJumperGraceTme = 0f;
	/// <summary>
	/// Time since leaving the ground. Values below 0.2 act as a short window in which the grounded
	/// branch still runs and a jump is allowed; a jump sets it to 0.2 to close that window.
	/// </summary>
	float onAirTime = 0f;
	/// <summary>
	/// Position where the current airborne period began; fall distance is measured from here.
	/// </summary>
	Vector3 onAirPosition = Vector3.zero;
	/// <summary>
	/// Last ground hit with a collider; its normal gives the jump direction when the ray misses
	/// during the window.
	/// </summary>
	RaycastHit oldHit;
	/// <summary>
	/// Accumulates stay time on sticky surfaces so particles spawn at most about every 0.85 s.
	/// </summary>
	float stickyParticleFrequency = 0f;
	
	float currentTmpAirTime = 0f;
	
	/// <summary>
	/// Not read or written by the shown code.
	/// </summary>
	bool isCreatedAdIntersititial;

	void Awake(){
		// Writes the default head on the first run so the Enum.Parse below never receives an empty
		// string; a stored name that is not a HeadType member makes Enum.Parse throw.
		if(PlayerPrefs.GetString("CurrentHeadType", string.Empty) == string.Empty){
			PlayerPrefs.SetString("CurrentHeadType", currentHeadType.ToString());
		}
		
		currentHeadType = (HeadType)System.Enum.Parse(typeof(HeadType), PlayerPrefs.GetString("CurrentHeadType", string.Empty));
		anim = GetComponentInChildren<Animation>();
		// Control stays off until CanBeControlled is set to true, as the entrance and stun
		// coroutines do.
		canBeControlled = false;
		speechBubble.transform.localScale = Vector3.zero;
		// Two separate sources let a voice line and an effect play at the same time.
		myVoiceAudioSource = gameObject.AddComponent<AudioSource>();
		myOtherAudioSource = gameObject.AddComponent<AudioSource>();
		SwitchHeadTo(currentHeadType);
	}
	
	void Start(){
		// These cached references are used by Update, DetectTouch and the exit coroutines, so they
		// must be found before input arrives.
		theCamera = FindObjectOfType(typeof(Camera)) as Camera;
		cameraTiltController = FindObjectOfType(typeof(CameraTiltController)) as CameraTiltController;
		theWinGUI = FindObjectOfType(typeof(WinGUI)) as WinGUI;
		theGameManager = FindObjectOfType(typeof(GameManager)) as GameManager;
	}
	
	void FixedUpdate(){
		// Pins z to 0 every physics step, which keeps the body on the 2D play plane.
		transform.position = new Vector3(transform.position.x,transform.position.y,0f);
		
		if(dead){
			if(stopAtDeath){
				rigidbody.isKinematic = true;
				GetComponent<CapsuleCollider>().isTrigger = true;
				GetComponent<CapsuleCollider>().enabled = false;
			}
		}
	}
	
	void Update(){	
		// Runs before the control check, so a release always clears beingKilled, even while
		// control is off.
		DetectTouch();
		
		if(hitJumper){
			hitJumperGraceTme += Time.deltaTime;
			
			if(hitJumperGraceTme > 0.2f)
				hitJumper = false;
		}
				
		// While dead or without control, only the stun case shrinks the bubble; all movement and
		// animation logic is skipped.
		if(dead || !canBeControlled){
			if(isStunned){
				iTween.ScaleUpdate(speechBubble, Vector3.zero,0.25f);
				
				if(speechBubble.transform.localScale.x < 0.01f){
					speechBubble.transform.localScale = Vector3.zero;
					growingSpeechBubble = false;
				}
			}
			return;
		}
				
		// Play time counts only while the player can be controlled.
		currentTmpPlayTime += Time.deltaTime;
				
		OrientWithWorld();
		
		Vector3 gravVecNorm = Physics.gravity.normalized;
		// Angle of gravity about z, used to stand the player against it. With gravity (0,-9.81,0)
		// this is atan2(0, 1) = 0 degrees; with gravity pointing to -x it is atan2(-1, 0) = -90
		// degrees.
		float gravityAngle = Mathf.Atan2(gravVecNorm.x , - gravVecNorm.y) * Mathf.Rad2Deg;
		
		// Eases toward the gravity angle at 9.5 times deltaTime per frame; it is skipped while
		// grabbing so the grip orientation holds.
		if(!isGrabbing)
			transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.Euler(0f, 0f, gravityAngle),  Time.deltaTime * 9.5f);
		
		RaycastHit theHit;
		// Ground counts as near only if something lies within 1 unit along gravity.
		bool nearGround = Physics.Raycast( new Ray(transform.position, Physics.gravity.normalized), out theHit, 1f );
		
		// This grounded branch also runs during the first 0.2 s after leaving the ground, which
		// allows late jumps.
		if( nearGround || onAirTime < 0.2f   ){
			if(nearGround && theHit.collider != null){
				oldHit = theHit;
			}
			// Control logic
			if(cameraTiltController == null){
				// Without a tilt controller, left mouse drives jump and grab; with one, right
				// mouse or space does, and pressing also needs canGrabGround.
				if(Input.GetMouseButtonDown(0) && !beingKilled){
	        		wantJump = true;
	        		wantGrab = true;
		        }
			    if(Input.GetMouseButtonUp(0) && !beingKilled){				
	        		wantGrab = false;
	        		// Releasing ends a grab and hands the body back to physics.
	        		if(isGrabbing){
	        			isGrabbing = false;
	        			rigidbody.isKinematic = false;
					}
		        }
			}else{
				if(Input.GetMouseButtonDown(1) || Input.GetKeyDown(KeyCode.Space)){
					if(canGrabGround && !beingKilled){
		        		wantJump = true;
		        		wantGrab = true;
					}
		        }
			    if(Input.GetMouseButtonUp(1) ||  Input.GetKeyUp(KeyCode.Space) ){			    
					if(!beingKilled){
		        		wantGrab = false;
		        		if(isGrabbing){
		        			isGrabbing = false;
		        			rigidbody.isKinematic = false;
						}
					}
		        }
			}
			
		    if(onAirTime < 0.2f){
		    	onAirTime += Time.deltaTime;
		    }
						
		    if(wantJump){
		    	// A jump is allowed inside the window or when not flagged airborne. Setting
		    	// onAirTime to 0.2 and onAir to true allows one jump until the next landing.
		    	if(onAirTime < 0.2f || !onAir){
		    		onAirTime = 0.2f;
		    		onAir = true;
		    		// During the late-jump window the ray may miss, so the stored ground normal
		    		// gives the direction.
		    		if(!nearGround){
		    			rigidbody.AddForce(oldHit.normal * jumpForce, ForceMode.Impulse);
		    		}else{
		    			rigidbody.AddForce(theHit.normal * jumpForce, ForceMode.Impulse);
		    		}
		    		
		    		PlayJumpSound();
		    		StatsManager.AddOneMoreJump();
		    		wantJump = false;
		    	}
		    }
		    
			// Animation priority: being killed, then grabbing, then the speed bands from fastest
			// to slowest.
			if(beingKilled){
				anim.CrossFade("Kill");
			}else if(isGrabbing){
				anim.CrossFade("Grab");
			}else if(rigidbody.velocity.magnitude > slideSpeed){
				if(onStickySurface){
					anim.CrossFade("Walk");
				}else{
					anim.CrossFade("Slide");
					
					// About a 0.5% chance per frame while sliding; slideSoundPlayed limits this to
					// one voice line until speed drops into the walk or stand band.
					if(Random.value > 0.995f){
						if(!slideSoundPlayed){
							slideSoundPlayed = true;
							PlaySlideVoiceSound();
						}
					}
				}
			}else if(rigidbody.velocity.magnitude > runSpeed ){
				if(onStickySurface){
					anim.CrossFade("Walk");
				}else{
					anim.CrossFade("Run");
				}
				
			}else if(rigidbody.velocity.magnitude > walkSpeed){
				if(onStickySurface){
					anim.CrossFade("WalkSticky");
				}else{
					anim.CrossFade("Walk");
				}
				
				slideSoundPlayed = false;
												
				// The walking achievement is reported everywhere except the main menu level.
				if(Application.loadedLevelName != StatsManager.GetMainMenuLevelName()){
					#region Report Achievement
					GameCenterSingleton.Instance.ReportAchievementProgress("com.quadelio.welsaria.grabbity.basicMove", 110f);
				    #endregion
				}
			}else{
				// A landing from Fall plays FallRecover and cross-fades to Stand after 75% of that
				// clip's length.
				if(anim.IsPlaying("Fall")){
					anim.CrossFade("FallRecover");
					StartCoroutine(CrossFadeTo("Stand",anim["FallRecover"].length * .75f));
				}else if(!anim.IsPlaying("FallRecover")){
					anim.CrossFade("Stand");
				}

				slideSoundPlayed = false;
			}
			
			if(growingSpeechBubble){
				// 3.99 counts as fully grown, since the grow target is a scale of 4.
				if(speechBubble.transform.localScale.x >= 3.99f){
					speechBubbleShowTime -= Time.deltaTime;
					if(speechBubbleShowTime <= 0f){
						speechBubbleShowTime = 0f;
						iTween.ScaleUpdate(speechBubble, Vector3.zero,0.25f);
					}
				}else{
					// Bubble not at full size: keep shrinking it, snap to zero once below 0.01 and
					// stop tracking it.
					iTween.ScaleUpdate(speechBubble, Vector3.zero,0.25f);
					
					if(speechBubble.transform.localScale.x < 0.01f){
						speechBubble.transform.localScale = Vector3.zero;
						growingSpeechBubble = false;
					}
				}
			}
		}
		else{
			// First frame off the ground: start the late-jump window and record where the fall
			// began.
			if(!onAir && !isGrabbing){
				onAirTime = 0f;
				onAir = true;
				onAirPosition = transform.position;
			}
			
			// Releasing the grab button is still honoured while airborne.
			if(cameraTiltController == null){
				if(Input.GetMouseButtonUp(0) && !beingKilled){				
	        		wantGrab = false;
	        		if(isGrabbing){
	        			isGrabbing = false;
	        			rigidbody.isKinematic = false;
					}
		        }
			}else{
				if(Input.GetMouseButtonUp(1) || Input.GetKeyUp(KeyCode.Space)){			    
					if(!beingKilled){
		        		wantGrab = false;
		        		if(isGrabbing){
		        			isGrabbing = false;
		        			rigidbody.isKinematic = false;
						}
					}
		        }
			}
		    
			if(isGrabbing){
				anim.CrossFade("Grab");				
			}else{
				// Airborne statistics and the Fall animation apply only when not holding a wall.
				currentTmpAirTime += Time.deltaTime;
				
				onAirTime += Time.deltaTime;
				anim.CrossFade("Fall");
				
				if(allowSpeechBubble){
					
					// Both achievements are reported on every airborne frame past their thresholds
					// of 5 s and 10 s.
					if(onAirTime >= 5f){
						#region Report Achievement
						GameCenterSingleton.Instance.ReportAchievementProgress("com.quadelio.welsaria.grabbity.littleBird", 110f);
					    #endregion
					}
					if(onAirTime >= 10f){
						#region Report Achievement
						GameCenterSingleton.Instance.ReportAchievementProgress("com.quadelio.welsaria.grabbity.eagle", 110f);
					    #endregion
					}
					
	
					if(StatsManager.GetThisAppMayBeHacked()){
						speechBubble.GetComponentInChildren<TextMesh>().text = "buy me!";
					} else if(onAirTime > maxSpeechBubbleAirTime * 4f){
						speechBubble.GetComponentInChildren<TextMesh>().text = "awesome!";
					}else if(onAirTime > maxSpeechBubbleAirTime * 2f){
						speechBubble.GetComponentInChildren<TextMesh>().text = "great!";
					}else{
						speechBubble.GetComponentInChildren<TextMesh>().text = "wow!";
					}
	
					// Past 1.2 s the show timer is refilled every frame and the bubble grows
					// toward 4. The voice line has a 5% chance per frame and plays once per
					// flight, because landing resets onAirSound1Played.
					if(onAirTime > maxSpeechBubbleAirTime){
						if(!onAirSound1Played){
							if(Random.value > 0.95f){
								PlaySlideVoiceSound();	
								onAirSound1Played = true;
							}
						}
						speechBubbleShowTime = maxSpeechBubbleShowTime;
						iTween.ScaleUpdate(speechBubble, Vector3.one * 4f, 0.25f);
						growingSpeechBubble = true;
					}else if(speechBubble.transform.localScale.x >= 3.99f){
						speechBubbleShowTime -= Time.deltaTime;
						if(speechBubbleShowTime <= 0f){
							speechBubbleShowTime = 0f;
							iTween.ScaleUpdate(speechBubble, Vector3.zero,0.25f);
						}
					}else if(growingSpeechBubble){
						if(speechBubble.transform.localScale.x >= 3.99f){
							speechBubbleShowTime -= Time.deltaTime;
							if(speechBubbleShowTime <= 0f){
								speechBubbleShowTime = 0f;
								iTween.ScaleUpdate(speechBubble, Vector3.zero,0.25f);
							}
						}else{
							iTween.ScaleUpdate(speechBubble, Vector3.zero,0.25f);
							
							if(speechBubble.transform.localScale.x < 0.01f){
								speechBubble.transform.localScale = Vector3.zero;
								growingSpeechBubble = false;
							}
						}
					}
				}
			}
		}
	}
    
    #region Collision Detection
    
    /// <summary>
    /// OnTriggerStay calls this every frame as well, so conditions such as low speed at the exit
    /// are re-checked for as long as the overlap lasts.
    /// </summary>
    void OnTriggerEnter(Collider col){
        if(col.CompareTag("Spikes")){
	        // The Spikes component sits two levels above the trigger collider; spikes kill only
	        // when speed exceeds its tolerance.
	        if(rigidbody.velocity.magnitude > col.transform.parent.parent.GetComponent<Spikes>().SpikeSpeedTolerance){
	            Die(DeathReason.Spike);
	        }
        }
        if(col.CompareTag("Smasher")){
            Die(DeathReason.Smasher);
        }
        if(col.CompareTag("Jumper") && !dead){
            hitJumper = true;
            hitJumperGraceTme = 0f;
		    
			if(onAir){
	            
	            // When airborne, the dominant velocity axis is zeroed before the jumper impulse.
	            // For example, velocity (3,-1) loses its x part and keeps -1 on y.
	            if(Mathf.Abs(rigidbody.velocity.x) > Mathf.Abs(rigidbody.velocity.y)){
	                rigidbody.velocity = new Vector3(0f,rigidbody.velocity.y,rigidbody.velocity.z);
	            }else{
	                rigidbody.velocity = new Vector3(rigidbody.velocity.x,0f,rigidbody.velocity.z);
	            }
	        }
	        rigidbody.AddForce(col.transform.parent.GetComponent<Jumper>().GetJumperForceVector(), ForceMode.Impulse);
            col.transform.parent.GetComponent<Jumper>().TriggerJumper();
        }
       
        if(col.CompareTag("Finish")){
            // An exit needs the player nearly still (speed at most 0.25), alive and grounded. The
            // rotation must also be within 1.5 degrees of 90 relative to the door trigger.
            if(rigidbody.velocity.magnitude <= 0.25f && !dead && !onAir){
				
				float angle = Quaternion.Angle(transform.rotation, col.transform.rotation);
				// canBeControlled blocks repeats from OnTriggerStay, because both coroutines clear
				// it before their first yield.
				if(angle <= 91.5f && angle >= 88.5f && canBeControlled){
	                // A door with no next entrance ends the level; otherwise the player travels to
	                // that entrance.
	                if(col.transform.parent.GetComponent<DoorExit>().NextEntrance == null){
						theGameManager.UnlockNextLevel();
						StartCoroutine(ExitCoroutine(col));
					}else{
						StartCoroutine(GotoNextEntranceCoroutine(col.transform.parent.GetComponent<DoorExit>()));
					}
				}
            }
        }
        if(col.CompareTag("Fan")){
            // A fan kills only while it is activated.
            if(col.transform.parent.GetComponent<Fan>().Activated){
                Die(DeathReason.Fan);
            }
        }
        
        if(col.CompareTag("Item")){
        	// The item's parent receives this player to handle the pickup.
        	col.transform.parent.GetComponent<PickableItem>().PickItem(this);
        }
    }
    
    void OnTriggerStay(Collider col){
		OnTriggerEnter(col);
	}
    
    void OnCollisionEnter(Collision col){
                
        // The enemy plays its attack before the player dies.
        if(col.gameObject.CompareTag("Enemy")){
            col.gameObject.GetComponent<Enemy>().Attack();
            Die(DeathReason.Enemy);
        }
        
        if(col.gameObject.CompareTag("Surface")){
            // Sticky and slippery flags set here are cleared in OnCollisionExit; the surface type
            // is read from the collider's parent.
            if(col.transform.parent.GetComponent<Surface>().Type == SurfaceType.Sticky){
            	PlayStickySound();
            	onStickySurface = true;
            }
            if(col.transform.parent.GetComponent<Surface>().Type == SurfaceType.Slippery){
            	PlayStickySound();
            	onSlipperySurface = true;
            }
            
            // DontKillOnFall surfaces reuse the jumper grace window to suppress impact deaths on
            // this landing.
            if(col.transform.parent.GetComponent<Surface>().DontKillOnFall){
				hitJumper = true;
				hitJumperGraceTme = 0f;
            }
        }
		
		// The landing sound plays only on plain surfaces; sticky and slippery surfaces already
		// played their own sound above.
		if(onAir && !onStickySurface && !onSlipperySurface && !dead){
			PlayTouchGroundSound();
		}
		
		// Only the first contact point decides whether this counts as a floor hit.
		ContactPoint contact = col.contacts[0];
        // A dot product above 0.5 means the contact normal is within 60 degrees of the player's
        // up.
        if(Vector3.Dot(contact.normal,transform.up) > 0.5 || !impactFromFloorOnly){
		    if(col.impactForceSum.magnitude > maximumImpact){
		        // Force-based deaths need the Fall animation to be playing and no active jumper
		        // grace.
		        if(anim.IsPlaying("Fall") && deathType != DeathType.None && !hitJumper){
		            if(deathType == DeathType.ImpactOnly){
		            	if(!stunInsteadOfKill)
		                	Die(DeathReason.Falling);
		                else
		                	Stun ();
		            }else{
		                if(onAir && Vector3.Distance(transform.position,onAirPosition) > maximumHitDistance && deathType == DeathType.DistanceOrImpact){
		                	if(!stunInsteadOfKill)
		                    	Die(DeathReason.Falling);
		                    else
		                    	Stun ();
		                }
		            }
		        }
		    }
		    
		    // DistanceOnly ignores impact force; any landing more than maximumHitDistance from the
		    // fall start triggers it.
		    if(onAir && Vector3.Distance(transform.position,onAirPosition) > maximumHitDistance && deathType == DeathType.DistanceOnly){
		    	
                	if(!stunInsteadOfKill)
                    	Die(DeathReason.Falling);
                    else
                    	Stun ();
            }
        
	        GameObject slipperyObj = null;
	        GameObject stickyObj = null;
	        GameObject dustObj = null;
	        
	        // Slippery particles need speed above runSpeed or a landing from the air. Sticky
	        // particles spawn on every sticky contact, and dust covers plain surfaces under the
	        // same speed or landing rule. Each effect is shifted 0.5 units down in local space.
	        if(slipperyParticles != null){
	        	if(rigidbody.velocity.magnitude > runSpeed || onAir){
			        if(onSlipperySurface){
			        	slipperyObj = (GameObject)Instantiate(slipperyParticles,transform.position, transform.rotation);
			        	slipperyObj.transform.Translate(new Vector3(0f,-0.5f,0f), Space.Self);
			        }
	            }
	        }
	        
	        if(stickyParticles != null && onStickySurface){
	        	stickyObj = (GameObject)Instantiate(stickyParticles,transform.position, transform.rotation);
			    stickyObj.transform.Translate(new Vector3(0f,-0.5f,0f), Space.Self);
			}else if(dustParticles != null){
	            if(rigidbody.velocity.magnitude > runSpeed || onAir){
	            	if(!onSlipperySurface && !onStickySurface){
					    dustObj = (GameObject)Instantiate(dustParticles,transform.position, transform.rotation);
					    dustObj.transform.Translate(new Vector3(0f,-0.5f,0f), Space.Self);
					}
	            }
	        }
	        
	        // Landing clears the airborne state and the pending jump, and re-arms the
	        // once-per-flight voice.
	        onAir = false;
			wantJump = false;//stop jumping
			onAirSound1Played = false;
			// Randomises the Stand clip's phase so idle loops do not all start in sync.
			anim["Stand"].normalizedTime = Random.value;
	        if(wantGrab){
	        	// Reads as canGrabAtAnySpeed OR (slow enough AND wall, sticky or slippery). With
	        	// defaults the limit is (0.75 + 1.5) / 2 * 1.6 = 1.8.
	        	if(canGrabAtAnySpeed || (rigidbody.velocity.magnitude < (walkSpeed + runSpeed)/2f * 1.6f) && (col.gameObject.CompareTag("Wall") || onStickySurface || onSlipperySurface)){
			        rigidbody.isKinematic = true;
				    isGrabbing = true;
				    if(canGrabAtAnySpeed){
		        		AlignToClosestWall();
				    }
				    if(Application.loadedLevelName != StatsManager.GetMainMenuLevelName()){
						#region Report Achievement
						GameCenterSingleton.Instance.ReportAchievementProgress("com.quadelio.welsaria.grabbity.firstGrab", 110f);
					    #endregion
				    }
			    }else{
			        // A failed grab clears wantGrab, so holding the button does not retry on the
			        // next contact.
			        wantGrab = false;
			        isGrabbing = false;
			    }
		    }
	    }
    }
    

/// <summary>
/// Accumulated overlap time; it resets only when it passes the limit and triggers a death.
/// </summary>
float playerStuckTolerance = 0f;
float maxPlayerStuckTolerance = 2f;
    void OnCollisionStay(Collision col){
    	if(col.gameObject.CompareTag("Surface")){
            if(col.transform.parent.GetComponent<Surface>().Type == SurfaceType.Sticky){
            	onStickySurface = true;
            	
            	stickyParticleFrequency += Time.deltaTime;
            	GameObject stickyObj = null;
            	
            	// Sticky particles spawn at most about every 0.85 s of contact, and only when
            	// moving faster than walkSpeed.
            	if(stickyParticleFrequency > 0.85f){
	            	if(stickyParticles != null){
			            if(rigidbody.velocity.magnitude > walkSpeed){
			            	stickyObj = (GameObject)Instantiate(stickyParticles,transform.position, transform.rotation);
						    stickyObj.transform.Translate(new Vector3(0f,-0.5f,0f), Space.Self);
						}
		            }
		            stickyParticleFrequency = 0f;
	            }
            }
            if(col.transform.parent.GetComponent<Surface>().Type == SurfaceType.Slippery){
            	onSlipperySurface = true;
            }
        }

		// When the other object's origin is within 0.6 units, the player is pushed one unit along
		// the contact normal each frame. After more than 2 s of accumulated overlap, the player
		// dies.
		if(Vector3.Distance(col.transform.position, transform.position) < 0.6f){
			playerStuckTolerance += Time.deltaTime;
			Vector3 newPosition = transform.position + col.contacts[0].normal.normalized;
			newPosition.z = 0f;
			if(playerStuckTolerance > maxPlayerStuckTolerance){
				playerStuckTolerance = 0f;
				Die(DeathReason.Falling);
			}else
				rigidbody.MovePosition(newPosition);
		}
				
		// Adds a small push away from every touching surface each physics frame.
		rigidbody.AddForce(col.contacts[0].normal);
    }
    
    void OnCollisionExit(Collision col){
    	if(col.gameObject.CompareTag("Surface")){
            if(col.transform.parent.GetComponent<Surface>().Type == SurfaceType.Sticky){
            	onStickySurface = false;
            }
            if(col.transform.parent.GetComponent<Surface>().Type == SurfaceType.Slippery){
            	onSlipperySurface = false;
            }
        }
    }
    
    #endregion
    
    #region World Orientation
    
    /// <summary>
    /// Flips the model's x scale to face the side implied by the surface under the player. The
    /// cross product of the ray direction and the hit normal is compared with forward: positive
    /// keeps scale 2.4, otherwise it becomes -2.4.
    /// </summary>
    public void OrientWithWorld(){
        
        // Facing is frozen while grabbing.
        if(isGrabbing) return;
        
        RaycastHit hit;
        Vector3 gravityDirection = Vector3.Lerp(Physics.gravity, Physics.gravity.normalized, Time.deltaTime);
        Ray ray = new Ray(transform.position, gravityDirection);
        if (Physics.Raycast(ray, out hit)) { 
            // you'll need the plane's axis vector
            Vector3 axis = Vector3.Cross(ray.direction, hit.normal);
         
            float alignment = Vector3.Dot(axis, transform.forward);
             
            // behind for +, in front for -
            if (alignment > 0) {
            	anim.transform.localScale = new Vector3(2.4f, 2.4f, 2.4f);
            } else {
            	anim.transform.localScale = new Vector3(-2.4f, 2.4f, 2.4f);
            }
        }
    }
    
    #endregion
    
    #region headItems
    
    /// <summary>
    /// Toggles between Nothing and Pumpkin; any other head type is left unchanged.
    /// </summary>
    public void SwitchHead(){
    	switch (currentHeadType)
    	{
    	case HeadType.Nothing:
    		SwitchHeadTo(HeadType.Pumpkin);
    		break;
    	case HeadType.Pumpkin:
    		SwitchHeadTo(HeadType.Nothing);
    		break;
    	default:
    		break;
    	}
    }
    
	/// <summary>
	/// Destroys the previous head, spawns the new one under the head reference and persists the
	/// choice so Awake restores it.
	/// </summary>
	public void SwitchHeadTo(HeadType newHeadType){
		if(currentHead != null){
			Destroy(currentHead);
			currentHead = null;
		}
		
		switch (newHeadType)
    	{
    	case HeadType.Nothing:
    		break;
    	case HeadType.Pumpkin:
    		currentHead = (GameObject)Instantiate(pumpkinHeadPrefab,headTranformReference.position, headTranformReference.rotation);
    		currentHead.transform.parent = headTranformReference;
    		// Scale is reset after parenting so the head takes the reference's scale rather than
    		// keeping its world scale.
    		currentHead.transform.localScale = Vector3.one;
    		break;
    	default:
    		break;
    	}
    	
    	currentHeadType = newHeadType;
    	PlayerPrefs.SetString("CurrentHeadType", currentHeadType.ToString());
	}
	
    #endregion	
	
	#region App Callbacks
	
	/// <summary>
	/// Flushes both counters and zeroes them so the same seconds are never added twice.
	/// </summary>
	public void OnApplicationPause(){
		StatsManager.AddTotalTimePlayed(currentTmpPlayTime);
		StatsManager.AddAirborneTime(currentTmpAirTime);
		
		currentTmpPlayTime = 0f;
		currentTmpAirTime = 0f;
	}
	
	public void OnApplicationQuit(){
		StatsManager.AddTotalTimePlayed(currentTmpPlayTime);
		StatsManager.AddAirborneTime(currentTmpAirTime);
		
		currentTmpPlayTime = 0f;
		currentTmpAirTime = 0f;
	}
	
	#endregion
	
	public bool CanBeControlled{
		get{ return canBeControlled;}
		set{canBeControlled = value;}
	}
	
    #region Death Code
    public float MaximumRockImpact{
    	get{return maximumRockImpact;}
    }
    
    public bool IsDead{
        get{return dead;}
        set{dead = value;}
    }
    
	bool isStunned = false;
    public bool IsStunned{
    	get{return isStunned;}
    	set{isStunned = value;}
    }
    
    /// <summary>
    /// Guarded by dead, so the statistics, analytics and coroutine run once per life even if
    /// several hazards fire.
    /// </summary>
    public void Die(DeathReason reason){
        if(!dead){
            PlayDieSound();
			
			// Asks the ads manager for an interstitial only when its instance exists.
			if(AdsChartboostManager.Instance != null){
				AdsChartboostManager.Instance.createInterstitialAd();
			}
			
			#region Total Time Played tracking
			StatsManager.AddTotalTimePlayed(currentTmpPlayTime);
			StatsManager.AddAirborneTime(currentTmpAirTime);
			
			currentTmpPlayTime = 0f;
			currentTmpAirTime = 0f;
			#endregion
			
			#region Deaths Count
            
            
            StatsManager.AddOneMoreDeath(reason);
			
			// Adds one to this level's death count, keyed by scene name.
			StatsManager.SetDeathsLevel(Application.loadedLevelName, StatsManager.GetDeathsLevel(Application.loadedLevelName) + 1);
			
			// Sends an analytics design event built from the level name and death reason, at the
			// death position.
			GA.API.Design.NewEvent(string.Concat("Kill:", Application.loadedLevelName, "Death:",reason.ToString()), transform.position);
			#endregion
			
            // Setting dead makes FixedUpdate freeze the body if stopAtDeath is set, and makes
            // Update skip control.
            dead = true;
            StartCoroutine(DieCoroutine());
            
            #region Report Level Result
			if(OnlineService.Instance != null){
				OnlineService.Instance.SetLevelResultDeath(OnlineService.Instance.UserId, StatsManager.GetCurrentLevel(), StatsManager.GetCurrentSessionNumber(), reason.ToString(), setLevelResultDeathsCallback);
			}
			#endregion
        }
    }
    #region Report Level Result
	private void setLevelResultDeathsCallback(bool result, int errorCode){
	}
    #endregion
    
    // Stun Code
    public void Stun(){
    	StartCoroutine(StunCoroutine());
    }
	
	/// <summary>
	/// Saves the current constraints and freezes everything for the Stunned clip's length, then
	/// restores the saved constraints and control.
	/// </summary>
	IEnumerator StunCoroutine(){
		RigidbodyConstraints originalConstraints = rigidbody.constraints;

		PlayStunSound();

		#region Total Time Played tracking
		StatsManager.AddTotalTimePlayed(currentTmpPlayTime);
		StatsManager.AddAirborneTime(currentTmpAirTime);
		
		currentTmpPlayTime = 0f;
		currentTmpAirTime = 0f;
		#endregion

		CanBeControlled = false;
		isStunned = true;
		rigidbody.constraints = RigidbodyConstraints.FreezeAll;
		anim.Play("Stunned");
		yield return new WaitForSeconds(anim["Stunned"].length);

		CanBeControlled = true;
		isStunned = false;
		rigidbody.constraints = originalConstraints;
	}
	
	
	/// <summary>
	/// Pressing on the character starts a delayed suicide; it is started by name so OnMouseUpTouch
	/// can stop it by the same name.
	/// </summary>
	public void OnMouseDownTouch(){
		if(canBeControlled && !IsDead){
			beingKilled = true;
			StartCoroutine("KillCoroutine");
		}
	}
	
	public void OnMouseUpTouch(){
		beingKilled = false;
		StopCoroutine("KillCoroutine");
	}
	
    
    IEnumerator CrossFadeTo(string newAnimation,float time){
    	yield return new WaitForSeconds(time);
    	anim.CrossFade(newAnimation, 0.5f);
    }
    
    IEnumerator KillCoroutine(){
    	// A release within 0.05 s cancels the death.
    	yield return new WaitForSeconds(0.05f);
        Die(DeathReason.Suicide);
    }
    
    /// <summary>
    /// Spawns death particles shifted 1 unit along local -z and hides every child renderer each
    /// frame for deathTime seconds. It then resets all game buttons and the assigned door, and
    /// destroys the player.
    /// </summary>
    IEnumerator DieCoroutine(){
        GameObject deathParticlesObj = null;
        if(deathParticles != null){
            deathParticlesObj = (GameObject)Instantiate(deathParticles,transform.position, transform.rotation);
            deathParticlesObj.transform.Translate(new Vector3(0f,0f,-1f), Space.Self);
        }
        
        float time = 0f;
        
        while(time < deathTime){
            time += Time.deltaTime;
            
            // hide meshes
            if(time > 0f){
                foreach(Renderer render in GetComponentsInChildren<Renderer>()){
                    render.enabled = false;
                }
            }
            yield return new WaitForEndOfFrame();
        }
        
        GameButton[] buttons = FindObjectsOfType(typeof(GameButton)) as GameButton[];
        foreach(GameButton btn in buttons){
            btn.SetPressed(false,true,true);
        }
        // theDoor must have been set through AssignDoorEntrance, or changed by a checkpoint exit,
        // before this point.
        theDoor.ResetDoor();
        
        Destroy(gameObject);
        yield return 0;
        
        
    }
    
    
    #endregion
    
    #region Advance and Win code
    
    /// <summary>
    /// Entrance reset after death; a door with SetNextEntranceAsCheckpoint replaces it.
    /// </summary>
    private DoorEntrance theDoor;
    private WinGUI theWinGUI;
    private GameManager theGameManager;
    
    public void AssignDoorEntrance(DoorEntrance doorEntrance){
    	theDoor = doorEntrance;
    }
    
    /// <summary>
    /// Door-to-door travel: freeze the player and line it up with the exit, open the door, move
    /// camera and parallax, teleport to the next entrance, play the Enter animation, then restore
    /// physics and control.
    /// </summary>
    IEnumerator GotoNextEntranceCoroutine(DoorExit doorExit){
    	
    	if(doorExit.SetNextEntranceAsCheckpoint)
        	theDoor = doorExit.NextEntrance;
    	
    	iTween.ScaleTo(speechBubble,Vector3.zero,1f);
		
    	canBeControlled = false;
    	
    	// Only an area change closes out the level stats: it snapshots coins, flushes time and
    	// records the extra time since the stored level start.
    	if(doorExit.NextEntrance.AreaToAssignPlayer != CurrentArea){
    		LastCoinsGathered = StatsManager.GetCoinsAmountLevel();
    		LastBigCoinFound = StatsManager.GetBigCoinFoundLevel();
    		
    		StatsManager.AddTotalTimePlayed(currentTmpPlayTime);
			StatsManager.AddAirborneTime(currentTmpAirTime);
			StatsManager.SetLevelExtraTimePlayed(Time.time - StatsManager.GetTimeAmountLevel());
			
			currentTmpPlayTime = 0f;
			currentTmpAirTime = 0f;
    	}
    	
    	
    	yield return new WaitForEndOfFrame();
    	
    	// Faces the door, turns 90 degrees about x and slides to a point 0.25 units below the door
    	// along the new up.
    	transform.rotation = doorExit.transform.rotation;
    	
    	transform.Rotate(new Vector3(90f,0f,0f));
    	Vector3 pos = new Vector3(doorExit.transform.position.x,doorExit.transform.position.y, transform.position.z) - transform.up * 0.25f;
    	iTween.MoveTo(gameObject,pos,1f);
    	anim.CrossFade("Stand");
    	rigidbody.isKinematic = true;
    	GetComponent<CapsuleCollider>().isTrigger = true;
    	GetComponent<CapsuleCollider>().enabled = false;
		
		// Resetting the camera rotation is done only off Android and iPhone.
		if(Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer){
			iTween.RotateTo(theCamera.gameObject, iTween.Hash("rotation", Quaternion.identity.eulerAngles, "time", 0.79f,"easetype",iTween.EaseType.easeInOutSine));
		}
    	
    	yield return new WaitForSeconds(0.79f);
		
		if(Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer){
    		if(cameraTiltController != null)
				cameraTiltController.ResetCamera();
		}
    	anim.CrossFade("Victory_Bronce");
    	
    	yield return new WaitForSeconds(0.45f);
    	PlayJumpSound();
    	
    	yield return new WaitForSeconds(0.15f);
    	PlayDoorSound();
    	doorExit.GetComponentInChildren<Animation>().Play("OpenClose");

    	yield return new WaitForSeconds(1.65f);
    	
    	ParallaxScrollRotation scroll = FindObjectOfType(typeof(ParallaxScrollRotation)) as ParallaxScrollRotation;
		
    	// The parallax layer follows the camera target, offset 1.55 units lower on y.
    	iTween.MoveTo(scroll.gameObject, iTween.Hash("x",doorExit.CameraPosition.x,"y",doorExit.CameraPosition.y - 1.55,"time",1));
    	
    	iTween.MoveTo(theCamera.gameObject, doorExit.CameraPosition, 1f);
    	yield return new WaitForSeconds(1.2f);
    	
    	// The area changes only after the camera move, right before the teleport.
    	CurrentArea = doorExit.NextEntrance.AreaToAssignPlayer;
    	
    	// Places the player 0.15 units behind the entrance along its forward axis.
    	transform.position = doorExit.NextEntrance.transform.position - doorExit.NextEntrance.transform.forward * 0.15f;
    	
    	OrientWithWorld();
    	
    	doorExit.NextEntrance.GetComponentInChildren<Animation>().Play("OpenClose");
    	
    	PlayDoorSound();
    	
    	GetComponentInChildren<Animation>().CrossFade("Enter");
    	GetComponentInChildren<Animation>().CrossFadeQueued("Stand");
    	yield return new WaitForSeconds(1.3f);
    	
    	// Returns control and physics, and restarts the level timer that SetLevelExtraTimePlayed
    	// measures against.
    	CanBeControlled = true;
    	GetComponent<CapsuleCollider>().isTrigger = false;
    	GetComponent<CapsuleCollider>().enabled = true;
    	rigidbody.isKinematic = false;
    	rigidbody.WakeUp();
    	
    	StatsManager.SetTimeAmountLevel(Time.time);
    	
    }
    
    /// <summary>
    /// Level-end flow: stop the game, save scores, pose at the door, zoom the camera, play a
    /// medal-based victory animation and sound, then pop in the WinGUI menu.
    /// </summary>
    IEnumerator ExitCoroutine(Collider col){
		
		GameObject.FindGameObjectWithTag("TransitionTexture").transform.localScale = new Vector3(25f,16f,1f);
		
        // theDoor must be assigned, since the game reset goes through it.
        theDoor.ResetGameAndStop();
		
        iTween.ScaleTo(speechBubble,Vector3.zero,1f);
		
        canBeControlled = false;
		
		// Scores are populated and saved before any visual step, so the delays below do not hold
		// them up.
		theWinGUI.PopulateValues();
		theWinGUI.SaveScores();
		
		theWinGUI.CheckForEndOfLevelAchievements();
		
		#region Total Time Played tracking
		StatsManager.AddTotalTimePlayed(currentTmpPlayTime);
		StatsManager.AddAirborneTime(currentTmpAirTime);
		
		currentTmpPlayTime = 0f;
		currentTmpAirTime = 0f;
		#endregion
		
		yield return new WaitForEndOfFrame();
		// Every MenuSection is moved to x = 100 here; later only the one named WinGUI is brought
		// in front of the camera.
		GameObject[] objs = GameObject.FindGameObjectsWithTag("MenuSection");
		foreach(GameObject menu in objs){
			menu.transform.position = new Vector3(100f,0f,0f);
		}
		
        transform.rotation = col.transform.parent.rotation;
        transform.Rotate(new Vector3(90f,0f,0f));
        Vector3 pos = new Vector3(col.transform.parent.position.x,col.transform.parent.position.y, transform.position.z) - transform.up * 0.25f;
		
		transform.position = pos;
        anim.CrossFade("Stand");
        rigidbody.isKinematic = true;
        GetComponent<CapsuleCollider>().isTrigger = true;
        GetComponent<CapsuleCollider>().enabled = false;
        
        yield return new WaitForEndOfFrame();
        iTween.MoveTo(Camera.current.gameObject, iTween.Hash("position", new Vector3(col.transform.parent.position.x,col.transform.parent.position.y,Camera.current.transform.position.z), "time", 0.85f, "easetype", iTween.EaseType.easeInOutSine));
        
		if(Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer){
			iTween.RotateTo(Camera.current.gameObject, iTween.Hash("rotation", Quaternion.identity.eulerAngles, "time", 0.79f,"easetype",iTween.EaseType.easeInOutSine));
		}
		
		// Tweens ten times the orthographic size toward 30, and UpdateCamera divides by 10. For
		// example, size 5 tweens from 50 to 30 and ends at size 3.
		iTween.ValueTo(this.gameObject, iTween.Hash("from", Camera.current.orthographicSize * 10f,"to",30f, "time", 0.9f, "onupdate","UpdateCamera","easetype",iTween.EaseType.easeInOutSine));
        
        yield return new WaitForSeconds(0.79f);
        
		if(Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer){
    		if(cameraTiltController != null)
				cameraTiltController.ResetCamera();
		}
		
		// Medal 1 to 3 map to their own animation and sound, 4 or more to gold; 0 or below chooses
		// neither.
		int medal = theWinGUI.GetTemporaryMedalsScore();
		
		if(medal == 1){
			anim.CrossFade("Victory");
		}else if(medal == 2){
			anim.CrossFade("Victory_Bronce");
		}else if(medal == 3){
			anim.CrossFade("Victory_Silver");
		}else if(medal >= 4){
			anim.CrossFade("Victory_Gold");
		}
        
        yield return new WaitForSeconds(0.4f);
        
		if(medal == 1){
			PlayOneStarVictorySound();
		}else if(medal == 2){
			PlayTwoStarsVictorySound();
		}else if(medal == 3){
			PlayThreeStarsVictorySound();
		}else if(medal >= 4){
			PlayFourStarsVictorySound();
		}
        
        yield return new WaitForSeconds(0.6f);
        PlayDoorSoundOnly();
        col.GetComponentInChildren<Animation>().Play("OpenClose");
        
        yield return new WaitForSeconds(1.65f);
		
		objs = GameObject.FindGameObjectsWithTag("MenuSection");
		foreach(GameObject menu in objs){
			if(menu.name == "WinGUI"){
			theWinGUI.PlayPopOutSound();
			// The WinGUI root is scaled to a third, its GUI child pops in from zero scale, and one
			// frame later it is placed 0.4 units below the camera centre.
			menu.transform.localScale = Vector3.one * .3333f;
			iTween.ScaleFrom(menu.transform.Find("GUI").gameObject,iTween.Hash("scale",Vector3.zero,"time",0.75f,"easetype",iTween.EaseType.easeOutBack));
			yield return new WaitForEndOfFrame();
			
			menu.transform.position = new Vector3(Camera.current.transform.position.x ,Camera.current.transform.position.y - 0.4f,menu.transform.position.z);
			yield return new WaitForSeconds(0.95f);
			}
		}
		
		theWinGUI.DoDynamicNumberCalculation();
    }
    
    /// <summary>
    /// Receives the tweened value, which was scaled up by 10, and divides it back.
    /// </summary>
    void UpdateCamera(float value){
		theCamera.orthographicSize = value/10f;
	}
    
    #endregion
    
	#region TouchCode
	Camera theCamera;
	CameraTiltController cameraTiltController;
	
	/// <summary>
	/// On Android and iPhone each touch is checked, elsewhere mouse button 0. A press whose ray
	/// hits this object's collider starts the kill, and any release cancels it.
	/// </summary>
	void DetectTouch(){
		if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android){
            foreach(Touch touch in Input.touches){
                if(touch.phase == TouchPhase.Ended){
                    OnMouseUpTouch();
				}else if(touch.phase == TouchPhase.Began){
                    Ray ray = theCamera.ScreenPointToRay(touch.position);
                    RaycastHit hit;
                    if(Physics.Raycast(ray, out hit, Mathf.Infinity)){
                        if(hit.collider.gameObject == gameObject){
                            OnMouseDownTouch();
                        }
                    }
                }
            }
        }else{
            if(Input.GetMouseButtonUp(0)){
                OnMouseUpTouch();
            }else if(Input.GetMouseButtonDown(0)){
                Ray ray = theCamera.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                if(Physics.Raycast(ray, out hit, Mathf.Infinity)){
                    if(hit.collider.gameObject == gameObject){
                        OnMouseDownTouch();
                    }
                }
            }
        }

    #endregion
	}
	
    #region Play Sounds
	
	
	
	/// <summary>
	/// Plays the door effect on the effects source and also tries the arrival voice line.
	/// </summary>
	public void PlayDoorSound(){
		// Every sound helper does nothing unless the SoundON preference, which defaults to 1,
		// equals 1.
		if(PlayerPrefs.GetInt("SoundON",1) == 1){
			iTween.Stab (gameObject,iTween.Hash("audioclip",openDoorSound,"audiosource",myOtherAudioSource,"delay",0f, "volume", AudioManager.Instance.DoorSoundVolume));
		}
		
		PlayLevelArriveVoiceSound();
	}
	
	public void PlayDoorSoundOnly(){
		if(PlayerPrefs.GetInt("SoundON",1) == 1){
			iTween.Stab (gameObject,iTween.Hash("audioclip",openDoorSound,"audiosource",myOtherAudioSource,"delay",0f, "volume", AudioManager.Instance.DoorSoundVolume));
		}
	}
	
	public void PlayLevelArriveVoiceSound(){
		if(PlayerPrefs.GetInt("SoundON",1) == 1){
			// Voice helpers skip silently while the voice source is busy, so voice lines never cut
			// each other off.
			if(!myVoiceAudioSource.isPlaying){
				// Picks a random clip; Random.Range with int bounds excludes the upper bound, so
				// the index stays in range for a non-empty array.
				int index = Random.Range(0,levelArriveSounds.Length);
				iTween.Stab (gameObject,iTween.Hash("audiosource",myVoiceAudioSource,"audioclip",levelArriveSounds[index],"delay",0f, "volume", AudioManager.Instance.GrabbianArriveAtLevelVolume));
			}
		}
	}
	
	public void PlayDieSound(){
		if(PlayerPrefs.GetInt("SoundON",1) == 1){
			iTween.Stab (gameObject,iTween.Hash("audiosource",myOtherAudioSource,"audioclip",dieSound,"delay",0f, "volume", AudioManager.Instance.GrabbianDieSplatVolume));
		}
	}
	
	public void PlayStunSound(){
		if(PlayerPrefs.GetInt("SoundON",1) == 1){
			iTween.Stab (gameObject,iTween.Hash("audiosource",myOtherAudioSource,"audioclip",stunSound,"delay",0f, "volume", AudioManager.Instance.GrabbianStunVolume));
		}
	}
	
	public void PlayJumpSound(){
		if(PlayerPrefs.GetInt("SoundON",1) == 1){
			if(!myVoiceAudioSource.isPlaying){
				int index = Random.Range(0,jumpSound.Length);
				iTween.Stab (gameObject,iTween.Hash("audiosource",myVoiceAudioSource,"audioclip",jumpSound[index],"delay",0f, "volume", AudioManager.Instance.GrabbianGeneralVolume));
			}
		}
	}
	
	public void PlayTouchGroundSound(){
		if(PlayerPrefs.GetInt("SoundON",1) == 1){
				// Effect sounds use the other source and play even while a voice line is running.
				int index = Random.Range(0,touchGroundSounds.Length);
				iTween.Stab (gameObject,iTween.Hash("audiosource",myOtherAudioSource,"audioclip",touchGroundSounds[index],"delay",0f, "volume", AudioManager.Instance.GrabbianTouchGroundVolume));
		}
	}
	
	private void PlayStickySound(){
		if(PlayerPrefs.GetInt("SoundON",1) == 1){
				int index = Random.Range(0,stickySounds.Length);
				iTween.Stab (gameObject,iTween.Hash("audiosource",myOtherAudioSource,"audioclip",stickySounds[index],"delay",0f, "volume", AudioManager.Instance.GrabbianTouchStickyGroundVolume));
		}
	}
	
	public void PlayTakeItemVoiceSound(){
		if(PlayerPrefs.GetInt("SoundON",1) == 1){
			if(!myVoiceAudioSource.isPlaying){
				int index = Random.Range(0,takeItemSounds.Length);
				iTween.Stab (gameObject,iTween.Hash("audiosource",myVoiceAudioSource,"audioclip",takeItemSounds[index],"delay",0f, "volume", AudioManager.Instance.GrabbianGeneralVolume));
			}
		}
	}
	
	private void PlayOneStarVictorySound(){
		if(PlayerPrefs.GetInt("SoundON",1) == 1){
			if(!myVoiceAudioSource.isPlaying){
				int index = Random.Range(0,oneStarVictorySounds.Length);
				iTween.Stab (gameObject,iTween.Hash("audiosource",myVoiceAudioSource,"audioclip",oneStarVictorySounds[index],"delay",0f, "volume", AudioManager.Instance.GrabbianVictoryCelebrationVolume));
			}
		}
	}
	
	private void PlayTwoStarsVictorySound(){
		if(PlayerPrefs.GetInt("SoundON",1) == 1){
			if(!myVoiceAudioSource.isPlaying){
				int index = Random.Range(0,twoStarsVictorySounds.Length);
				iTween.Stab (gameObject,iTween.Hash("audiosource",myVoiceAudioSource,"audioclip",twoStarsVictorySounds[index],"delay",0f, "volume", AudioManager.Instance.GrabbianVictoryCelebrationVolume));
			}
		}
	}
	
	private void PlayThreeStarsVictorySound(){
		if(PlayerPrefs.GetInt("SoundON",1) == 1){
			if(!myVoiceAudioSource.isPlaying){
				int index = Random.Range(0,threeStarsVictorySounds.Length);
				iTween.Stab (gameObject,iTween.Hash("audiosource",myVoiceAudioSource,"audioclip",threeStarsVictorySounds[index],"delay",0f, "volume", AudioManager.Instance.GrabbianVictoryCelebrationVolume));
			}
		}
	}
	
	private void PlayFourStarsVictorySound(){
		if(PlayerPrefs.GetInt("SoundON",1) == 1){
			if(!myVoiceAudioSource.isPlaying){
				int index = Random.Range(0,fourStarsVictorySounds.Length);
				iTween.Stab (gameObject,iTween.Hash("audiosource",myVoiceAudioSource,"audioclip",fourStarsVictorySounds[index],"delay",0f, "volume", AudioManager.Instance.GrabbianVictoryCelebrationVolume));
			}
		}
	}
	
	/// <summary>
	/// Cleared whenever speed falls into the walk or stand band, so only one slide voice plays per
	/// slide.
	/// </summary>
	bool slideSoundPlayed = false;
	
	private void PlaySlideVoiceSound(){
		if(PlayerPrefs.GetInt("SoundON",1) == 1){
			// Slide voice lines are also suppressed while the paused flag is stored in the
			// preferences.
			if(!StatsManager.IsGamePausedInPrefs()){
				if(!myVoiceAudioSource.isPlaying){
					int index = Random.Range(0,slideSounds.Length);
					iTween.Stab (gameObject,iTween.Hash("audiosource",myVoiceAudioSource,"audioclip",slideSounds[index],"delay",0f, "volume", AudioManager.Instance.GrabbianGeneralVolume));
				}
			}
		}
	}
	
	/// <summary>
	/// Reset on each landing so the airborne voice can play once per flight.
	/// </summary>
	bool onAirSound1Played = false;
	
	/// <summary>
	/// Plays the slideSounds entry at the given index on the voice source.
	/// </summary>
	private void PlayOnAirVoiceSound(int index){
		if(PlayerPrefs.GetInt("SoundON",1) == 1){
			if(!StatsManager.IsGamePausedInPrefs()){
				if(!myVoiceAudioSource.isPlaying){
					
					iTween.Stab (gameObject,iTween.Hash("audiosource",myVoiceAudioSource,"audioclip",slideSounds[index],"delay",0f, "volume", AudioManager.Instance.GrabbianGeneralVolume));
				}
			}
		}
	}
	
    #endregion
    
    #region Utility/Helper Code
    
    /// <summary>
    /// Finds the Wall-tagged object whose centre is nearest by linear search. It then line-casts to
    /// that centre and tilts the player so its up matches the hit normal, keeping the original y
    /// angle.
    /// </summary>
    void AlignToClosestWall(){
    	GameObject closestWall = null;
    	float closestDistance = Mathf.Infinity;
    	GameObject[] walls = GameObject.FindGameObjectsWithTag("Wall");
    	foreach(GameObject wall in walls){
    		if(Vector3.Distance(wall.transform.position,transform.position) < closestDistance){
    			closestWall = wall;
    			closestDistance = Vector3.Distance(wall.transform.position,transform.position);
    		}
    	}
    	
    	if(closestWall != null){
    		// Turns off the player's own collider during the line cast so the cast cannot hit the
    		// player, and restores it afterwards.
    		collider.enabled = false;
    		RaycastHit info;
    		float yAngle = transform.rotation.eulerAngles.y;
    		if(Physics.Linecast(transform.position, closestWall.transform.position, out info)){
    			Quaternion surfRot = Quaternion.FromToRotation(Vector3.up, info.normal);
            	transform.rotation = surfRot * Quaternion.AngleAxis(transform.rotation.eulerAngles.y, Vector3.up);
            	transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x,yAngle,transform.rotation.eulerAngles.z);
    		}
    		
    		collider.enabled = true;
        }
    	
    }
    
    #endregion
	
}
