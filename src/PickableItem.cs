/*
 * Collectible coin or trophy that spins its Model child. When PickItem is called with the player,
 * it records the pickup in StatsManager, sends a GA design event, spawns a bonus effect and plays
 * a sound. Reset shows an item hidden by an earlier pickup again.
 */
using UnityEngine;

public class PickableItem : MonoBehaviour
{
	#region Fields

	[SerializeField]
	private ItemType itemType = ItemType.Coin;
	[SerializeField]
	private int scoreValue = 1;
	[SerializeField]
	private float coinRotationSpeed = 7.5f;
	[SerializeField]
	private bool restoreOnDeath = true;
	[SerializeField]
	private GameObject itemBonusPrefab;
	[SerializeField]
	private AudioClip grabCoinSound;
	[SerializeField]
	private AudioClip grabStarSound;

	private GameObject model;

	#endregion

	#region Unity Lifecycle

	public ItemType ItemType
	{
		get
		{
			return itemType;
		}
	}
	
	public void Start ()
	{
		model = transform.FindChild("Model").gameObject;
	}
	
	public void Update ()
	{
		switch (itemType)
		{
		case ItemType.Coin:
			// Coins have their scale forced every frame; trophies spin at half the coin speed.
			transform.localScale = new Vector3(1.55f,1f,1.55f);
			model.transform.RotateAroundLocal(Vector3.forward, coinRotationSpeed * Time.deltaTime);
			break;
		case ItemType.Trophy:
			model.transform.RotateAroundLocal(Vector3.forward, coinRotationSpeed * 0.5f * Time.deltaTime);
			break;
		}
	}
	#endregion

	#region Public Methods

	public void PickItem(Player player)
	{
		// Items restored on death are only hidden and made non-solid, so Reset can bring them
		// back. Others are destroyed, which Unity defers to the end of the frame, so the model can
		// still be read below.
		if (restoreOnDeath)
		{
			model.GetComponentInChildren<MeshRenderer>().enabled = false;
			model.collider.enabled = false;
		}
		else
		{
			Destroy(gameObject);
		}
		
		Vector3 bonusPos = model.transform.position;
		// The bonus effect appears 5 units lower on z than the item, turned half a turn about the
		// world up axis.
		bonusPos.z -= 5f;
		
		GameObject itemBonus = (GameObject)Instantiate (itemBonusPrefab, bonusPos, Quaternion.identity);
		itemBonus.transform.RotateAround(Vector3.up, Mathf.PI);
		
		switch (itemType)
		{
		case ItemType.Coin:
			StatsManager.SetCoinsAmountLevel(StatsManager.GetCoinsAmountLevel() + 1);
			GA.API.Design.NewEvent("Coin:" + Application.loadedLevelName, model.transform.position);
			PlayGrabCoinSound();
			// About a quarter of coin pickups also trigger the player's voice line; trophies
			// always do.
			if (Random.value > 0.75f)
			{
				player.PlayTakeItemVoiceSound();
			}
			break;
		case ItemType.Trophy:
			StatsManager.SetBigCoinFoundLevel(true);
			GA.API.Design.NewEvent("Coin:" + Application.loadedLevelName, model.transform.position);
			itemBonus.transform.localScale *= 1.25f;
			PlayGrabStarSound();
			player.PlayTakeItemVoiceSound();
			break;
		}
	}
	
	public void Reset()
	{
		model = transform.FindChild("Model").gameObject;
		
		// Reset finds the model again itself, so it does not depend on Start having run.
		if (!model.GetComponentInChildren<MeshRenderer>().enabled)
		{
			model.GetComponentInChildren<MeshRenderer>().enabled = true;
			model.collider.enabled = true;
		}
	}
	
	public void PlayGrabCoinSound()
	{
		if (PlayerPrefs.GetInt("SoundON", 1) == 1)
        {
			// iTween.Stab plays the clip once on this object at the AudioManager volume.
			iTween.Stab(
				gameObject,
				iTween.Hash("audioclip", grabCoinSound, "delay", 0f, "volume", AudioManager.Instance.CoinPickSoundVolume)
				);
		}
	}
	
	public void PlayGrabStarSound()
	{
		if (PlayerPrefs.GetInt("SoundON", 1) == 1)
        {
			iTween.Stab(
				gameObject,
				iTween.Hash("audioclip", grabStarSound, "delay", 0f, "volume", AudioManager.Instance.StarPickSoundVolume)
				);
		}
	}

	#endregion

}
