/*
 * Runs a sliding-tile puzzle. Init takes the container's children in sorted order and records each
 * child's start local position as its solved spot. It builds the grid from all pieces but the
 * last, then deletes that last piece. On each release, a piece dragged past half a step moves one
 * cell in the matrix and one step in base position. After the piece settles, the game either
 * finishes or recomputes which pieces may slide, and where.
 */
using UnityEngine;

public class GamePyatnashki : Game
{
	public AudioClip audioTap;
	public AudioClip audioRelease;
	public AudioClip audioPuzzleComplete;

	public GameObject puzzleBorder;
	public string resultPictureName;
	public string remixButtonName;
	public string buttonFinishName;

	public string itemsContainer="PUZZLE";

	public float fadeTime=1.0f;

	private ObjectDragAxis[] items;
	private Vector3[] itemsStartPos;

	private int currentItemId=0;

	private GameObject pic;
	private bool finish=false;

	private GameObject buttonFinish;
	private float timePuzzle=-1;
	private int starsPuzzle;

	private MatrixObjs matrix;

	protected override void Init ()
	{
		buttonFinish=findWithNameDeep(buttonFinishName);
		if(buttonFinish!=null)
		{
			if(buttonFinish.GetComponent<Collider>()==null)
			{
				buttonFinish.AddComponent<BoxCollider>();
			}

			TouchObject tobj=buttonFinish.GetComponent<TouchObject>();
			if(tobj==null)
			{
				tobj=buttonFinish.AddComponent<TouchObject>();
			}
			tobj.onTapActionExternId=onTapFinish;

			buttonFinish.SetActive(false);
		}

		pic=findWithNameDeep(resultPictureName);
		if(pic!=null)
		{
			ObjBase.SetAlpha(pic,0.0f);
		}

		GameObject container=findWithNameDeep(itemsContainer);
		GameObject[] objs=new GameObject[container.transform.childCount];
		for(int i=0; i<objs.Length; i++)
		{
			objs[i]=container.transform.GetChild(i).gameObject;
		}
		// Order matters: items[i] is judged against itemsStartPos[i] as its home in isFinish.
		objs=PUBLIC.SortByIndex(objs);

		items=new ObjectDragAxis[container.transform.childCount];
		itemsStartPos=new Vector3[items.Length];
		for(int i=0; i<items.Length; i++)
		{
			ObjectDragAxis drag=objs[i].AddComponent<ObjectDragAxis>();
			drag.onTouchActionExternId=onItemTap;
			drag.onReleaseAction=onItemRelease;

			drag.backTime=0.3f;

			items[i]=drag;
			items[i].gameObject.AddComponent<BoxCollider>();

			// These start positions are the solved layout the pieces must return to.
			itemsStartPos[i]=drag.transform.localPosition;

			if(puzzleBorder!=null)
			{
				addPuzzleBorder(items[i].gameObject,puzzleBorder);
			}
		}

		// The matrix gets every item but the last, which is deleted below, leaving the grid one
		// piece short.
		initMatrix();

		// Checks whether the arrangement already counts as solved before play starts.
		checkFinish();

		// Drops the last piece and copies the rest into a shorter array; for example, 16 children
		// leave 15 draggable items.
		ObjBase.Delete(items[items.Length-1].gameObject);
		ObjectDragAxis[] items_new=new ObjectDragAxis[items.Length-1];
		for(int i=0; i<items_new.Length; i++)
		{
			items_new[i]=items[i];
			items[i].resetBasePosition();
		}
		items=items_new;
	}

	private void initMatrix()
	{
		GameObject[] objs=new GameObject[items.Length-1];
		for(int i=0; i<objs.Length; i++)
		{
			objs[i]=items[i].gameObject;
		}
		matrix=new MatrixObjs(objs);
		matrix.Remix();

		checkMatrix();
	}

	private void checkMatrix()
	{
		foreach(ObjectDragAxis item in items)
		{
			if(item!=null)
			{
				// A zero direction means the piece has no free neighbour, so its collider is
				// turned off and it cannot be dragged.
				Vector2 dir=matrix.GetFreeDir(item.gameObject);
				item.dragTo=dir;
				item.dragToSet=new Vector3[]{dir};

				if(dir!=Vector2.zero)
				{
					item.GetComponent<Collider>().enabled=true;
				}
				else
				{
					item.GetComponent<Collider>().enabled=false;
				}
			}
		}
	}

	protected override void StartGame ()
	{
		base.StartGame ();

		startHelper();
	}

	private void startHelper()
	{
		// While the hint plays, every piece is frozen with its collider off; endHelper, passed as
		// the helper's kill callback, undoes this.
		GameObject objHelp=Instantiate(Resources.Load("HELP-PUZZLE")) as GameObject;
		objHelp.transform.parent=transform;
		GamePuzzle_Helper gameHelper=objHelp.GetComponent<GamePuzzle_Helper>();
		gameHelper.Play(items[0].gameObject,endHelper);

		foreach(ObjectDragAxis objDrag in items)
		{
			if(objDrag!=null)
			{
				objDrag.GetComponent<Collider>().enabled=false;
				objDrag.freeze();
			}
		}
	}

	private void endHelper()
	{
		foreach(ObjectDragAxis objDrag in items)
		{
			if(objDrag!=null)
			{
				objDrag.GetComponent<Collider>().enabled=true;
				objDrag.unfreeze();
			}
		}
	}

	private void addPuzzleBorder(GameObject item,GameObject border)
	{
		GameObject borderCopy=Instantiate(border);
		RedrawSprite(borderCopy);
		borderCopy.transform.parent=item.transform;
		borderCopy.transform.localPosition=Vector3.back;
	}

	private int[] getSortIndexes()
	{
		int[] ret=new int[items.Length];
		for(int i=0; i<items.Length; i++)
		{
			Vector2 basePos=items[i].getBasePosition();
			for(int j=0; j<itemsStartPos.Length; j++)
			{
				if(((Vector2)itemsStartPos[j]-basePos).magnitude<10)
				{
					ret[i]=j;
				}
			}
		}
		return ret;
	}

	private void onItemTap(int id)
	{
		// A value of 0 means no piece is held, so only the first touched piece is tracked until
		// onItemBack clears it.
		if(currentItemId==0)
		{
			currentItemId=id;
			playAudio(audioTap);
		}
	}

	private void onItemRelease(int id)
	{
		for(int i=0; i<items.Length; i++)
		{
			if(items[i]!=null)
			{
				ObjectDragAxis item=items[i];
				// Every piece is locked while the released one moves back; checkMatrix re-enables
				// the pieces that can move unless the puzzle is finished.
				item.GetComponent<Collider>().enabled=false;
				if(item.gameObject.GetInstanceID()==currentItemId)
				{
					float dist=(item.transform.localPosition-item.getBasePosition()).magnitude;
					// The piece moves only past half a step; with a step of length 100, releasing
					// at 60 from base moves it, while at 40 it snaps back.
					if(dist>item.dragTo.magnitude/2)
					{
						Vector2 pos=matrix.GetPos(item.gameObject);
						matrix.SetObject((int)pos.x,(int)pos.y,null);
						// The matrix y index steps opposite to the drag's y, so a drag upward
						// (norm.y = 1) lowers the y index by one.
						Vector2 norm=item.dragTo.normalized;
						pos.x+=norm.x;
						pos.y-=norm.y;
						matrix.SetObject((int)pos.x,(int)pos.y,item.gameObject);

						item.setBasePosition(item.getBasePosition()+item.dragTo);
					}

					item.goToBasePosition();
					item.onBackAction=onItemBack;

					playAudio(audioRelease);
					break;
				}
			}
		}
	}

	private void onItemBack(int id)
	{
		currentItemId=0;

		if(!checkFinish())
		{
			checkMatrix();
		}
	}

	private bool checkFinish()
	{
		// The finish flag keeps the win sequence to a single run.
		if(isFinish() && !finish)
		{
			Debug.Log("-- finish --");

			foreach(ObjectDragAxis item in items)
			{
				item.GetComponent<Collider>().enabled=false;
			}
			iTween.FadeTo(findWithNameDeep(itemsContainer),0,fadeTime);
			if(pic!=null)
			{
				iTween.FadeTo(pic,1,fadeTime);
			}
			finish=true;
			SendMessage(onFinishMessage);

			GameWinPuzzle();
		}
		return finish;
	}

	private bool isFinish()
	{
		bool ret=true;
		for(int i=0; i<items.Length; i++)
		{
			Vector3 curr=items[i].getBasePosition();
			Vector3 goal=itemsStartPos[i];
			// Only x and y count, with a tolerance of 10 units per piece.
			float dist=((Vector2)curr-(Vector2)goal).magnitude;
			if(dist>10)
			{
				ret=false;
			}
		}
		return ret;
	}

	private void GameWinPuzzle()
	{
		if(buttonFinish==null)
		{
			GameWin();
		}
		else
		{
			// With a finish button, the time and stars are frozen now and handed to GameWin only
			// when the button is tapped.
			started=false;
			timePuzzle=Time.time-startTime;
			starsPuzzle=currStars();

			buttonFinish.SetActive(true);
			iTween.FadeFrom(buttonFinish,0,0.5f);
			playAudio(audioPuzzleComplete);
		}
	}

	private void onTapFinish(int id)
	{
		buttonFinish.GetComponent<Collider>().enabled=false;
		iTween.FadeTo(buttonFinish,0,0.5f);
		GameWin(starsPuzzle,timePuzzle);
	}
}
