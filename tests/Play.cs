using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the example's host afresh: empty prefs, no advert, a new data folder, a fixed seed.</summary>
static class Play {
	public static Host Start() {
		PlayerPrefs.DeleteAll();
		Time.timeScale = 1;
		Random.InitState(1);
		Physics2D.queriesHitTriggers = true;
		Vungle.advertReady = false;
		Vungle.played.Clear();
		Engine.quitRequested = false;
		Host host = new Host(Directory.CreateTempSubdirectory("game-test-").FullName);
		host.Start();
		return host;
	}

	public static GameObject Named(string name) => Engine.sceneObjects.First(g => g.name == name);
	public static T Get<T>(string name) => Named(name).GetComponent<T>();
	public static T Find<T>() where T : Component => Object.FindObjectOfType<T>();

	/// <summary>Runs the game a quarter second at a time until the condition holds.</summary>
	public static void Until(Host host, System.Func<bool> condition, float seconds) {
		for (float t = 0; t < seconds && !condition(); t += 0.25f)
			host.Do("wait 0.25");
		Assert.True(condition());
	}
}
