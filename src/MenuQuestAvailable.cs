using UnityEngine;

/// <summary>
/// Announces that a quest is open: its title and picture; next goes there.
/// </summary>
public class MenuQuestAvailable : Menu
{
	private System.Action onOpenQuest;

	public void Init(RecordQuest quest, System.Action onOpenQuest)
	{
		this.onOpenQuest = onOpenQuest;
		MenuClass.SetText(gameObject, "txt-quest", quest.txt_title);
		MenuClass.SetPicture(gameObject, "pic", quest.pic + ".png");
	}

	protected override void onNext()
	{
		onKillAction = onOpenQuest;
		Close();
	}
}
