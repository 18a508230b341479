using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void LoadingSceneActivatesTownOnlyAfterTimeToLoad()
	{
		Play.Start();
		Assert.Equal("LoadingScene", Play.Scene);
		Engine.RunSeconds(2.5f);
		Assert.Equal("LoadingScene", Play.Scene);
		Engine.RunSeconds(1f);
		Assert.Equal("Town", Play.Scene);
	}

	[Fact]
	public void LevelCsvIsReadColumnByRow()
	{
		var grid = CellLevelEditorHelper.loadCSVText("1,2,3\n4,5,6\n");
		Assert.Equal(3, grid.GetLength(0));
		Assert.Equal(2, grid.GetLength(1));
		Assert.Equal("6", grid[2, 1]);
	}
}
