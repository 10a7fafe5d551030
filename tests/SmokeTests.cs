using UnityEngine;
using Xunit;

public class SmokeTests
{
	[Fact]
	public void NewGameReachesTheMainPage()
	{
		var output = Game.NewGameWith("Osomatsu", "show");
		Assert.Contains("RoomsController", output);
		Assert.Empty(Engine.Exceptions);
	}
}
