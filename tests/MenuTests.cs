using System.IO;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
	[Fact]
	public void FirstStartShowsTheMainMenuWithContinueGrayedInTheLanguageOfTheFile()
	{
		Start();
		Assert.True(Shown("MainMenu"));
		Assert.False(Shown("MainMenu/MAIN/continueGame"));
		Assert.True(Shown("MainMenu/MAIN/continueGameGrayed"));
		Assert.Equal(Main.Lang.EN, Main.instance.language);
		Assert.True(Shown("MainMenu/LOGO/ENG"));
		Assert.True(Drawn("New Game"));
	}
}
