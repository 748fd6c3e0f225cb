/*
 * Shows one quest tile: a frame picked by earned stars, the quest picture and title, dimmed and
 * untappable when the quest is locked. Init stores the quest and callback, redraws, and adds a
 * looping pulse to the tile of the current quest, or of the last available one when none is
 * current. A tap reports the quest id through the callback. Start redraws only if Init has not
 * already done so.
 */
using UnityEngine;

public class GameMain_Item : TouchObject
{
	RecordQuest   quest;
	System.Action<string>   onTap;

	/// <summary>
	/// Set by Redraw, so Start does not redraw a tile that Init already drew.
	/// </summary>
	bool   started;

	void Start()
	{		
		if (!started)
		{
			Redraw();
		}
	}

	public void Init(RecordQuest quest,System.Action<string> onTap)
	{		
		this.quest=quest;
		this.onTap=onTap;
		Redraw();

		if (quest!=null)
		{
			RecordQuest currQuest=Game.GetCurrQuest();
			if (currQuest==null)
			{
				currQuest=LEVELS.GetLastAvailableQuest();
			}

			if ((currQuest!=null)&&(currQuest.id==quest.id))
			{
				ObjectScale action=gameObject.AddComponent<ObjectScale>();
				action.scaleTime=1;
				action.scaleTo=1.1f;
				action.loop=true;
				action.startOnAwake=true;
			}
		}
	}

	public void Init(string quest_id,System.Action<string> onTap)
	{		
		quest=LEVELS.GetQuest(quest_id);
		Init(quest,onTap);
	}


	/// <summary>
	/// A quest is open when it is available, or when its previous quest has at least one star.
	/// </summary>
	bool IsQuestOpen()
	{
		if (quest==null)
		{
			return false;
		}

		if (LEVELS.IsQuestAvailable(quest.id))
		{
			return true;
		}

		RecordQuest previous=LEVELS.GetQuestPrevious(quest.id);
		if ((previous!=null)&&(ACCOUNT.GetQuestStars(previous.id)>0))
		{
			return true;
		}

		return false;
	}

	void Redraw()
	{
		started=true;

		// Destroy last target object
		if (transform.childCount>0)
		{
			// Child 0 is taken as the frame from the previous Redraw.
			ObjBase.Delete(transform.GetChild(0).gameObject);
		}

		// Create target object
		string protoName="CELL-COOPER";

		// 0 or 1 stars gives copper, 2 gives silver, 3 or more gives gold.
		int stars=ACCOUNT.GetQuestStars(quest);

		if (stars==2)
		{
			protoName="CELL-SILVER";
		}
		else
		if (stars>2)
		{
			protoName="CELL-GOLD";
		} 

		var cellFrame= Instantiate(Resources.Load(protoName),transform.position,transform.rotation) as GameObject;	
		cellFrame.transform.parent=this.transform;

		MenuClass.SetPicture(gameObject,"stars","stars-"+stars+".png");

		if (quest!=null)
		{
			MenuClass.SetPicture(gameObject,"pic",quest.pic+".png");
		
			MenuClass.SetText(gameObject,"txt-title",quest.txt_title);
		}
		else
		{
			MenuClass.SetPicture(gameObject,"pic",null);
			MenuClass.SetText(gameObject,"txt-title","...");
		}

		// Locked tiles lose their collider, so taps never reach onTapAction, and the picture is
		// dimmed to 0.3 alpha.
		if (!IsQuestOpen())
		{
			GetComponent<Collider>().enabled=false;
			
			GameObject pic=findWithNameDeep("pic");
			ObjBase.SetAlpha(pic,0.3f);
		}
	}
	
	protected override void onTapAction()
	{
		if (onTap!=null)
		{
			onTap(quest.id);
		}	
	}
}
