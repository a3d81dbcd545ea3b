/*
 * Checks that resources grow while a level runs and appear in the HUD, that money banners are
 * pooled, that the console logger filters by level, and that level settings survive an XML round
 * trip. Each test starts from a reset engine host and builds its objects by hand. Child creates a
 * named child object carrying one component, so labels, sliders and tweens can be wired into the
 * listener or banner. Simulated time is advanced between steps so frame-driven updates run.
 */
using System;
using System.IO;
using System.Xml;
using UnityEngine;
using Xunit;

public class ResourcesLogTests
{
	public ResourcesLogTests()
	{
		EngineHost.Reset();
	}

	static T Child<T>(GameObject parent, string name) where T : Component
	{
		GameObject g = new GameObject(name);
		g.transform.parent = parent.transform;
		return g.AddComponent<T>();
	}

	[Fact]
	public void ResourcesGrowDuringTheLevelAndShowInTheUi()
	{
		ResourceManager resources = new GameObject("Resources").AddComponent<ResourceManager>();
		GameObject hud = new GameObject("Hud");
		UIResourcesListener listener = hud.AddComponent<UIResourcesListener>();
		listener.labelGold = Child<UILabel>(hud, "Gold");
		listener.labelEnergy = Child<UILabel>(hud, "Energy");
		listener.energySlider = Child<UISlider>(hud, "EnergyBar");
		listener.goldLabelTween = listener.labelGold.gameObject.AddComponent<TweenPosition>();
		listener.goldLabelTween.enabled = false;
		// Builds a level scene from AudioVisualTests with both info values zero. After one second,
		// gold is expected between 95 and 100 and energy between 0.95 and 1.
		LevelManager level = AudioVisualTests.LevelScene(AudioVisualTests.Info(0f, 0f));

		EngineHost.RunSeconds(1f);
		Assert.InRange(resources.gold, 95f, 100f);
		Assert.InRange(resources.energy, 0.95f, 1f);
		Assert.Equal(Mathf.FloorToInt(resources.gold).ToString(), listener.labelGold.text);
		// The slider shows energy divided by 100, so energy 1 gives a value of 0.01.
		Assert.Equal(resources.energy / 100f, listener.energySlider.value);

		// Takes 50 gold and adds 200 energy. The energy label then reads 100 rather than about
		// 201, and the gold change starts the label tween.
		resources.ChangeResources(-50f, 200f);
		Assert.Equal(Mathf.FloorToInt(resources.gold).ToString(), listener.labelGold.text);
		Assert.Equal("100", listener.labelEnergy.text);
		Assert.True(listener.goldLabelTween.enabled);

		// After EndLevel, gold must hold its value through a further second.
		level.EndLevel();
		float gold = resources.gold;
		EngineHost.RunSeconds(1f);
		Assert.Equal(gold, resources.gold);
	}

	[Fact]
	public void MoneyBannerPopsRisesAndHides()
	{
		GameObject prefab = EngineHost.CreatePrefab("Banner");
		UILabel label = Child<UILabel>(prefab, "Label");
		UIMoneyBanner banner = prefab.AddComponent<UIMoneyBanner>();
		banner.labelMoney = label;
		banner.springPosition = prefab.AddComponent<SpringPosition>();
		banner.seconds = 1f;
		GameObject root = new GameObject("Banners");
		// The root stays inactive while the prefab and pool size are set, so the manager has them
		// when it activates.
		root.SetActive(false);
		UIMoneyBannerManager manager = root.AddComponent<UIMoneyBannerManager>();
		manager.prefabMoneyBanner = prefab;
		manager.numInstances = 1;
		root.SetActive(true);

		// Called through the static instance with the last flag false, the text gets the _COINS_
		// prefix. The banner starts at local y 40 and is at 60 to 65 after half a second.
		UIMoneyBannerManager.instance.Show(new Vector3(10, 0, 0), 25f, Color.yellow, false);
		UIMoneyBanner coins = root.GetComponentInChildren<UIMoneyBanner>();
		Assert.True(coins.labelMoney.text == "_COINS_ 25" && coins.labelMoney.color == Color.yellow);
		Assert.Equal(40f, coins.transform.localPosition.y);
		EngineHost.RunSeconds(0.5f);
		Assert.InRange(coins.transform.localPosition.y, 60f, 65f);

		// With a pool size of 1, a second Show still yields two banners. With the flag true, the
		// prefix is _MANA_.
		manager.Show(Vector3.zero, 3f, Color.blue, true);
		UIMoneyBanner[] shown = root.GetComponentsInChildren<UIMoneyBanner>();
		Assert.Equal(2, shown.Length);
		Assert.Equal("_MANA_ 3", shown[1].labelMoney.text);
		// After 1.1 seconds, past the one-second lifetime, neither banner is found among the
		// root's active children.
		EngineHost.RunSeconds(1.1f);
		Assert.Empty(root.GetComponentsInChildren<UIMoneyBanner>());
	}

	[Fact]
	public void LogWritesAtItsDebugLevel()
	{
		StringWriter output = new StringWriter();
		TextWriter console = Console.Out;
		// Redirects Console output into a string so the logger's lines can be compared.
		Console.SetOut(output);
		try
		{
			// At LogError, only errors print, prefixed "Error: ". At LogDebug, debug lines print
			// bare and warnings are prefixed "Warning: ". LogDisabled suppresses errors too.
			Log.DebugLevel = LogLevel.LogError;
			Log.Debug("d1");
			Log.Warn("w1");
			Log.Error("e1");
			Log.DebugLevel = LogLevel.LogDebug;
			Log.Debug("d2");
			Log.Warn("w2");
			Log.DebugLevel = LogLevel.LogDisabled;
			Log.Error("e2");
		}
		finally
		{
			Console.SetOut(console);
			// Restores the console and the LogError level even if a log call throws, so later
			// tests see the same logger state.
			Log.DebugLevel = LogLevel.LogError;
		}
		Assert.Equal(new[] { "Error: e1", "d2", "Warning: w2" }, output.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));
	}

	[Fact]
	public void LevelInfoSavesAndLoadsItsSettings()
	{
		LevelInfo saved = new GameObject("Level").AddComponent<LevelInfo>();
		saved.id = 4;
		// The space and quotes in the name check that the text survives XML escaping.
		saved.internalName = "Forest 'A'";
		saved.changeWeatherProbability = 0.5f;
		saved.rainAmount = 0.25f;
		saved.timeDifference = 2f;
		saved.pieceTypesUnlocked.AddRange(new[] { Piece.PieceType.Sand, Piece.PieceType.Gem });
		saved.pieceItemsUnlocked.Add(Piece.PieceItem.Saw);
		XmlDocument doc = new XmlDocument();
		doc.AppendChild(doc.CreateElement("Levels"));
		saved.SaveToXml(doc.DocumentElement);
		saved.rainAmount = 0.75f;
		// Saving twice into the same parent leaves one child element, so the second save replaces
		// the level's element. The load below sees the later rain amount of 0.75.
		saved.SaveToXml(doc.DocumentElement);
		Assert.Single(doc.DocumentElement.ChildNodes);

		XmlDocument read = new XmlDocument();
		// Reparses the serialized text so the load reads an independent document.
		read.LoadXml(doc.OuterXml);
		LevelInfo loaded = new GameObject("Loaded").AddComponent<LevelInfo>();
		loaded.LoadFromXml(read.DocumentElement.FirstChild);
		Assert.True(loaded.id == 4 && loaded.internalName == "Forest 'A'");
		Assert.True(loaded.changeWeatherProbability == 0.5f && loaded.rainAmount == 0.75f && loaded.timeDifference == 2f);
		Assert.Equal(saved.pieceTypesUnlocked, loaded.pieceTypesUnlocked);
		Assert.Equal(saved.pieceItemsUnlocked, loaded.pieceItemsUnlocked);

		LevelInfo idOnly = new GameObject("IdOnly").AddComponent<LevelInfo>();
		// With false as the second argument, only the id is read and rain stays at 0.
		idOnly.LoadFromXml(read.DocumentElement.FirstChild, false);
		Assert.True(idOnly.id == 4 && idOnly.rainAmount == 0f);
	}
}
