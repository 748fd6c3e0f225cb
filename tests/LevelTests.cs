using UnityEngine;
using Xunit;

public class LevelTests
{
	public LevelTests()
	{
		Scene.Reset();
		PlayerLoop.SceneBuilder = name =>
		{
			Scene.Camera();
			GameObject root = Scene.Obj(name, null);
			Game game = root.AddComponent<Game>();
			game.messageToWin = "WIN";
			GameObject target = Scene.Obj("target", root, 200, 0, 100);
			target.AddComponent<BoxCollider>();
			target.AddComponent<TouchObject>().onTapMessage = "WIN";
		};
	}

	static string Text(string objName, string child)
	{
		return ObjBase.findWithNameDeep(GameObject.Find(objName), child).GetComponent<ObjectText>().txt;
	}

	static string Picture(string objName, string child)
	{
		return ObjBase.findWithNameDeep(GameObject.Find(objName), child).GetComponent<SpriteTextureMap2D>().pictureName;
	}

	static void OpenAndStart(string levelId)
	{
		Game.SetCurrLevel(LEVELS.GetLevel(levelId));
		PlayerLoop.LoadScene(levelId);
		PlayerLoop.Run(1);
		PlayerLoop.Tap(ObjBase.findWithNameDeep(GameObject.Find("MENU-INTRO(Clone)"), "button-start"));
	}

	[Fact]
	public void TimedWinGivesTwoStarsAndTheWinMenu()
	{
		Game.SetCurrLevel(LEVELS.GetLevel("scene-1A"));
		PlayerLoop.LoadScene("scene-1A");
		PlayerLoop.Run(1);
		Assert.Equal("ВО ДВОРЕ", Text("MENU-INTRO(Clone)", "txt-title"));
		Assert.Contains("\n", Text("MENU-INTRO(Clone)", "txt-info"));
		PlayerLoop.Tap(ObjBase.findWithNameDeep(GameObject.Find("MENU-INTRO(Clone)"), "button-start"));
		Assert.Null(GameObject.Find("MENU-INTRO(Clone)"));

		PlayerLoop.Run(10);
		Assert.Equal("2:50", Text("INTERFACE", "txt-progress"));
		Assert.Equal("star-full.png", Picture("INTERFACE", "star-3"));
		PlayerLoop.Run(30);
		Assert.Equal("star-empty.png", Picture("INTERFACE", "star-3"));
		PlayerLoop.Tap(GameObject.Find("target"));
		Assert.Equal(2, ACCOUNT.GetStars("scene-1A"));
		PlayerLoop.Run(1.1f);

		Assert.Equal("star-full.png", Picture("MENU-WIN(Clone)", "star-2"));
		Assert.Equal("star-empty.png", Picture("MENU-WIN(Clone)", "star-3"));
		Assert.Equal("время: 40 сек", Text("MENU-WIN(Clone)", "txt-result"));
		Assert.True(ObjBase.findWithNameDeep(GameObject.Find("MENU-WIN(Clone)"), "button-replay").activeSelf);
	}
}
