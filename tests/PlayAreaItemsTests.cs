using System;
using UnityEngine;
using Xunit;

public class PlayAreaItemsTests
{
	/// A coin or big coin: the pickable root with its Model child (trigger tagged Item).
	public static PickableItem Item(ItemType type, Vector3 pos, bool restoreOnDeath = true)
	{
		GameObject i = new GameObject(type.ToString());
		i.SetActive(false);
		i.transform.position = pos;
		GameObject model = Play2Kit.Box("Model", "Item", pos, new Vector3(0.5f, 0.5f, 0.5f), true);
		model.transform.parent = i.transform;
		PickableItem item = i.AddComponent<PickableItem>();
		World.Set(item, "itemType", type);
		World.Set(item, "restoreOnDeath", restoreOnDeath);
		World.Set(item, "itemBonusPrefab", World.Prefab("Bonus", null, null, typeof(MeshRenderer), typeof(ItemBonusNumber)));
		World.Set(item, "grabCoinSound", new AudioClip("coin", 0.2f));
		World.Set(item, "grabStarSound", new AudioClip("star", 0.2f));
		i.SetActive(true);
		return item;
	}

	[Fact]
	public void FallingHeroPicksTheCoinAndTheBigCoin()
	{
		PickableItem coin = null, star = null;
		Play2Kit.Load(() =>
		{
			Play2Kit.Floor(-3f, 3f, 0f);
			Play2Kit.Door(new Vector3(0f, 4f, 0f), Play2Kit.HeroPrefab());
			star = Item(ItemType.Trophy, new Vector3(0f, 2.2f, 0f));
			coin = Item(ItemType.Coin, new Vector3(0f, 1.2f, 0f));
		});
		// The door starts the level's counts from zero when it hands over control.
		PlayerPrefs.SetInt("CoinsAmountLevel", 5);
		Engine.RunSeconds(Play2Kit.DoorTime);
		Assert.Equal(0, StatsManager.GetCoinsAmountLevel());
		Assert.False(StatsManager.GetBigCoinFoundLevel());

		Assert.True(Engine.RunUntil(() => StatsManager.GetBigCoinFoundLevel(), 60));
		Assert.True(Engine.RunUntil(() => StatsManager.GetCoinsAmountLevel() == 1, 60));
		Assert.False(coin.transform.Find("Model").renderer.enabled);
		Assert.False(star.transform.Find("Model").collider.enabled);
		Assert.Contains(GA.API.Design.Events, e => e.Name == "Coin:" + Play2Kit.Level);

		// The bonus number shows where the coin was, steps its frames, and removes itself.
		GameObject bonus = GameObject.Find("Bonus(Clone)");
		Assert.NotNull(bonus);
		Assert.Equal(1.2f, bonus.transform.position.y, 1);
		Engine.RunSeconds(0.5f);
		Assert.Null(GameObject.Find("Bonus(Clone)"));
		Engine.RunSeconds(1f);
		Assert.Equal(1, StatsManager.GetCoinsAmountLevel());
	}
}
