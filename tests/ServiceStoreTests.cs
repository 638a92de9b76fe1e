/*
 * Holds helpers shared by the service tests, along with the store tests themselves. ServiceKit
 * resets achievement state, looks up reported progress by name, and captures output from both
 * native code and Console. StoreScene.Load opens the main menu, builds a store section whose
 * buttons, price labels and message are wired into a StoreKitManager, and waits until the store is
 * ready. Tests then tap buttons or call the manager's answer methods directly and read the message
 * through Shown.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;
using Xunit;

/// Helpers of the services tests: Game Center, reported progress, and a capture of the
/// process's standard output (Debug.Log and the C natives both write there).
public static class ServiceKit
{
	/// Signs in to Game Center and clears what was reported before.
	public static void FreshGameCenter()
	{
		// Initialize signs in; ResetAllAchievements then empties earlier reports, so Reported sees
		// only the current test's.
		GameCenterSingleton.Instance.Initialize();
		UnityEngine.SocialPlatforms.GameCenter.GameCenterPlatform.ResetAllAchievements(null);
	}

	/// The progress reported for the achievement whose id ends with ".name", or null.
	public static double? Reported(string name)
	{
		// Requires the dot: "game.firstJump" matches the name firstJump, but an id of just
		// "firstJump" does not. The first match found wins.
		foreach (var p in Social.ReportedProgress)
			if (p.Key.EndsWith("." + name)) return p.Value;
		return null;
	}

	/// <summary>
	/// dup, dup2 and close come from the C library, so Stdout needs a platform where libc can be
	/// loaded.
	/// </summary>
	[DllImport("libc")] static extern int dup(int fd);
	[DllImport("libc")] static extern int dup2(int fd, int fd2);
	[DllImport("libc")] static extern int close(int fd);

	/// Runs the action and returns what it wrote: the natives' output on file descriptor 1, then the
	/// console's (the test host may keep Console.Out apart from descriptor 1).
	public static string Stdout(Action run)
	{
		string path = Path.GetTempFileName();
		TextWriter console = Console.Out;
		StringWriter managed = new StringWriter();
		// A copy of descriptor 1 is kept so real output can be put back; dup2 then points
		// descriptor 1 at the temp file, so native writes land there.
		int saved = dup(1);
		using (FileStream file = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite)) {
			dup2((int)file.SafeFileHandle.DangerousGetHandle(), 1);
			// Console.Out is swapped too, because managed writes may not pass through descriptor
			// 1.
			Console.SetOut(managed);
			// Console and descriptor 1 are restored in finally, so a failing action still leaves
			// output going to the real stdout.
			try { run(); }
			finally { Console.SetOut(console); dup2(saved, 1); close(saved); }
		}
		// Native output comes first and managed text after it; the combined text is also echoed to
		// the real console.
		string text = File.ReadAllText(path) + managed;
		File.Delete(path);
		Console.Write(text);
		return text;
	}
}

/// The store section of the main menu: pack buttons, a menu button, price labels, the message panel.
public class StoreScene
{
	/// <summary>
	/// These are the messages tests compare against Shown; Refused is what each store button shows
	/// when payments cannot be made.
	/// </summary>
	public const string Refused = "Parental control is enabled.\nCould not complete the transaction.";
	public const string Bought = "Your purchase has been\ncompleted succesfully!";

	public StoreKitManager Store;
	public GameObject Message, Pack1, Pack2, RemoveAds, Restore, MenuPack2;
	public TextMesh Price1, Price2;

	public static StoreScene Load(Action<MenuKit> before = null)
	{
		// products and AttemptedPurchaseString are static, so they are cleared first; before runs
		// inside the menu builder ahead of Build, letting a test change menu objects first, as the
		// beta test does with blockPaidLevels.
		StoreKitManager.products.Clear();
		StoreKitManager.AttemptedPurchaseString = string.Empty;
		ServiceKit.FreshGameCenter();
		StoreScene s = new StoreScene();
		MenuKit.LoadMainMenu(kit => { before?.Invoke(kit); s.Build(); });
		Engine.RunSeconds(2.1f); // the menu fades in with its buttons off; the store starts after 1 s
		return s;
	}

	void Build()
	{
		GameObject menu = MenuKit.Section("StoreMenuGUI", true);
		// Four ButtonPurchasePack buttons cover Pack1, Pack2, RemoveAds and RestorePacks; a fifth,
		// a MenuButton, asks for Pack02 through AttemptPurchase.
		Pack1 = MenuKit.Button("BuyPack1", menu.transform, new Vector3(-200, -250, 0), typeof(ButtonPurchasePack), "packToBuy", PackBuyType.Pack1);
		Pack2 = MenuKit.Button("BuyPack2", menu.transform, new Vector3(-100, -250, 0), typeof(ButtonPurchasePack), "packToBuy", PackBuyType.Pack2);
		RemoveAds = MenuKit.Button("BuyNoAds", menu.transform, new Vector3(0, -250, 0), typeof(ButtonPurchasePack), "packToBuy", PackBuyType.RemoveAds);
		Restore = MenuKit.Button("Restore", menu.transform, new Vector3(100, -250, 0), typeof(ButtonPurchasePack), "packToBuy", PackBuyType.RestorePacks);
		MenuPack2 = MenuKit.Button("MenuBuyPack2", menu.transform, new Vector3(200, -250, 0), typeof(MenuButton),
			"type", MenuButtonType.AttemptPurchase, "typeParameters", "Pack02");
		Price1 = PriceLabel("Pack1Info", menu.transform);
		Price2 = PriceLabel("Pack2Info", menu.transform);
		Message = World.Make("BuyMessage", null, typeof(MeshRenderer), typeof(BoxCollider), typeof(TextMesh));
		Message.transform.position = MenuKit.Center + new Vector3(0, 300, -10);

		GameObject go = new GameObject("StoreKitManager");
		// The manager stays inactive until its menu, its message and both pack properties are
		// assigned.
		go.SetActive(false);
		Store = go.AddComponent<StoreKitManager>();
		Store.storeMenuGUI = menu;
		Store.buyMessageGameObject = Message;
		// Each pack's BuyPackProperties is the parent of its price label, as PriceLabel sets up.
		Store.buttonLevelPack01 = Price1.transform.parent.GetComponent<BuyPackProperties>();
		Store.buttonLevelPack02 = Price2.transform.parent.GetComponent<BuyPackProperties>();
		go.SetActive(true);
	}

	static TextMesh PriceLabel(string name, Transform parent)
	{
		GameObject info = World.Make(name, null, typeof(BuyPackProperties));
		info.transform.parent = parent;
		TextMesh price = World.Make("Price", null, typeof(MeshRenderer), typeof(TextMesh)).GetComponent<TextMesh>();
		price.transform.parent = info.transform;
		price.text = "-";
		info.GetComponent<BuyPackProperties>().priceText = price;
		return price;
	}

	/// <summary>
	/// null while the message renderer is off, which tells no message apart from an empty one.
	/// </summary>
	public string Shown { get { return Message.renderer.enabled ? Message.GetComponent<TextMesh>().text : null; } }

	/// <summary>
	/// Checks both the static flags and the saved PlayerPrefs values, with 0 as the default when a
	/// key is absent.
	/// </summary>
	public static bool NothingUnlocked()
	{
		return !StoreKitManager.LevelPack01Unlocked && !StoreKitManager.LevelPack02Unlocked && !StoreKitManager.RemoveAdsUnlocked
			&& PlayerPrefs.GetInt("LevelPack01Unlocked", 0) == 0 && PlayerPrefs.GetInt("LevelPack02Unlocked", 0) == 0
			&& PlayerPrefs.GetInt("GameWitoutAdsUnlocked", 0) == 0;
	}
}

public class ServiceStoreTests
{
	[Fact]
	public void StoreButtonsAskTheStoreWhichAnswersUnpaidAndNothingUnlocks()
	{
		World.Fresh();
		StoreScene s = StoreScene.Load();
		Assert.Null(s.Shown);
		string log = ServiceKit.Stdout(() => {
			// Each tap must show the refusal and hide the store menu; after 2.1 s the message is
			// gone and the menu back before the next tap.
			foreach (GameObject button in new[] { s.Pack1, s.Pack2, s.RemoveAds, s.Restore, s.MenuPack2 }) {
				World.Tap(button);
				Assert.Equal(StoreScene.Refused, s.Shown);
				Assert.False(s.Pack1.renderer.enabled);  // the store menu hides behind the message
				Engine.RunSeconds(2.1f);
				Assert.Null(s.Shown);
				Assert.True(s.Pack1.renderer.enabled);
			}
		});
		// Five taps need five CanMakePayments lines; splitting on that text gives six pieces.
		Assert.Equal(5, log.Split("[store] CanMakePayments: no").Length - 1);
		Assert.True(StoreScene.NothingUnlocked());
		// No purchase went through, so no achievement may be reported.
		Assert.Empty(Social.ReportedProgress);
	}

	/// <summary>
	/// Pack1 and Pack2 are refused while blockPaidLevels is on; RemoveAds is refused because a
	/// restore already unlocked it; in each case no "[store]" line may be logged.
	/// </summary>
	[Theory]
	[InlineData(PackBuyType.Pack1, true, false, "Sorry. Paid levels are not\navaliable in the beta version.")]
	[InlineData(PackBuyType.Pack2, true, false, "Sorry. Paid levels are not\navaliable in the beta version.")]
	[InlineData(PackBuyType.RemoveAds, false, true, "You have already \nunlocked the game without ads.")]
	public void BetaPacksAndAdsAlreadyRemovedAreRefusedBeforeTheStore(PackBuyType pack, bool beta, bool adsBought, string message)
	{
		World.Fresh();
		StoreScene s = StoreScene.Load(kit => World.Set(kit.Levels.GetComponent<LevelPacksGenerator>(), "blockPaidLevels", beta));
		if (adsBought) {
			s.Store.PurchasesRestoredCompleted("store.GameWithoutAds");  // the store's own answer
			Engine.RunSeconds(3f);
		}
		GameObject button = pack == PackBuyType.Pack1 ? s.Pack1 : pack == PackBuyType.Pack2 ? s.Pack2 : s.RemoveAds;
		string log = ServiceKit.Stdout(() => World.Tap(button));
		Assert.Equal(message, s.Shown);
		Assert.DoesNotContain("[store]", log);
		Assert.False(StoreKitManager.LevelPack01Unlocked || StoreKitManager.LevelPack02Unlocked);
	}

	[Fact]
	public void StoreAnswersSetPricesAndUnlockWhatWasBought()
	{
		World.Fresh();
		StoreScene s = StoreScene.Load();
		// Entries are separated by | and each gives id, name and price separated by ;, so each
		// pack's price lands on its label.
		s.Store.ProductsReceived("store.LevelPack01;Caves;$0.99|store.LevelPack02;Mantle;$1.99|store.GameWithoutAds;No ads;$2.99");
		Assert.Equal("$0.99", s.Price1.text);
		Assert.Equal("$1.99", s.Price2.text);

		// The store answers a purchase of pack 2 that the game had started.
		StoreKitManager.AttemptedPurchaseString = "store.LevelPack02";
		// Success must unlock only pack 2, save it, report devSupport and, one frame later, show
		// the Bought message.
		s.Store.PurchaseSuccessful("store.LevelPack02");
		Assert.True(StoreKitManager.LevelPack02Unlocked);
		Assert.Equal(1, PlayerPrefs.GetInt("LevelPack02Unlocked"));
		Assert.False(StoreKitManager.LevelPack01Unlocked || StoreKitManager.RemoveAdsUnlocked);
		Assert.Equal(110.0, ServiceKit.Reported("devSupport"));
		Engine.RunFrames(1);
		Assert.Equal(StoreScene.Bought, s.Shown);
		// Waits out the message before the restore.
		Engine.RunSeconds(2.1f);

		// A restore names the ads removal: that is unlocked and the store item says so.
		s.Store.PurchasesRestoredCompleted("store.GameWithoutAds");
		Assert.True(StoreKitManager.RemoveAdsUnlocked);
		Assert.Equal(1, PlayerPrefs.GetInt("GameWitoutAdsUnlocked"));
		Assert.False(StoreKitManager.LevelPack01Unlocked);
		Assert.Equal("Unlocked!", GameObject.Find("RemoveAds").transform.Find("Text").Find("Price").GetComponent<TextMesh>().text);
		Engine.RunFrames(1);
		Assert.Equal("Your purchases have\nbeen restored.", s.Shown);
	}

	[Theory]
	[InlineData("PurchaseFailed", "Could not complete the\ntransaction. Please try again.")]
	[InlineData("PurchaseCanceled", "The transaction was\ncanceled by the user.")]
	[InlineData("PurchasesRestoredFailed", "Your purchases have not been\nrestored. Please try again.")]
	public void StoreFailuresShowTheirMessageAndUnlockNothing(string answer, string message)
	{
		World.Fresh();
		StoreScene s = StoreScene.Load();
		StoreKitManager.AttemptedPurchaseString = "store.LevelPack01";
		// The answer method is looked up by name, so each InlineData string must match a public
		// StoreKitManager method that takes the product id.
		typeof(StoreKitManager).GetMethod(answer).Invoke(s.Store, new object[] { "store.LevelPack01" });
		Engine.RunFrames(1);
		Assert.Equal(message, s.Shown);
		// After 2.1 s the message is gone and nothing is unlocked, either in memory or in
		// PlayerPrefs.
		Engine.RunSeconds(2.1f);
		Assert.Null(s.Shown);
		Assert.True(StoreScene.NothingUnlocked());
	}
}
