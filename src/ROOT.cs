using UnityEngine;

/// <summary>
/// The component on ObjBase.ROOT: delivers every message to the ObjBase objects under ROOT, then
/// turns the messages a closing Game sends into the next scene.
/// </summary>
public class ROOT : ObjBase
{
	public void MessageManager(string message)
	{
		foreach (ObjBase obj in gameObject.GetComponentsInChildren<ObjBase>(false))
		{
			if (obj != this && obj != null)
				CatchMessage(obj, message);
		}
		navigate(message);
	}

	private void navigate(string message)
	{
		switch (message)
		{
		case Game.MESSAGE_MAIN_MENU:
			loadMenu("main");
			break;
		case Game.MESSAGE_INDEX_MENU:
			Application.LoadLevel("index");
			break;
		case Game.MESSAGE_NEXT_QUEST:
			Game.SetCurrQuest(LEVELS.GetNextQuest(Game.GetCurrQuest()));
			Application.LoadLevel("index");
			break;
		case Game.MESSAGE_NEXT_GAME:
			RecordLevel closed = Game.GetCurrLevel();
			openLevel(closed == null ? null : LEVELS.GetNextLevel(closed.id));
			break;
		case Game.MESSAGE_RESTART_GAME:
			openLevel(Game.GetCurrLevel());
			break;
		case Game.MESSAGE_BUY_MENU:
			loadMenu("iap");
			break;
		case Game.MESSAGE_OTHER_APPS:
			Application.OpenURL(ACCOUNT.GetStoreURL());
			loadMenu("main");
			break;
		default:
			if (message.StartsWith(Game.MESSAGE_OPEN_GAME + ":"))
				openLevel(LEVELS.GetLevel(message.Substring(Game.MESSAGE_OPEN_GAME.Length + 1)));
			break;
		}
	}

	/// <summary>
	/// A level opens only in the full version or when it is free; otherwise the purchase screen
	/// opens. With no level to open the main menu comes back. The quest that holds the opened level
	/// becomes the current one.
	/// </summary>
	private void openLevel(RecordLevel level)
	{
		if (level == null)
			loadMenu("main");
		else if (ACCOUNT.IsFull() || LEVELS.IsFreeLevel(level.id))
		{
			Game.SetCurrLevel(level);
			foreach (RecordQuest quest in LEVELS.GetQuests())
				if (LEVELS.QuestHasLevel(quest, level.id))
					Game.SetCurrQuest(quest);
			Application.LoadLevel(level.visual);
		}
		else
			loadMenu("iap");
	}

	/// <summary>
	/// Menu scenes run without a level, so no level timer runs on them.
	/// </summary>
	private void loadMenu(string scene)
	{
		Game.SetCurrLevel(null);
		Application.LoadLevel(scene);
	}
}
