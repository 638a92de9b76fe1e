/*
 * Moves a barricade's Model child between closed (local z 0) and open (local z 1) with iTween when
 * Activate or Deactivate is called. Colliders are switched partway through each move, and a loop
 * sound plays under a cap shared by all barricades. A child named SmashTip carries the same
 * component and forwards its collisions to the barricade two levels up. It kills the player only
 * while that barricade is closing and CanKill is set. A barricade marked as destroyable is
 * destroyed by a hard enough hit and gives back any sound slot it held.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Barricade : MonoBehaviour
{
	#region Fields

	[SerializeField]
	private bool canBeDestroyed = false;
    /// <summary>
    /// Shared by all barricades: counts the loop sounds now playing, checked against AudioManager's
    /// MaxNumberOfBarricadeSounds. Each barricade adds at most one and gives it back when its
    /// motion ends or when it dies.
    /// </summary>
    static public int NumberOfBarricadeSounds = 0; 
	[SerializeField]
	private PlayerArea area;
	[SerializeField]
	private float openTime = 0.5f;
	[SerializeField]
	private float closeTime = 0.5f;
	[SerializeField]
	private float maximumImpact = 10.0f;
	[SerializeField]
	private bool canKill = false;
	[SerializeField]
	private AudioClip barricadeLoopSound;

	private GameObject model;
	private bool falling = false;

	private bool playingLoop = false;
	private AudioSource myAudio;

	/// <summary>
	/// Fallback z scale used when there is no Model child; otherwise Awake replaces it with the
	/// model's own z scale, which is the closed size that DeactivateCoroutine restores.
	/// </summary>
	private float originalScaleZ = 1.15f;

	#endregion

	#region Properties

	public bool CanKill
	{
		get
		{
			return canKill;
		}
		set
		{
			canKill = value;
		}
	}

	public bool IsFalling
	{
		get
		{
			return falling;
		}
		set
		{
			falling = value;
		}
	}

	#endregion

	#region Unity Lifecycle

	public void Awake()
	{
		myAudio = audio;

		if (transform.FindChild("Model") != null)
		{
			model = transform.FindChild("Model").gameObject;
			originalScaleZ = model.transform.localScale.z;
		}
	}

	public void Start()
	{
		// Elite levels, as given by GameManager's LevelsDecoType for the current level, get the
		// black tint.
		if(((GameManager)GameObject.FindObjectOfType(typeof(GameManager))).LevelsDecoType[StatsManager.GetCurrentLevel()] == LevelDecoType.Elite)
		{
			SwitchTextureToElite();
		}
	}
	#endregion

	#region Protected Methods

	public void OnCollisionEnter(Collision col)
	{
		// A SmashTip sits two levels below its barricade (root, Model, SmashTip), so
		// transform.parent.parent is the owning barricade. The hit is forwarded there so the
		// root's impact check also runs, and the player dies only while that barricade is closing
		// and allowed to kill.
		if (gameObject.name == "SmashTip")
		{
			if (transform.parent.parent.GetComponent<Barricade>() != null)
			{
				transform.parent.parent.GetComponent<Barricade>().OnCollisionEnter(col);
			}
			if (col.gameObject.CompareTag("Player") 
			    && transform.parent.parent.GetComponent<Barricade>().IsFalling
			    && transform.parent.parent.GetComponent<Barricade>().CanKill)
			{
				col.gameObject.GetComponent<Player>().Die(DeathReason.Smasher);
			}
		}
		else if (col.impactForceSum.magnitude > maximumImpact && canBeDestroyed)
		{
			// Example: with maximumImpact 10, a hit whose summed impact force has magnitude 12
			// destroys a destroyable barricade; a magnitude of exactly 10 does not.
			Die();
		}
	}

	public void Activate()
	{
		StartCoroutine(ActivateCoroutine());
	}

	public void Deactivate()
	{
		StartCoroutine(DeactivateCoroutine());
	}

	public void Die()
	{
		// A barricade destroyed mid-motion gives back its loop sound slot.
		if (playingLoop)
		{
			playingLoop = false;
			NumberOfBarricadeSounds--;
		}
		Destroy(gameObject);
	}

	private IEnumerator ActivateCoroutine()
	{
		if (gameObject.name != "SmashTip")
		{
			// The sound plays only when the model is not yet at the target, depth 1, the open
			// position.
			if (new Vector3(model.transform.localPosition.x, model.transform.localPosition.y, 1.0f) != model.transform.localPosition)
			{
				PlayBarricadeLoopSound();
			}
			iTween.Stop(gameObject);
			falling = false;
			
			// Opens by sliding the model to local z 1 while shrinking its z scale to 85%, so 1.15
			// becomes about 0.98; when the tween ends, DisableCollider also turns off the SmashTip
			// collider.
			iTween.MoveTo(
					model,
					iTween.Hash(
					"islocal", true,
					"position", new Vector3(model.transform.localPosition.x, model.transform.localPosition.y, 1.0f),
					"time", openTime, 
					"easetype", iTween.EaseType.easeOutSine,
					"oncomplete", "DisableCollider",
					"oncompletetarget", gameObject)
					);
			iTween.ScaleTo(
				model,
				iTween.Hash(
				"islocal", true,
				"z", originalScaleZ*0.85f,
				"time", openTime, 
				"easetype", iTween.EaseType.easeOutSine)
				);
			
			// The root collider goes off 30% into the opening (0.15 s for openTime 0.5), and the
			// loop sound stops once the full openTime has passed, which returns its slot.
			yield return new WaitForSeconds(openTime * 0.3f);
			collider.enabled = false;
			
			yield return new WaitForSeconds(openTime * 0.7f);
			myAudio.loop = false;

			if (playingLoop)
			{
				playingLoop = false;
				myAudio.Stop();
				NumberOfBarricadeSounds--;
			}
		}
	}

	private IEnumerator DeactivateCoroutine()
	{
		// Without a Model child there is nothing to move, so closing does nothing.
		if (model == null)
		{
			yield break;
		}

		if (gameObject.name != "SmashTip")
		{
			if (new Vector3(model.transform.localPosition.x, model.transform.localPosition.y, 0f) != model.transform.localPosition)
			{
				PlayBarricadeLoopSound();
			}
			model = transform.FindChild("Model").gameObject;
			iTween.Stop(gameObject);
			// Closing slides the model back to local z 0 and restores its original z scale.
			iTween.MoveTo(
					model,
					iTween.Hash(
					"islocal", true,
					"position", new Vector3(model.transform.localPosition.x, model.transform.localPosition.y, 0f),
					"time", closeTime, 
					"easetype", iTween.EaseType.easeOutSine)
					);
			iTween.ScaleTo(
				model,
				iTween.Hash(
				"islocal", true,
				"z", originalScaleZ,
				"time", closeTime, 
				"easetype", iTween.EaseType.easeOutSine)
				);

			
			// For the last 70% of closeTime the colliders are on and falling is true, and this is
			// the window in which a SmashTip kills a player; for closeTime 0.5 it runs from 0.15 s
			// to 0.5 s.
			yield return new WaitForSeconds(closeTime*0.3f);

			collider.enabled = true;
			model.transform.FindChild("SmashTip").GetComponent<BoxCollider>().enabled = true;
			falling = true;
			yield return new WaitForSeconds(closeTime* 0.7f);

			falling = false;
			myAudio.loop = false;

			if (playingLoop)
			{
				playingLoop = false;
				myAudio.Stop();
				NumberOfBarricadeSounds--;
			}
		}
		
		yield return 0;
	}

	/// <summary>
	/// Runs as the iTween oncomplete of the opening tween: switches off the root collider and the
	/// SmashTip's BoxCollider so the open barricade blocks nothing.
	/// </summary>
	private void DisableCollider()
	{
		if (gameObject.name != "SmashTip")
		{
			model = transform.FindChild("Model").gameObject;
			collider.enabled = false;
			GameObject smashTip = transform.FindChild("Model").FindChild("SmashTip").gameObject;
			smashTip.GetComponent<BoxCollider>().enabled = false;
		}
	}

	public void PlayBarricadeLoopSound()
	{
		// Plays only when sound is on in PlayerPrefs, a slot is free under the shared cap, and
		// this barricade's area is the player's current area; otherwise the motion is silent.
		if (PlayerPrefs.GetInt("SoundON", 1) == 1 && NumberOfBarricadeSounds < AudioManager.Instance.MaxNumberOfBarricadeSounds && area == Player.CurrentArea)
		{
			// A barricade turned back midway already holds its slot.
			if (!playingLoop)
			{
				NumberOfBarricadeSounds++;
			}
			playingLoop = true;

			if (myAudio == null)
			{
				myAudio = audio;
			}

			myAudio.loop = true;
			myAudio.volume = AudioManager.Instance.BarricadeSoundVolume;
			myAudio.clip = barricadeLoopSound;
			myAudio.Play();
		}
	}

	#endregion

	#region Texture Management
	/// <summary>
	/// Tints the first Renderer found on this object or its children black.
	/// </summary>
	public void SwitchTextureToElite()
	{
		gameObject.GetComponentInChildren<Renderer>().material.color = Color.black;
	}
	#endregion
}
