using Xunit;

public class SmokeTests {
	[Fact]
	public void Opens() {
		Host host = Play.Start();
		Assert.Contains("CharacterName: Yash", host.Do("show"));
	}
}
