/*
 * Controls a rock that stays kinematic at its placed position until StartToMove hands it to
 * physics. Jumper triggers give it an impulse, and smasher, fan or enemy triggers destroy it when
 * the matching flag is set. Hitting the player or an enemy kills them when kilsInstantly is set or
 * when the impact exceeds their positive MaximumRockImpact. Die hides the rock and returns it to
 * its start, and Reset makes it visible, solid and kinematic again.
 */
using System;
using UnityEngine;

public class Rock : MonoBehaviour
{
	#region Fields

	[SerializeField]
	private bool canBeDestroyedbySmasher = false;
	[SerializeField]
	private bool canBeDestroyedbyFan = false;
	[SerializeField]
	private bool canBeDestroyedbyEnemy;
	[SerializeField]
	private bool kilsInstantly;
	[SerializeField]
	private bool showParticlesOnDeath;
	[SerializeField]
	private GameObject deathParticles;
	[SerializeField]
	private AudioClip[] instantKillRockSounds;

	private float rockStuckTolerance = 0;
	private Vector3 initialPosition = Vector3.zero;
	float maxrockStuckTolerance = 2f;

	#endregion

	#region Unity Lifecycle

	public void Awake()
	{
		initialPosition = transform.position;
		rigidbody.isKinematic = true;
	}

	// Use this for initialization
	public void Start()
	{
		if(((GameManager)GameObject.FindObjectOfType(typeof(GameManager))).LevelsDecoType[StatsManager.GetCurrentLevel()] == LevelDecoType.Elite)
		{
			SwitchTextureToElite();
		}
	}
	#endregion

	#region Protected Methods

	public void OnTriggerEnter(Collider col)
	{
		if (col.CompareTag("Jumper"))
		{
			rigidbody.velocity = Vector3.zero;
			// The rock's velocity is cleared first so the jumper's impulse alone sets its new
			// motion.
			rigidbody.AddForce(col.transform.parent.GetComponent<Jumper>().GetJumperForceVector(),ForceMode.Impulse);
			col.transform.parent.GetComponent<Jumper>().TriggerJumper();
		}

		if (col.CompareTag("Smasher") && canBeDestroyedbySmasher)
		{
			Die();
		}

		if (col.CompareTag("Fan") && canBeDestroyedbyFan)
		{
			Die();
		}

		if (col.CompareTag("Enemy") && canBeDestroyedbyEnemy)
		{
			Die();
		}
	}

	public void OnCollisionEnter(Collision col)
	{
		if (col.gameObject.GetComponent<Player>() != null)
		{
			// A MaximumRockImpact of 0 or below means impacts never kill unless the rock kills
			// instantly; for example, with a threshold of 5 an impact of 6 kills.
			if (kilsInstantly || (col.impactForceSum.magnitude > col.gameObject.GetComponent<Player>().MaximumRockImpact
				&& col.gameObject.GetComponent<Player>().MaximumRockImpact > 0))
			{
				col.gameObject.GetComponent<Player>().Die(DeathReason.Rock);
			}
		}

		if (col.gameObject.GetComponent<Enemy>() != null)
		{
			if (kilsInstantly || (col.impactForceSum.magnitude > col.gameObject.GetComponent<Enemy>().MaximumRockImpact
				&& col.gameObject.GetComponent<Enemy>().MaximumRockImpact > 0))
			{
				col.gameObject.GetComponent<Enemy>().Die();
			}

			if (canBeDestroyedbyEnemy)
				Die();
		}

		if (kilsInstantly)
		{
			PlayInstantKillHitSound();
		}
	}

	public void OnCollisionExit(Collision col)
	{
		rockStuckTolerance = 0.0f;
	}

	/// <summary>
	/// Handles a rock pressed close to another body. Within 0.6 units of that body's position, the
	/// rock is pushed one unit along the contact normal, keeping its start z, and contact time
	/// builds up. After more than 2 s (about 101 frames of 0.02 s) it jumps back to its start, and
	/// leaving contact resets the count.
	/// </summary>
	public void OnCollisionStay(Collision col)
	{
		if ((Vector3.Distance(col.transform.position,transform.position) < 0.6f))
		{
			rockStuckTolerance += Time.deltaTime;

			Vector3 newPos = transform.position + col.contacts[0].normal.normalized;
			
			if (rockStuckTolerance > maxrockStuckTolerance)
			{
				rockStuckTolerance = 0f;
				rigidbody.MovePosition(initialPosition);
			}
			else
			{
				newPos.z = initialPosition.z;
				rigidbody.MovePosition(newPos);
			}
		}

		// Every contact frame also adds a small push along the first contact normal.
		rigidbody.AddForce(col.contacts[0].normal);
	}

	#endregion

	#region Public Methods

	public void Die()
	{
		// A hidden rock counts as already dead, so repeated calls spawn no extra particles.
		if (GetComponentInChildren<MeshRenderer>().enabled)
		{

			if (showParticlesOnDeath)
			{
				Instantiate(deathParticles, transform.position, Quaternion.identity);
			}
			
			transform.position = initialPosition;
			GetComponentInChildren<MeshRenderer>().enabled = false;
			GetComponent<SphereCollider>().enabled = false;
		}
	}

	public void Reset()
	{
		transform.rotation = Quaternion.identity;
		transform.position = initialPosition;
		GetComponentInChildren<MeshRenderer>().enabled = true;
		GetComponent<SphereCollider>().enabled = true;
		rigidbody.isKinematic = true;
	}

	public void StartToMove()
	{
		rigidbody.isKinematic = false;
		rigidbody.WakeUp();
	}

	public void PlayInstantKillHitSound()
	{
		if (PlayerPrefs.GetInt("SoundON", 1) == 1 && instantKillRockSounds.Length > 0)
		{
			// Random.Range with ints excludes the upper bound, so with three clips the index is 0,
			// 1 or 2.
			int randomSound = UnityEngine.Random.Range(0, instantKillRockSounds.Length);
			iTween.Stab(
				gameObject,
				iTween.Hash("audioclip", instantKillRockSounds[randomSound], "delay", 0f, "volume", AudioManager.Instance.KillingRockHitSoundVolume)
				);
		}
	}

	#endregion

	#region Texture Management
	public void SwitchTextureToElite()
	{
		gameObject.GetComponentInChildren<Renderer>().material.color = Color.black;
	}
	#endregion
}
