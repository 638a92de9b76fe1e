/*
 * Runs one enemy that crawls along walls in a Unity scene. Update sends each frame to a movement
 * routine for the enemy's type, and collisions and triggers either turn the enemy (TurnBack,
 * TurnAround, TurnOver, DecideCourseOfAction) or kill it. Die starts DieCoroutine, which can chain
 * Respawn and then StartToMove after set delays. The instance state shared by these paths is the
 * turning flag, the hitWallGraceTime countdown and the dead and canMove flags. Static counters,
 * shared by every enemy, cap how many copies of a sound play at once: a Play method raises a
 * counter and a later step lowers it. Reset and Respawn leave the enemy kinematic and still at its
 * start pose, and it only moves once StartToMove runs.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Uses a Rigidbody, a CapsuleCollider, a child transform named "Model" and a child Animation that
/// may hold "Walk", "Idle", "Attack" and "Hurt" clips; the code looks each clip up before it plays
/// it, except "Hurt" and the "Walk" in TurnOver.
/// </summary>
public class Enemy : MonoBehaviour 
{	
    //the numbers of enemies doing a certain sound
    public static int NumberOfEnemyDeathSounds = 0, NumberOfEnemyYellowSounds = 0, NumberOfEnemyBlueSounds = 0, NumberOfEnemyBlueStepSounds = 0, NumberOfEnemyRedSounds = 0, NumberOfEnemyRedTeleportSounds = 0;


    //the type of this enemy
	[SerializeField]
	private EnemyType enemyType;
	
    //maxium enemy-rock impact for the enemy not to die
    [SerializeField]
	private float maximumImpact = 10;

    //maximum distance fell or jumped before dying
	[SerializeField]
	private float maximumHitDistance = 4;

    //maximum enemy-rock impact for the rock not to die
    [SerializeField]
    private float maximumRockImpact = 10;
	public float MaximumRockImpact 
    {
		get { return maximumRockImpact; }
	}
	
    //does it do impact or distance death
    private DeathType deathType = DeathType.DistanceOrImpact;

    //doest it die at spikes?
    [SerializeField]
    private bool slowMovementOnSpikes = true;

    //enenmy particles
	[SerializeField]
	private GameObject deathParticles, respawnParticles, enemyFollowParticles, enemyFollowRespawnParticles;

    //speed of the enemy
	[SerializeField]
	private float speed = 5;

    //variables about movement and respawn
    [SerializeField]
    private bool gotoOtherSide;
    /// <summary>
    /// Copy of the serialized gotoOtherSide, taken in Awake before any turn. TurnBack flips
    /// gotoOtherSide on every call, so Reset and Respawn restore the flag from this copy.
    /// </summary>
    private bool originalGoToTheOtherSide;
    /// <summary>
    /// FixedUpdate freezes physics only when this and dead are both true; nothing in this class
    /// changes it.
    /// </summary>
    bool stopAtDeath = true;
	bool canMove = true;
    /// <summary>
    /// Set by Die, DiePermanently and AttackCoroutine. While it is true Update skips all movement
    /// and FixedUpdate turns the body kinematic and disables its collider.
    /// </summary>
    bool dead = false;
    /// <summary>
    /// Set when the enemy touches a Surface marked DontKillOnFall. While it is true, impact death
    /// is skipped; Update clears it 0.2 s after the last such contact.
    /// </summary>
    bool hitJumper = false;
    /// <summary>
    /// When true, the impact and fall checks in OnCollisionEnter run only for contacts whose normal
    /// is within 60 degrees of straight up against gravity (dot product above 0.5).
    /// </summary>
    [SerializeField]
    bool impactFromFloorOnly = false;
    [SerializeField]
	private bool canActivateButtons = true;

    //number of respawns
	[SerializeField]
	private int numberOfRespawns = 1;

    //respawn time
	[SerializeField]
	private float respawnTime = 4;

    //variables about current movement state
    private float speedSpikesModifier = 1;
	/// <summary>
	/// Local direction of travel. AlignToClosestWall sets it to (1,0,0), so velocity runs along
	/// transform.right; until that happens it stays zero and the movement updates hold the enemy
	/// still.
	/// </summary>
	private Vector3 movementVector = Vector3.zero;	
    /// <summary>
    /// Captured in Awake after the start-up turns. Reset and Respawn both return the enemy to this
    /// pose.
    /// </summary>
    private Vector3 initialPosition;
    private Quaternion initialRotation;

	public bool CanMove 
    {
		get { return canMove; }
		set { canMove = value; }
	}

    public bool IsDead
    {
        get { return dead; }
        set { dead = value; }
    }

	public bool CanActivateButtons
	{
		get{ return canActivateButtons; }
	}

	public EnemyType EnemyType
	{
		get {return enemyType;}
	}

    //information that controls the gravity based enemies
    bool onAir = false;
    /// <summary>
    /// Position where a gravity-based enemy last lost ground. At the next floor contact the
    /// distance from here is the fall height: leaving ground at y=10 and landing at y=5 gives 5,
    /// which beats the default maximumHitDistance of 4 and kills the enemy.
    /// </summary>
    Vector3 onAirPosition = Vector3.zero;

    //the area the enemy is on
    [SerializeField]
    private PlayerArea area;

    /// <summary>
    /// DecideCourseOfAction compares distances to this player. It is found in Start, and found
    /// again in StartToMove if it is still null.
    /// </summary>
    private Player player;
    /// <summary>
    /// Once DiePermanently sets this, no code here clears it, and DieCoroutine skips the respawn
    /// branch.
    /// </summary>
    private bool permaDeath = false;

    [SerializeField]
    private AudioClip dieSound;

    [SerializeField]
    private AudioClip[] dieStationarySounds;

    [SerializeField]
    private AudioClip[] growlSounds;

    [SerializeField]
    private AudioClip[] yellowSounds;

    [SerializeField]
    private AudioClip[] blueStepSounds;

    [SerializeField]
    private AudioClip[] blueSounds;

    [SerializeField]
    private AudioClip[] redSounds;

    [SerializeField]
    private AudioClip[] redTeleportSounds;

    /// <summary>
    /// Set by the blue, yellow and red patrol sounds when they take a slot in a shared counter.
    /// DoPeriodicGrowlSounds gives that slot back half a second later.
    /// </summary>
    private bool couldMakePatrolSound = false;
    /// <summary>
    /// Set by PlayDieSound when it takes a death-sound slot. DieCoroutine clears it and lowers the
    /// counter.
    /// </summary>
    private bool couldMakeDeathSound = false;
    private AudioSource MyAudioSource;

	/// <summary>
	/// With gotoOtherSide true, TurnBack turns the body 180 degrees, picks the Model's z-scale sign
	/// for that heading and flips the flag to false; the extra world rotation then brings the
	/// heading back. With it false, the two TurnBack calls cancel out in heading and flag. In both
	/// branches the model scale and the 0.25 s wall grace time are left set.
	/// </summary>
	public void Awake() 
    {
        originalGoToTheOtherSide = gotoOtherSide;

        //set initial positions
	    if (gotoOtherSide) 
        {
			TurnBack ();
	        transform.Rotate(new Vector3(0,180,0), Space.World);
		}
		else
        {
		    TurnBack ();
			TurnBack ();
        }
       
        // Read after the turns above, so a respawn reproduces the same heading and model scale.
        initialPosition = transform.position;
        initialRotation = transform.rotation;

        //start animations
        if (GetComponentInChildren<Animation>()["Walk"] != null)
        {
            // Walk playback speed equals movement speed, so speed 5 plays the clip five times
            // faster than authored.
            GetComponentInChildren<Animation>()["Walk"].speed = speed;
        }
	}
    
    public void Start()
    {
        player = (Player)FindObjectOfType(typeof(Player));

        if (EnemyType == EnemyType.Patrol)
        {
            MyAudioSource = gameObject.AddComponent<AudioSource>();
            MyAudioSource = gameObject.AddComponent<AudioSource>();
        }
    }

    //do growling periodically
    private IEnumerator DoPeriodicGrowlSounds()
    {
        // Loops until the enemy is dead. Each pass waits a random 5 to 15 s (4 to 8 s for
        // Stationary, since Random.value is in 0..1), plays the type's sound, holds any slot it
        // took for 0.5 s and then gives it back. GravityBased has no case, so its passes only wait
        // the 0.5 s and a frame.
        while (true)
        {
            //wait growl sounds
            if (IsDead) yield break;
            
            //enemy is now making sounds
            couldMakePatrolSound = false;
            // couldMakePatrolSound is cleared before the wait, so the release below only undoes a
            // slot that this pass took. Example: Random.value 0.3 waits 5 + 3 = 8 s.
            switch (EnemyType)
            {
                case EnemyType.Patrol:
                    yield return new WaitForSeconds(5 + Random.value * 10);
                    if (IsDead) yield break;
                    PlayBlueSound();
                    break;

                case EnemyType.Patrol360:
                    yield return new WaitForSeconds(5 + Random.value * 10);
                    if (IsDead) yield break;
                    PlayYellowSound();
                    break;

                case EnemyType.Follow:
                    yield return new WaitForSeconds(5 + Random.value * 10);
                    if (IsDead) yield break;
                    PlayRedSound();
                    break;

                case EnemyType.Stationary:
                    yield return new WaitForSeconds(4 + Random.value * 4);
                    if (IsDead) yield break;
                    PlayGrowlSound();
                    break;
            }


            // The dead check after each wait stops the loop before it plays or releases anything
            // once Die has run.
            if (IsDead) yield break;

            yield return new WaitForSeconds(0.5f);

            //restore number of patrols doing sound
            if (couldMakePatrolSound)
            {
                // Stationary growls take no slot, so there is no case for them here.
                switch (EnemyType)
                {
                    case EnemyType.Patrol:
                        NumberOfEnemyBlueSounds--;
                        break;

                    case EnemyType.Patrol360:
                        NumberOfEnemyYellowSounds--;
                        break;

                    case EnemyType.Follow:
                        NumberOfEnemyRedSounds--;
                        break;
                }
            }

            yield return new WaitForEndOfFrame();
        }
    }

    //stop physics when dead
	public void FixedUpdate() 
    {
        // Runs every physics step while dead, so the body stays frozen even if something
        // re-enables it; StartToMove undoes all three settings.
        if (dead && stopAtDeath)
        {
            rigidbody.isKinematic = true;
            GetComponent<CapsuleCollider>().isTrigger = true;
            GetComponent<CapsuleCollider>().enabled = false;
        }
	}

    public void Update()
    {
        //hit jumper things
        if (hitJumper)
        {
            // hitJumperGraceTme counts up from 0, and OnCollisionEnter resets it to 0 on each
            // touch of a jumper surface. hitJumper therefore clears 0.2 s after the last contact.
            hitJumperGraceTme += Time.deltaTime;
            if (hitJumperGraceTme > 0.2f)
            {
                hitJumper = false;
            }
        }

        //hit wall glue
        hitWallGraceTime = Mathf.Max(hitWallGraceTime - Time.deltaTime, -0.1f);

        //no movement when inactive
        if (dead || !canMove)
        {
            // Stationary enemies keep their renderer as it is, so DieCoroutine's Hurt clip or the
            // boss death animation can stay visible.
            if (dead && enemyType != EnemyType.Stationary)
                GetComponentInChildren<Renderer>().enabled = false;
            else if (enemyType != EnemyType.Stationary)
                GetComponentInChildren<Renderer>().enabled = true;

            return;
        }

        //do type updates separatedly
        switch (enemyType)
        {
            case EnemyType.GravityBased:
                DoGravityBasedUpdate();
                break;

            case EnemyType.Patrol:
                DoPatrolUpdate();
                break;

            case EnemyType.Patrol360:
                DoPatrol360Update();
                break;

            case EnemyType.Follow:
                DoFollowUpdate();
                break;

            case EnemyType.Stationary:
                break;
        }
    }

    //adds speed modifier and handles death
    public void OnTriggerEnter(Collider col)
    {	
        // Spike handling. If speed is above the spikes' tolerance and slowing is on, the modifier
        // becomes tolerance / speed / 2: tolerance 2 and speed 5 give 0.2, so the enemy moves at 1
        // unit/s. Without slowing, the enemy dies. At or below the tolerance the modifier is a
        // flat 0.5.
        if (col.CompareTag("Spikes"))
        {
            //can we go through spikes
            if (speed > col.transform.parent.GetComponent<Spikes>().SpikeSpeedTolerance)
            {
                if (slowMovementOnSpikes)
                {
                    speedSpikesModifier = col.transform.parent.GetComponent<Spikes>().SpikeSpeedTolerance / speed;
                    speedSpikesModifier /= 2;
                    if (GetComponentInChildren<Animation>()["Idle"] != null)
                    {
                        GetComponentInChildren<Animation>()["Idle"].speed = speedSpikesModifier;
                    }
                }
                else
                    Die();
            }
            else
                if (slowMovementOnSpikes) speedSpikesModifier = 0.5f;
        }
        // A smasher or an activated fan kills on contact. Die ignores repeat calls, so triggering
        // again every step has no further effect.
        if (col.CompareTag("Smasher"))
        {
            Die();
        }
        if ((col.CompareTag("Fan") && col.transform.parent.GetComponent<Fan>().Activated))
        {
            Die();
        }
    }

    /// <summary>
    /// Re-runs the enter logic every physics step. A fan switched on while the enemy is already
    /// inside still kills it, and the spike modifier keeps being applied.
    /// </summary>
    public void OnTriggerStay(Collider col)
    {
        OnTriggerEnter(col);
    }

    //clear speed modifier
    public void OnTriggerExit(Collider col)
    {   
        // Leaving the spikes puts the modifier and the Idle animation speed back to 1.
        if (col.CompareTag("Spikes"))
        {
            speedSpikesModifier = 1;

            if (GetComponentInChildren<Animation>()["Idle"] != null)
            {
                GetComponentInChildren<Animation>()["Idle"].speed = speedSpikesModifier;
            }
        }
    }	

    /// <summary>
    /// hitWallGraceTime is set by TurnBack and TurnAround and counts down each frame in Update to a
    /// floor of -0.1. Wall reactions and floor probes act only when it is at or below 0.
    /// hitJumperGraceTme is the timer for hitJumper.
    /// </summary>
    float hitWallGraceTime = 0, hitJumperGraceTme = 0;

    //turn back or over, or take course of action towards the player
    public void OnCollisionEnter(Collision col) 
    {
        //check layer	
        if (col.gameObject.CompareTag("Button")) return;

        //wall or barricade: turn over or back
        if (!turning)
        {
            // Walls, barricades and smashers are acted on only when no turn is in progress and the
            // wall grace timer has run out.
            if (col.gameObject.CompareTag("Wall") || col.gameObject.CompareTag("Barricade") || col.gameObject.CompareTag("Smasher"))
            {
                //check hit wall grace time
                if (hitWallGraceTime <= 0)
                {
                    //check for patrol 360
                    if (enemyType == EnemyType.Patrol360)
                    {
                        // Patrol360 climbs onto the wall it hit through TurnAround, which turns
                        // back instead for barricades and smashers.
                        StartCoroutine(TurnAround(col.gameObject));
                    }
                    //check for follow type
                    else if (enemyType == EnemyType.Follow)
                    {
                        //take a move choice
                        if (hitWallGraceTime < 0)
                        {
                            // Follow enemies weigh the player's position only once the timer has
                            // gone negative. At exactly zero, as before the first Update, they
                            // simply turn back.
                            DecideCourseOfAction(col);
                        }
                        //forcefully turn back
                        else 
                        {
                            TurnBack();
                        }
                    }
                    //turn back if patrol
                    else
                    {
                        TurnBack();
                    }
                }
            }
        }
    
        //hit-hop the jumper
        if (col.gameObject.CompareTag("Surface") && col.transform.parent.GetComponent<Surface>().DontKillOnFall)
        {       
            // Starts or restarts the 0.2 s window in which impact death is skipped.
            hitJumper = true; 
            hitJumperGraceTme = 0;
        }

        //die from impact forces
        ContactPoint contact = col.contacts[0];
        // Only the first contact point is checked. Any contact that passes this test also clears
        // onAir, which ends the fall measurement.
        if (Vector3.Dot(contact.normal, -Physics.gravity.normalized) > 0.5 || impactFromFloorOnly == false)
        {
	        //enemy dies from impacts
            if (col.impactForceSum.magnitude > maximumImpact && deathType != DeathType.None && !hitJumper)
	        {
                if (deathType == DeathType.ImpactOnly)
                    Die();
                else if (onAir && Vector3.Distance(transform.position, onAirPosition) > maximumHitDistance && deathType == DeathType.DistanceOrImpact)
                    Die();
	        }

            //enemy die from high fall
            if (onAir && Vector3.Distance(transform.position, onAirPosition) > maximumHitDistance && deathType == DeathType.DistanceOrImpact)
            {
                Die();
            }

            //not in Air if there was a depth contact
            onAir = false;
        }
    }

    //pushes enemies downwards
    public void OnCollisionStay(Collision col)
    {
        // Pushes the body against the contact normal every physics step it is touching something, so
        // it stays pressed to the surface it crawls on.
        rigidbody.AddForce(-col.contacts[0].normal);
        
        // Re-running the enter logic every step lets wall turns and landing checks fire while
        // contact lasts; turning and the grace timer keep it from acting on every step.
        OnCollisionEnter(col);
    }

    //enemy dies
    public void Die()
    {
        // The dead guard makes repeated calls count once. Stationary deaths are not added to
        // StatsManager. StopAllCoroutines ends the growl loop and any turn in progress, and
        // iTween.Stop halts turn tweens.
        if (!dead)
        {
            if (enemyType != EnemyType.Stationary)
                StatsManager.AddOneMoreEnemyDeath();

            StopAllCoroutines();
            iTween.Stop(this.gameObject);
            dead = true;
            StartCoroutine(DieCoroutine());
        }
    }

    //die permanently
    public void DiePermanently()
    {
        // Sets permaDeath even when the enemy is already dead. An enemy that was still alive dies
        // here without being counted in StatsManager.
        if (!permaDeath)
        {
            permaDeath = true;

            if (!dead)
            {
                StopAllCoroutines();
                iTween.Stop(this.gameObject);
                dead = true;
                StartCoroutine(DieCoroutine());
            }
        }
    }

    //reset 
    public void Reset()
    {
        // Returns the enemy to its start pose, visible, idle, kinematic and unable to move.
        // Enemies that crawl are then snapped to the nearest wall, and StartToMove is needed to
        // set them going.
        StopAllCoroutines();
        iTween.Stop(this.gameObject);
        transform.position = initialPosition;
        transform.rotation = initialRotation;

        // Faces the model 180 degrees about y, the same model pose Respawn sets.
        transform.Find("Model").localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
        GetComponentInChildren<Renderer>().enabled = true;
        dead = false;

        if (GetComponentInChildren<Animation>()["Idle"] != null)
        {
            GetComponentInChildren<Animation>().Play("Idle");
        }

        if (GetComponent<CapsuleCollider>() != null)
        {
            GetComponent<CapsuleCollider>().enabled = true;
        }

        // Held still until StartToMove clears both flags.
        canMove = false;
        rigidbody.isKinematic = true;

        switch (enemyType)
        {
            case EnemyType.GravityBased:
                break;

            case EnemyType.Patrol:
                AlignToClosestWall();
                break;

            case EnemyType.Patrol360:
                AlignToClosestWall();
                break;

            case EnemyType.Follow:
                AlignToClosestWall();
                break;

            case EnemyType.Stationary:

                break;
        }

        // If the stored flag is true, TurnBack reverses the heading from initialRotation and flips
        // the flag back to false.
        gotoOtherSide = originalGoToTheOtherSide;
        if (gotoOtherSide) TurnBack(); 

        // Started by name so that StopCoroutine("DoPeriodicGrowlSounds") in DieCoroutine can stop
        // it; Unity stops a coroutine by name only when it was started by name.
        StartCoroutine("DoPeriodicGrowlSounds");
    }

    //triggers for level changes
    public void StartToMove()
    {
        // Clears dead and turning, switches physics back on and, except for Stationary, snaps to
        // the nearest wall. Reset, Respawn and DieCoroutine all rely on this to get the enemy
        // moving again.
        if (player == null) player = (Player)FindObjectOfType(typeof(Player));
        
        dead = false;
        canMove = true;
        turning = false;

        if (GetComponentInChildren<Animation>()["Walk"] != null)
        {
            GetComponentInChildren<Animation>().CrossFade("Walk");
        }

        if (GetComponent<CapsuleCollider>() != null)
        {
            GetComponent<CapsuleCollider>().enabled = true;
            // FixedUpdate made the collider a trigger at death, so it has to become solid again
            // here.
            GetComponent<CapsuleCollider>().isTrigger = false;
        }
        rigidbody.isKinematic = false;
        rigidbody.WakeUp();

        if (enemyType != EnemyType.Stationary)
            AlignToClosestWall();
    }
    
    //start the attack animation
    public void Attack()
    {
        // AttackCoroutine marks the enemy dead without Die: no StatsManager count, no death sound
        // and no respawn, but movement stops and FixedUpdate freezes the body.
        StartCoroutine(AttackCoroutine());
    }

    //attack coroutine
    private IEnumerator AttackCoroutine()
    {
        canMove = false;
        dead = true;

        if (GetComponentInChildren<Animation>()["Attack"] != null && enemyType != EnemyType.Stationary)
        {
            GetComponentInChildren<Animation>().CrossFade("Attack");

            // Waits three quarters of the Attack clip before blending to Idle; a 1.2 s clip blends
            // after 0.9 s.
            yield return new WaitForSeconds(GetComponentInChildren <Animation>()["Attack"].length*0.75f);
        }

        if (GetComponentInChildren<Animation>()["Idle"] != null)
        {
            GetComponentInChildren<Animation>().CrossFade("Idle");
        }  
    }

    //it tries to follow the player, decides wether to jump over or turn back
    private void DoFollowUpdate()
    {
        // The probe starts half a unit above the enemy and looks 0.8 units down for floor. With no
        // floor and the grace timer expired, DecideCourseOfAction runs with a null collision,
        // which chooses between the ledge moves. Otherwise the enemy walks.
        if (!turning)
        {
            Ray ray = new Ray(transform.position + transform.up * 0.5F, transform.up * -1);
            RaycastHit hit;

            if (!Physics.Raycast(ray.origin, ray.direction, out hit, 0.8f) && hitWallGraceTime <= 0)
            {
                DecideCourseOfAction(null);
            }
            else
            {
                rigidbody.velocity = transform.TransformDirection(movementVector) * speed * speedSpikesModifier;
            }

            //jump over stuff
            if (Random.value > 0.6f)
            {
                // On about 40% of frames (Random.value > 0.6) the enemy checks for a ceiling
                // within 1.25 units. If the linecast one unit ahead at half height hits nothing
                // and an upward ray from 0.25 units back hits something within 3 units, TurnOver
                // moves it onto that surface.
                ray = new Ray(transform.position + transform.up * 0.5f, transform.up);
                if (Physics.Raycast(ray, 1.25f))
                {
                    int floorLayer = ~LayerMask.NameToLayer("Wall");

                    if (!Physics.Linecast(transform.position + transform.up*0.5f, transform.position + transform.up*0.5f + transform.right, floorLayer))
                    {
                        ray = new Ray(transform.position + transform.up - transform.right * 0.25f, transform.up);
                        if (Physics.Raycast(ray, out hit, 3.0f, floorLayer))
                        {
                            StartCoroutine(TurnOver(hit.transform.gameObject));
                        }
                    }
                }
            }
        }
    }

    //Patrol360: turn back or turn around if hitting a wall
    private void DoPatrol360Update()
    {
        // The probe starts 0.25 units ahead and looks 1.6 units down. With no ground,
        // TurnAround(null) wraps the enemy over the edge. Ground tagged barricade or smasher makes
        // it turn back.
        if (!turning)
        {
            Ray ray = new Ray(transform.position + transform.up * 0.5F + transform.right*0.25f, transform.up * -1);
            RaycastHit hit;

            //should do a turn around
            if (!Physics.Raycast(ray.origin, ray.direction, out hit, 1.6f))
            {
                
                StartCoroutine(TurnAround(null));
                return;
            }
            else
            {
                if (hit.transform != null)
                {
                    if (hit.transform.CompareTag("Barricade") || hit.transform.CompareTag("Smasher"))
                    {
                        TurnBack();
                        return;
                    }
                }

                rigidbody.velocity = transform.TransformDirection(movementVector) * speed * speedSpikesModifier;
            }
        }
    }

    //just turn back
    private void DoPatrolUpdate()
    {   
        // Plain patrol: if there is no floor within 0.8 units and the grace timer has run out,
        // turn back; otherwise keep walking.
        Ray ray = new Ray(transform.position + transform.up * 0.5F, transform.up * -1);
        RaycastHit hit;

        if (!Physics.Raycast(ray.origin, ray.direction, out hit, 0.8f) && hitWallGraceTime <= 0)
        {
            TurnBack();
        }
        else
        {
            rigidbody.velocity = transform.TransformDirection(movementVector) * speed * speedSpikesModifier;
        }
    }

    //tries to align to gravity
    private void DoGravityBasedUpdate()
    {
        //gravity based movement is very basic
        if (!dead && enemyType == EnemyType.GravityBased)
        {
            // angle = atan2(g.x, -g.y) in degrees. Gravity (0,-9.81,0) gives 0; gravity along +x
            // gives 90. The lerp factor is deltaTime × 9.5, about 0.16 per frame at 60 fps, so the
            // enemy eases toward the new up direction.
            Vector3 gravityDirection = Physics.gravity.normalized;
            float angle = Mathf.Atan2(gravityDirection.x, -gravityDirection.y) * Mathf.Rad2Deg;

            transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.Euler(0, 0, angle), Time.deltaTime * 9.5f);

            //on air stuff
            if (!Physics.Raycast(new Ray(transform.position, Physics.gravity.normalized), 1f))
            {
                // Records where the fall began only on the first frame without ground within one
                // unit, so the measured height covers the whole fall.
                if (!onAir)
                {
                    onAir = true;
                    onAirPosition = transform.position;
                }
            }
        }
    }

    //align the local enemy orientation to the close wall
    private void AlignToClosestWall()
    {
        // Picks the wall whose transform position is nearest, whatever its surface shape. If no
        // object is tagged Wall, nothing changes.
        GameObject closestWall = null;
        float closestDistance = Mathf.Infinity;

        GameObject[] walls = GameObject.FindGameObjectsWithTag("Wall");
        foreach (GameObject wall in walls)
        {
            if (Vector3.Distance(wall.transform.position, transform.position) < closestDistance)
            {
                closestWall = wall;
                closestDistance = Vector3.Distance(wall.transform.position, transform.position);
            }
        }

        //found a wall
        if (closestWall != null)
        {
            // The enemy's own collider is switched off so the linecast does not hit the enemy
            // itself.
            collider.enabled = false;

            RaycastHit hit;
            float yAngle = transform.rotation.eulerAngles.y;

            // When the line toward the wall's centre hits a surface, up is aligned to that
            // surface's normal, the enemy moves to the hit point with z fixed at 0.2, movement
            // runs along local x, and the earlier y angle is put back.
            if (Physics.Linecast(transform.position, closestWall.transform.position, out hit))
            {
                Quaternion rot = Quaternion.FromToRotation(Vector3.up, hit.normal);
                transform.rotation = rot * Quaternion.AngleAxis(transform.rotation.eulerAngles.y, Vector3.up);

                Vector3 pos = hit.point;
                pos.z = 0.2f;
                transform.position = pos;

                movementVector = new Vector3(1, 0, 0);
                transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, yAngle, transform.rotation.eulerAngles.z);
            }
            
            // Turned back on whether or not the linecast hit.
            collider.enabled = true;
        }
    }
    
    //stay in death position and then respawn
    private IEnumerator Respawn()
    {
        // Moves to the start pose and stays hidden for 0.5 s while the respawn particles play. It
        // then shows the enemy, resets it to idle, freezes it and redoes Awake's orientation
        // steps. DieCoroutine calls StartToMove 1 s after starting this, which is after these
        // steps finish.
        iTween.Stop(this.gameObject);
        transform.position = initialPosition;
        transform.rotation = initialRotation;

        foreach (Renderer rend in GetComponentsInChildren<Renderer>())
        {
            rend.enabled = false;
        }     

        GameObject respawnParticlesObj = null;
        if (respawnParticles != null)
        {
            respawnParticlesObj = (GameObject)Instantiate(respawnParticles, transform.position, transform.rotation);     
            respawnParticlesObj.transform.Rotate(new Vector3(0, 180, 0), Space.World);
            // The particles are offset one unit up and half a unit along z in world space from the
            // spawn point.
            respawnParticlesObj.transform.Translate(new Vector3(0, 1, 0.5f), Space.World);
        }

        yield return new WaitForSeconds(0.5f);

        foreach (Renderer rend in GetComponentsInChildren<Renderer>())
        {
            rend.enabled = true;
        }     

        dead = false;
        transform.Find("Model").localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
        GetComponentInChildren<Renderer>().enabled = true;
        
        if (GetComponentInChildren<Animation>()["Idle"] != null && EnemyType != EnemyType.Stationary)
        {
            GetComponentInChildren<Animation>().Play("Idle");
        }

        GetComponent<CapsuleCollider>().enabled = true;

        // Stays kinematic and still until StartToMove runs.
        canMove = false;
        rigidbody.isKinematic = true;
        switch (enemyType)
        {
            case EnemyType.GravityBased:
                break;

            case EnemyType.Patrol:
                AlignToClosestWall();
                break;

            case EnemyType.Patrol360:
                AlignToClosestWall();
                break;

            case EnemyType.Follow:
                AlignToClosestWall();
                break;
        }

        // Repeats Awake's turn sequence so the heading and model scale match the first spawn.
        gotoOtherSide = originalGoToTheOtherSide;
        if (gotoOtherSide)
        {
            TurnBack();
            transform.Rotate(new Vector3(0, 180, 0), Space.World);
        }
        else
        {
            TurnBack();
            TurnBack();
        }
    }

    /// <summary>
    /// True while TurnAround or TurnOver is moving the enemy; movement updates and wall reactions
    /// skip while it is set.
    /// </summary>
    bool turning = false; //avoids double turnbacks

    /// <summary>
    /// Tweens a quarter turn over 0.65 s. Given a wall it turns +90 about z and moves (0.8, 0.2)
    /// locally, climbing onto the wall. Given null (a ledge) it turns -90 and moves (0.1, -0.2),
    /// wrapping down over the edge, and sets the timer to -0.1. After 0.8 s it snaps to the nearest
    /// wall and clears turning.
    /// </summary>
    private IEnumerator TurnAround(GameObject wall)
    {
        turning = true;
        hitWallGraceTime = 0.2f;

        //check for barricade
        if (wall != null)
        {
            // A barricade or smasher gets a plain turn back and a fresh growl loop instead of a
            // climb.
            if (wall.CompareTag("Barricade") || wall.CompareTag("Smasher"))
            {
                TurnBack();
                turning = false;

                StopAllCoroutines();
                StartCoroutine("DoPeriodicGrowlSounds");

                yield return null;
            }
        }

        // Velocity is zeroed so that only the tweens move the enemy during the turn.
        rigidbody.velocity = Vector3.zero;
        
        Vector3 addPosToMove = new Vector3(0.8f, 0.2f, 0);
        Vector3 rotAdd = new Vector3(0, 0, 90);
        
        if (wall == null)
        {
            rotAdd = new Vector3(0, 0, -90);
            addPosToMove = new Vector3(0.1f, -0.2f, 0);

            //disables the other turnaround
            hitWallGraceTime = -0.1f;
        }

        iTween.RotateAdd(gameObject, iTween.Hash("amount", rotAdd, "time", 0.65f, "easetype", iTween.EaseType.linear));
        iTween.MoveAdd(gameObject, iTween.Hash("amount", addPosToMove, "time", 0.65f, "islocal", true, "easetype", iTween.EaseType.linear));
        
        // The wait runs 0.15 s past the tween time so the tweens finish before the enemy realigns.
        yield return new WaitForSeconds(0.8f);
        
        AlignToClosestWall();
        
        turning = false;

        yield return 0;
    }

    /// <summary>
    /// Moves a Follow enemy to the surface above. A linecast from one unit up toward the target's
    /// centre gives the landing point. The enemy hides for 0.1 s, flips 180 degrees about world z,
    /// is placed at that point with z 0.2, reappears 0.7 s later, realigns and turns back.
    /// </summary>
    private IEnumerator TurnOver(GameObject wall)
    {
        if (wall != null)
        {
            if (wall.CompareTag("Barricade") || wall.CompareTag("Smasher"))
            {
                TurnBack();

                StopAllCoroutines();
                StartCoroutine("DoPeriodicGrowlSounds");

                yield break;
            }
        }

        int layer = ~LayerMask.NameToLayer("Wall");

        RaycastHit raycastHit;
        Physics.Linecast(transform.position + transform.up, wall.transform.position, out raycastHit, layer);
        Vector3 pos = raycastHit.point;

        // A zero point or a null collider means the linecast found nothing, and the enemy stays
        // where it is.
        if (pos != Vector3.zero && raycastHit.collider != null)
        {
            pos.z = 0.2f;

            rigidbody.velocity = Vector3.zero;
            turning = true;
            Vector3 rotAdd = new Vector3(0, 0, 180);
            
            if (enemyFollowParticles != null)
            {
                Instantiate(enemyFollowParticles, transform.position + transform.up * 0.5f, Quaternion.Euler(new Vector3(0, 180, 0)));
                PlayRedTeleportSound();
            }

            GetComponentInChildren<Renderer>().enabled = false;
            collider.enabled = false;

            yield return new WaitForSeconds(0.1f);

            GetComponentInChildren<Animation>().CrossFade("Walk");
            transform.Rotate(rotAdd, Space.World);
            transform.position = pos;

            if (enemyFollowRespawnParticles != null)
            {
                Instantiate(enemyFollowRespawnParticles, pos + transform.up * 0.5f, Quaternion.Euler(new Vector3(0, 180, 0)));
            }
        
            yield return new WaitForSeconds(0.7f);

            GetComponentInChildren<Renderer>().enabled = true;
            collider.enabled = true;

            AlignToClosestWall();

            hitWallGraceTime = 0.2f;
            // TurnBack also sets the grace timer to 0.25 and flips gotoOtherSide, which keeps the
            // next wall contact from turning the enemy again.
            TurnBack();

            turning = false;
        }

        yield return 0;
    }

    /// <summary>
    /// Stops the named growl loop and plays the death sound before particles spawn half a unit
    /// toward -z. Stationary enemies die in place with no respawn.
    /// </summary>
    private IEnumerator DieCoroutine()
    {
        StopCoroutine("DoPeriodicGrowlSounds");
        PlayDieSound();

        //stationary types do another thing
        //instantiate death particles
        GameObject deathParticlesObj = null;
        if (deathParticles != null)
        {
            deathParticlesObj = (GameObject)Instantiate(deathParticles, transform.position, transform.rotation);
            deathParticlesObj.transform.Translate(new Vector3(0, 0,-0.5f), Space.World);
        }

        if (enemyType == EnemyType.Stationary)
        {
            canMove = false;

            //do boss die animation if Boss
            if (GetComponent<FinalBoss>())
            {
                GetComponent<FinalBoss>().PlayDieAnimation();
            }
            //else, just die
            else
            {
                // Non-boss stationary enemies lose their collider, play Hurt, and hide once the
                // clip ends.
                GetComponent<CapsuleCollider>().enabled = false;
                GetComponentInChildren<Animation>().CrossFade("Hurt");
                yield return new WaitForSeconds(GetComponentInChildren<Animation>()["Hurt"].length);
                GetComponentInChildren<Renderer>().enabled = false;
            }

            yield break;
        }

        canMove = false;

        GetComponentInChildren<Renderer>().enabled = false;
        GetComponent<CapsuleCollider>().enabled = false;

        //enemy is ready to be respawned
        if (numberOfRespawns != 0 && !permaDeath)
        {
            // A negative count respawns without limit, because it is never decremented and never
            // reaches 0. A count of 1 allows one respawn and then reaches 0.
            if (numberOfRespawns > 0) numberOfRespawns--;

            // Timeline with the default respawnTime of 4: hidden for 4 s, Respawn shows the enemy
            // 0.5 s later, and StartToMove runs 1 s after Respawn starts.
            yield return new WaitForSeconds(respawnTime);

            //respawn anim if needed
            StartCoroutine(Respawn());

            yield return new WaitForSeconds(1f);

            //move again if needed
            StartToMove();
        }

        // A quarter second after this point, any death-sound slot taken is handed back.
        yield return new WaitForSeconds(0.25f);

        // The slot taken in PlayDieSound is given back here, a quarter second later, only if a
        // sound played and the counter was raised.
        if (couldMakeDeathSound)
        {
            couldMakeDeathSound = false;
            NumberOfEnemyDeathSounds--;
        }

        yield return 0;
    }

    private void DecideCourseOfAction(Collision col)
    {
        // distanceBehind is measured from half a unit behind the enemy and distanceBeyond from 2
        // units above it. After a wall hit, distanceBehind < distanceBeyond means the player is
        // behind rather than over the wall. If col is null, distanceBeyond is measured from 2 units
        // ahead and 2 units down instead, which is the ledge below.
        float distanceBehind = Vector3.Distance(transform.TransformPoint(new Vector3(-0.5f, 0, 0)), player.transform.position);
        float distanceBeyond = Vector3.Distance(transform.TransformPoint(new Vector3(0, 2, 0)), player.transform.position);

        if (col == null)
        {
            distanceBeyond = Vector3.Distance(transform.TransformPoint(new Vector3(2, -2, 0)), player.transform.position);
        }

        // The player is nearer the point behind the enemy. Half the time the enemy turns back.
        // Otherwise it tries to jump over: if the linecast one unit ahead at half height hits
        // nothing and an upward ray from 0.25 units back hits something within 3 units, TurnOver
        // moves it there; if not, it does nothing this call.
        if (distanceBehind < distanceBeyond)
        {
            if (Random.value > 0.5f)
            {
                TurnBack();
            }
            else
            {
                //jump over
                int floorLayer = ~LayerMask.NameToLayer("Wall");

                if (!Physics.Linecast(transform.position + transform.up * 0.5f, transform.position + transform.up * 0.5f + transform.right, floorLayer))
                {
                    Ray ray = new Ray(transform.position + transform.up - transform.right * 0.25f, transform.up);
                    RaycastHit hit;
                    if (Physics.Raycast(ray, out hit, 3.0f, floorLayer))
                    {
                        StartCoroutine(TurnOver(hit.transform.gameObject));
                        return;
                    }
                }
            }
        }
        else 
        {
            //has hit a wall do a turn around
            if (col != null)
            {
                // A wall (tested by the collider's parent tag), barricade or smasher goes to
                // TurnAround, which climbs walls and turns back at the other two.
                if (col.transform.parent.CompareTag("Wall") || col.transform.CompareTag("Barricade") || col.transform.CompareTag("Smasher"))
                {
                    StartCoroutine(TurnAround(col.gameObject));
                    return;
                }
                // Other obstacles: half the time turn back. Otherwise jump over as above, turning
                // back if no surface above is found.
                if (Random.value > 0.5f)
                {
                    TurnBack();
                }
                else
                {
                    //jump over
                    int floorLayer = ~LayerMask.NameToLayer("Wall");

                    if (!Physics.Linecast(transform.position + transform.up * 0.5f, transform.position + transform.up * 0.5f + transform.right, floorLayer))
                    {
                        Ray ray = new Ray(transform.position + transform.up - transform.right * 0.25f, transform.up);
                        RaycastHit hit;
                        if (Physics.Raycast(ray, out hit, 3.0f, floorLayer))
                        {
                            StartCoroutine(TurnOver(hit.transform.gameObject));
                        }
                        else
                            TurnBack();
                    }
                }
            }
            //has jumped to air, do a turn around
            else
            {   
                // After losing the floor, a probe one unit ahead looks 0.8 units down. Empty space
                // or an ordinary surface leads to wrapping over the edge with TurnAround(null),
                // and a barricade or smasher leads to turning back.
                Ray ray = new Ray(transform.position + transform.right, transform.up * -1);
                RaycastHit hit;

                if (!Physics.Raycast(ray.origin, ray.direction, out hit, 0.8f))
                {
                    StartCoroutine(TurnAround(null));
                }
                else
                {
                    //check if its something to stay
                    if (hit.transform != null && !hit.transform.CompareTag("Barricade") && !hit.transform.CompareTag("Smasher"))
                    {
                        StartCoroutine(TurnAround(null));
                    }
                    else
                    {
                        TurnBack();
                    }
                }
            }
        }
    }

    //turn back
    private void TurnBack()
    {
        // Turns 180 degrees about world y, then sets the Model's z-scale sign from the new local
        // yaw: below 10 degrees gives positive and anything else gives negative. So yaw 0 keeps +z
        // and yaw 180 uses −z. The 0.25 s grace stops floor probes and wall contacts from turning
        // the enemy straight back.
        transform.Rotate(0, 180, 0, Space.World);

        if (transform.localRotation.eulerAngles.y < 10)
        {
            transform.Find("Model").localScale = new Vector3(transform.Find("Model").localScale.x, transform.Find("Model").localScale.y, Mathf.Abs(transform.Find("Model").localScale.z));
        }
        else
        {
            transform.Find("Model").localScale = new Vector3(transform.Find("Model").localScale.x, transform.Find("Model").localScale.y, -Mathf.Abs(transform.Find("Model").localScale.z));
        }

        hitWallGraceTime = 0.25f;
        gotoOtherSide = !gotoOtherSide;
    }

    //play the die sound
    public void PlayDieSound()
    {
        // Plays only with the "SoundON" preference at 1 (the default), the player in this enemy's
        // area and a clip set. Random.Range with ints excludes the upper bound, so the index runs
        // from 0 to Length − 1. Stationary death sounds have no cap.
        if (enemyType == EnemyType.Stationary)
        {
            if (PlayerPrefs.GetInt("SoundON", 1) == 1 && Player.CurrentArea == area && dieStationarySounds != null)
            {
                int index = Random.Range(0, dieStationarySounds.Length);

                iTween.Stab(gameObject, iTween.Hash("audioclip", dieStationarySounds[index], "delay", 0.0f, "volume", AudioManager.Instance.EnemyBossDieSoundVolume));
            }
        }
        else
        {
            if (PlayerPrefs.GetInt("SoundON", 1) == 1 && Player.CurrentArea == area && dieSound != null && NumberOfEnemyDeathSounds < AudioManager.Instance.MaxNumberOfEnemyDeathSounds)
            {
                // Other types take a shared death-sound slot only while under the AudioManager
                // maximum. DieCoroutine releases the slot.
                couldMakeDeathSound = true;
                NumberOfEnemyDeathSounds++;
                iTween.Stab(gameObject, iTween.Hash("audioclip", dieSound, "delay", 0.0f, "volume", AudioManager.Instance.EnemyNormalDieSoundVolume));
            }
        }
    }

    //play a growling sound
    public void PlayGrowlSound()
    {   
        // Plays through the AudioSource exposed by a FinalBoss component on the same object, with
        // no cap.
        if (PlayerPrefs.GetInt("SoundON", 1) == 1 && Player.CurrentArea == area && growlSounds != null)
        {
            int index = Random.Range(0, growlSounds.Length);

            iTween.Stab(gameObject, iTween.Hash("audiosource", GetComponent<FinalBoss>().MyAudioSource, "audioclip", growlSounds[index], "delay", 0.0f, "volume", AudioManager.Instance.EnemyBossGrowlSoundVolume));
        }
    }

    //play a growling sound
    public void PlayYellowSound()
    {
        // Same gate as the other sounds, plus the yellow cap. The slot taken here is released by
        // DoPeriodicGrowlSounds 0.5 s later.
        if (PlayerPrefs.GetInt("SoundON", 1) == 1 && Player.CurrentArea == area && yellowSounds != null && NumberOfEnemyYellowSounds < AudioManager.Instance.MaxNumberOfEnemyYellowSounds)
        {
            couldMakePatrolSound = true;
            NumberOfEnemyYellowSounds++;
            int index = Random.Range(0, yellowSounds.Length);

            iTween.Stab(gameObject, iTween.Hash("audioclip", yellowSounds[index], "delay", 0.0f, "volume", AudioManager.Instance.EnemyYellowSoundVolume));
        }
    }

    //play a growling sound
    public void PlayBlueSound()
    {
        // Blue patrol sound. The slot is handled like the yellow one, against its own counter and
        // cap.
        if (PlayerPrefs.GetInt("SoundON", 1) == 1 && Player.CurrentArea == area && blueSounds != null && NumberOfEnemyBlueSounds < AudioManager.Instance.MaxNumberOfEnemyBlueSounds)
        {
            couldMakePatrolSound = true;
            NumberOfEnemyBlueSounds++;
            int index = Random.Range(0, blueSounds.Length);

            iTween.Stab(gameObject, iTween.Hash("audioclip", blueSounds[index], "delay", 0.0f, "volume", AudioManager.Instance.EnemyBlueSoundVolume));
        }
    }
    
    //play a step sound
    public void PlayBlueStepSound()
    {
        // Capped like the others, but the slot taken here stays taken until RestoreBlueStepSound
        // is called.
        if (PlayerPrefs.GetInt("SoundON", 1) == 1 && Player.CurrentArea == area && blueStepSounds != null && NumberOfEnemyBlueStepSounds < AudioManager.Instance.MaxNumberOfEnemyBlueStepSounds)
        {
            NumberOfEnemyBlueStepSounds++;
            int index = Random.Range(0, blueStepSounds.Length);

            // Uses the AudioSource that Start adds to Patrol enemies.
            iTween.Stab(gameObject, iTween.Hash("audiosource", MyAudioSource, "audioclip", blueStepSounds[index], "delay", 0.0f, "volume", AudioManager.Instance.EnemyBlueStepSoundVolume));
        }
    }

    /// <summary>
    /// Gives back one blue step slot. Each call should match one step that PlayBlueStepSound
    /// actually played.
    /// </summary>
    public void RestoreBlueStepSound()
    {
        NumberOfEnemyBlueStepSounds--;
    }

    //play a growling sound
    public void PlayRedSound()
    {   
        // Red growl for Follow enemies. The slot is handled like the blue and yellow ones.
        if (PlayerPrefs.GetInt("SoundON", 1) == 1 && Player.CurrentArea == area && redSounds != null && NumberOfEnemyRedSounds < AudioManager.Instance.MaxNumberOfEnemyRedSounds)
        {
            couldMakePatrolSound = true;
            NumberOfEnemyRedSounds++;
            int index = Random.Range(0, redSounds.Length);

            iTween.Stab(gameObject, iTween.Hash("audioclip", redSounds[index], "delay", 0.0f, "volume", AudioManager.Instance.EnemyRedSoundVolume));
        }
    }

    /// <summary>
    /// Called from TurnOver when follow particles are set. It raises its counter but plays without
    /// checking a cap.
    /// </summary>
    public void PlayRedTeleportSound()
    {   
        if (PlayerPrefs.GetInt("SoundON", 1) == 1 && Player.CurrentArea == area && redTeleportSounds != null)
        {
            NumberOfEnemyRedTeleportSounds++;
            int index = Random.Range(0, redTeleportSounds.Length);

            iTween.Stab(gameObject, iTween.Hash("audioclip", redTeleportSounds[index], "delay", 0.0f, "volume", AudioManager.Instance.EnemyRedTeleportSoundVolume));
        }
    }
}
