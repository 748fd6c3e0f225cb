/*
 * Runs a yes/no addition quiz. Each round shows sets of n1 and n2 items and a third set that
 * either matches their sum or is altered. The player answers whether it matches. Answers are
 * accepted only while roundStarted is set, which is either immediately or after
 * messageToStartRound arrives. Each answer advances the progress bar. Mistakes cut the stars and
 * end the game at maxFailCount; reaching maxCount answers wins.
 */
using UnityEngine;
using System.Collections;

public class GameMathSumm : Game  
{
	public int maxValue=5;

	public string placesContainer="PLACES";

	GameObject[] places;

	public GameObject[] setProtos;

	public string[] itemPicNames;

	public int   maxCount=15;

	ProgressBar progressBar;

	int currCount;	
	int failCount;

	bool roundStarted;

	public int maxFailCount=5;

	public AudioClip onCorrectAudio;
	public AudioClip onWrongAudio;

	public string onCorrectMessage;
	public string onWrongMessage;
	public string onNextRoundMessage;
	public string messageToStartRound;

	public float  nextRoundDelay=0.0f;

	/// <summary>
	/// With maxFailCount 5: 0 fails gives 3 stars, 1 gives 2, 2 to 4 give 1, and 5 gives 0.
	/// </summary>
	protected override int  currStars()
	{
		if (failCount==0)
		{
			return 3;
		}
		else
		if (failCount==1)
		{
			return 2;
		}
		else
		if (failCount<maxFailCount)
		{
			return 1;
		}
		
		return 0;
	}

	protected override void   Init()
	{
		places=PUBLIC.SortByIndex(ObjBase.GetChilds(gameObject,placesContainer));

		progressBar=findWithNameDeep("PROGRESS").GetComponent<ProgressBar>();
		progressBar.Init(maxCount,0);

		interFace.InitStars(maxFailCount,2,1);
		interFace.SetProgressCircle(maxFailCount,maxFailCount);

		Menu.attachTapAction(gameObject,"button-yes",onYes);
		Menu.attachTapAction(gameObject,"button-no",onNo);
	}
	
	protected override void StartGame()
	{
		base.StartGame();

		nextRound();
	}

	/// <summary>
	/// Builds a set from setProtos[n], and every child takes itemPicName. When correct is below 1,
	/// children past incorrectIndexMin take a random other picture instead.
	/// </summary>
	protected GameObject createSet(GameObject place,string itemPicName,int correct,int n)
	{		
		string[] otherPicNames=null;
		GameObject setProto=setProtos[n];

		if (correct<1)
		{
			otherPicNames=new string[itemPicNames.Length-1];
			int j=0;
			for (int i=0;i<itemPicNames.Length;i++)
			{
				if (itemPicNames[i]!=itemPicName)
				{
					otherPicNames[j]=itemPicNames[i];
					j++;
				}
			}
		}				
	
		var setInstance= Instantiate(setProto,place.transform.position,place.transform.rotation) as GameObject;		
		setInstance.transform.parent=place.transform;

		// Integer Random.Range excludes its maximum, so this is n-1, or -1 when n is 0.
		int incorrectIndexMin=Random.Range(n-1,n);
		if (n<1)
		{
			incorrectIndexMin=-1;
		}		
		
		for (int i=0;i<setInstance.transform.childCount;i++)
		{	
			SpriteTextureMap2D child=setInstance.transform.GetChild(i).gameObject.GetComponent<SpriteTextureMap2D>();

			string childPicName=itemPicName;
			if ((correct<1)&&(i>incorrectIndexMin))
			{
				childPicName=otherPicNames[Random.Range(0,otherPicNames.Length)];				
			}

			if (!childPicName.Contains(".png"))
			{
				childPicName+=".png";
			}

			child.setPictureName(childPicName);
		}	

		return setInstance;
	}

	IEnumerator nextRoundPrepare(float delay)
	{
		yield return new WaitForSeconds(delay);
		nextRound();
	}

	void nextRound()
	{
		SendMessage(onNextRoundMessage);

		// An optional pause before the sets are rebuilt.
		if (nextRoundDelay>0)
		{
			StartCoroutine(nextRound(nextRoundDelay));
		}
		else
		{
			nextRoundGo();
		}
	}

	IEnumerator nextRound(float delay)
	{
		yield return new WaitForSeconds(delay);
		
		nextRoundGo();
	}

	void nextRoundGo()
	{
		// Destroy all sets
		foreach (GameObject place in places)
		{
			if (place.transform.childCount>0)
			{
				ObjBase.Delete(place.transform.GetChild(0).gameObject);
			}
		}

		// n3 runs from 2 to n3max and n1 from 1 to n3-1. Example: maxValue 5 with 6 prototypes
		// gives n3max 5; n3=4 and n1=3 leave n2=1.
		int n3max=Mathf.Min(maxValue,setProtos.Length);

		Debug.Log("n3max="+n3max);

		int n3=Random.Range(2,n3max+1);
		int n1=Random.Range(1,n3);
		int n2=n3-n1;

		
		string itemPicName1=itemPicNames[Random.Range(0,itemPicNames.Length)];
		string itemPicName2=itemPicNames[Random.Range(0,itemPicNames.Length)];

		
		// Rounding a value in 0..1 yields 0 or 1; 1 means the third set shows the true sum.
		int correct=Mathf.RoundToInt(Random.Range(0.0f,1.0f));

		currCorrectState=correct;

		createSet(places[0],itemPicName1,1,n1-1);
		createSet(places[1],itemPicName2,1,n2-1);
		if (correct<1)
		{
			// variant is 0 to 6. Values 1 and 2 drop an item, 3 to 6 add one while a larger
			// prototype exists, and once at the cap 6 or any other value swaps one item between
			// kinds. Equal pictures then fall back to a smaller total.
			int variant=Random.Range(0,7);	

			if (variant==1)
			{
				createSet(places[2],itemPicName1,n1-1,itemPicName2,n2,n3-1);
			}
			else
			if (variant==2)
			{
				createSet(places[2],itemPicName1,n1,itemPicName2,n2-1,n3-1);
			}
			else
			if (n3<setProtos.Length)
			{
				if (variant==4)
				{	
					createSet(places[2],itemPicName1,n1+1,itemPicName2,n2,n3+1);
				}
				else
				{	
					createSet(places[2],itemPicName1,n1,itemPicName2,n2+1,n3+1);
				}
			}
			else
			if (itemPicName1!=itemPicName2)
			{
				if (variant==6)
				{
					createSet(places[2],itemPicName1,n1+1,itemPicName2,n2-1,n3);
				}
				else
				{
					createSet(places[2],itemPicName1,n1-1,itemPicName2,n2+1,n3);
				}
			}
			else
			{
				// Fallback: a random smaller total from 1 to n3-1, built with an n3 of that size.
				createSet(places[2],itemPicName1,n1,itemPicName2,n2,Random.Range(1,n3));
			}
			
		}
		else
		{
			createSet(places[2],itemPicName1,n1,itemPicName2,n2,n3);
		}

		if ((messageToStartRound==null)||(messageToStartRound.Length<1))
		{
			roundStarted=true;
		}

		Debug.Log("nextRound n1="+n1+" n2="+n2+" n3="+n3+" correct="+correct);
	}
		
	/// <summary>
	/// Returns strs without any entries in strRemove, or null when nothing remains.
	/// </summary>
	public string[] getStrs(string[] strs,string[] strRemove)
	{
		System.Collections.ArrayList newStrs=new System.Collections.ArrayList();
		for (int i=0;i<strs.Length;i++)
		{
			string s=strs[i];
			for (int j=0;j<strRemove.Length;j++)
			{
				if (s==strRemove[j])
				{
					s=null;
				}
			}
			if (s!=null)
			{
				newStrs.Add(s);
			}
		}
		if (newStrs.Count<1)
		{
			return null;
		}
		string[] result=new string[newStrs.Count];
		for (int i=0;i<result.Length;i++)
		{
			result[i]=(string)newStrs[i];
		}
		return result;
	}

	protected GameObject createSet(GameObject place,string itemPicName1,int count1,string itemPicName2,int count2,int n)
	{		
		Debug.Log("pic1="+itemPicName1+" count1="+count1+" pic2="+itemPicName2+" count2="+count2+" n="+n);

		
		GameObject setProto=setProtos[n-1];

		var setInstance= Instantiate(setProto,place.transform.position,place.transform.rotation) as GameObject;		
		setInstance.transform.parent=place.transform;

		// The filler picture is any picture other than the two kinds, used for slots beyond
		// count1+count2.
		string[] emptys=getStrs(itemPicNames,new string[2]{itemPicName1,itemPicName2});		
		string itemPicName0=null;
		if (emptys!=null)
		{
			itemPicName0=emptys[Random.Range(0,emptys.Length)];		
		}

		for (int i=0;i<setInstance.transform.childCount;i++)
		{	
			SpriteTextureMap2D child=setInstance.transform.GetChild(i).gameObject.GetComponent<SpriteTextureMap2D>();

			string itemPicName=null;
			// Slots fill in order. With count1=2 and count2=1 in a four-slot prototype, they get
			// pic1, pic1, pic2, filler.
			if (i<count1)
			{
				itemPicName=itemPicName1;
			}
			else
			if (i-count1<count2)
			{
				itemPicName=itemPicName2;
			}
			else
			{
				itemPicName=itemPicName0;

			}

			if (!itemPicName.Contains(".png"))
			{
				itemPicName+=".png";
			}			

			child.setPictureName(itemPicName);
		}	

		return setInstance;
	}

	void onCorrect()
	{
		// Cleared first, so further taps are ignored until the next round is built.
		roundStarted=false;

		playAudio(onCorrectAudio);

		SendMessage(onCorrectMessage);

		currCount++;

		progressBar.SetCount(currCount);
		
		if (currCount>=maxCount)
		{
			started=false;
			GameWin(currStars(),"mistakes",failCount);
		}
		else
		{
			// The next round waits for the length of the correct sound.
			StartCoroutine(nextRoundPrepare(onCorrectAudio.length));
		}
	}

	void onWrong()
	{
		roundStarted=false;

		playAudio(onWrongAudio);

		SendMessage(onWrongMessage);

		// A wrong answer still advances the count, and its slot at currCount-1 is marked with a
		// cross.
		failCount++;	
		currCount++;

		progressBar.SetCross(currCount-1);

		interFace.SetProgressCircle(maxFailCount-failCount);
		interFace.SetStars(currStars());

		// Failure is checked before the win, so the last allowed mistake fails the game even on
		// the final round.
		if (failCount>=maxFailCount)
		{
			GameFail();
		}
		else
		if (currCount>=maxCount)
		{
			GameWin(currStars(),"mistakes",failCount);
		}
		else
		{
			StartCoroutine(nextRoundPrepare(onWrongAudio.length));			
		}
	}

	void onYes()
	{
		// Answers count only while the game and the round are both started.
		if ((started)&&(roundStarted))
		{
			if (currCorrectState>0)
			{
				onCorrect();
			}
			else
			{
				onWrong();
			}
		}
	}

	void onNo()
	{
		if ((started)&&(roundStarted))
		{
			if (currCorrectState<1)
			{
				onCorrect();
			}
			else
			{
				onWrong();
			}
		}
	}

	protected override void CatchMessage_This(string message)
	{
		// Enables answers when the configured start message arrives.
		if (message==messageToStartRound)
		{
			roundStarted=true;
		}
	}

	/// <summary>
	/// 1 when the shown total is correct, 0 when altered, and -1 before the first round.
	/// </summary>
	int currCorrectState=-1;
}
