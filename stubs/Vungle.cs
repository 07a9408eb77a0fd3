// Stand-in for the Vungle ad SDK: no advert is ever available unless a test's own code sets
// advertReady; playAdWithOptions shows nothing and records the options it was given.
using System.Collections.Generic;

public enum VungleAdOrientation { AutoRotate, LANDSCAPE, PORTRAIT }

public static class Vungle {
	/// <summary>Only a test sets this; the game and the host never do.</summary>
	public static bool advertReady;
	public static List<Dictionary<string, object>> played = new List<Dictionary<string, object>>();

	public static bool isAdvertAvailable() => advertReady;
	public static void playAdWithOptions(Dictionary<string, object> options) => played.Add(new Dictionary<string, object>(options));
}
