/*
 * Runs a dodging race. While the game is started, Update_This advances the time bar and spawns an
 * obstacle every obstaclePeriod seconds. It declares a win once raceTime has passed. Each
 * obstacle's GameRace_Item calls onObstacleCome when it reaches the racer's height. A sphere cast
 * through the racer then decides whether it hit, and each hit costs a life. Losing the last life
 * stops play and calls GameFail after the crash sound.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameRace : Game
{
	public string racerName;

	public GameObject[] obstaclesProtos;
	public AudioClip crashAudio;

	private GameObject racer;
	private ArrayList obstacles;
	private ProgressBar lifeProgress;
	private ProgressBar timeProgress;

	private int lifeCount;

	public float raceSpeed=50;
	public float obstaclePeriod=2.0f;
	public Vector3 obstacleStartPos=Vector3.zero;

	public float raceTime=30.0f;
	public int lifeCountMax=5;

	public string lifeProgressName="PROGRESS";
	public string timeProgressName="SCALE";

	private float lastObstTime=-1;



	protected override void Init ()
	{
		// Difficulty shortens the race and slows obstacles; if simpleRate(3) returned 1, raceTime
		// 30 would become 22.5 and raceSpeed 50 would become 25.
		raceTime*=(1-0.25f*simpleRate(3));
		raceSpeed*=(1-0.5f*simpleRate(3));
		Debug.Log("raceTime="+raceTime+" raceSpeed="+raceSpeed);

		lifeCount=lifeCountMax;
		lifeProgress=findWithNameDeep(lifeProgressName).GetComponent<ProgressBar>();
		timeProgress=findWithNameDeep(timeProgressName).GetComponent<ProgressBar>();

		lifeProgress.Init(lifeCount,lifeCount);
		timeProgress.Init((int)raceTime,0);

		interFace.InitStars(lifeCountMax,lifeCountMax-1,1.0f);
		interFace.SetProgressCircle(lifeCountMax,lifeCount);
	}

	protected override void StartGame ()
	{
		base.StartGame ();

		racer=findWithNameDeep(racerName);

		obstacles=new ArrayList();
	}

	protected override int currStars ()
	{
		// With lifeCountMax 5: 5 lives give 3 stars, 4 give 2, 1 to 3 give 1, and 0 gives none.
		if(lifeCount>=lifeCountMax)
		{
			return 3;
		}
		else if(lifeCount==lifeCountMax-1)
		{
			return 2;
		}
		else if(lifeCount>0)
		{
			return 1;
		}
		return 0;
	}

	private void generateObstacle()
	{
		GameObject obstProt=obstaclesProtos[UnityEngine.Random.Range(0,obstaclesProtos.Length)];
		GameObject obstacle=Instantiate(obstProt);
		obstacle.transform.parent=transform;
		// The spawn x varies by up to 100 units either side of obstacleStartPos.
		obstacle.transform.position=obstacleStartPos+Vector3.left*UnityEngine.Random.Range(-100.0f,100.0f);
		obstacle.AddComponent<GameRace_Item>().Init(raceSpeed,racer.gameObject,onObstacleCome);
		obstacles.Add(obstacle);
	}

	private int getObstacleIndex(int id)
	{
		for(int i=0; i<obstacles.Count; i++)
		{
			GameObject obstacle=(GameObject)obstacles[i];
			if(obstacle!=null && obstacle.GetInstanceID()==id)
			{
				return i;
			}
		}
		return -1;
	}

	private void stopObstacles()
	{
		for(int i=0; i<obstacles.Count; i++)
		{
			GameObject obstacle=(GameObject)obstacles[i];
			iTween.Stop(obstacle);
		}
	}

	private void onObstacleCome(int id)
	{
		if(started)
		{
			int i=getObstacleIndex(id);

			if(i>=0)
			{
				GameObject obstacle=(GameObject)obstacles[i];

				if(isCollided(obstacle))
				{
					lifeCount--;

					playAudio(crashAudio);
					interFace.SetProgressCircle(lifeCount);

					Debug.Log ("crash: life="+lifeCount);
					if(lifeCount>0)
					{
						lifeProgress.SetCount(lifeCount);
					}
					else
					{
						// The fail screen waits for the crash sound to finish, while play and
						// obstacle tweens stop at once.
						StartCoroutine(GameFail(crashAudio.length));
						started=false;
						stopObstacles();
						SendMessage(onFinishMessage);
					}

					iTween.Stop(obstacle,true);
					ObjBase.Delete(obstacle);
					SendMessage(onFailMessage);
				}

				// Each obstacle leaves the list after its single check, whether it hit or not.
				obstacles.RemoveAt(i);
			}
		}
	}

	private IEnumerator GameFail(float delay)
	{
		yield return new WaitForSeconds(delay);
		GameFail();
	}

	private bool isCollided(GameObject obj)
	{
		if(Camera.main!=null && obj!=null)
		{
			Vector3 posRacer=Camera.main.WorldToScreenPoint(racer.transform.position);
			Ray ray=Camera.main.ScreenPointToRay(posRacer);

			// The racer's own collider is off during the cast so the cast cannot stop on the
			// racer; it is switched back on right after.
			racer.GetComponent<Collider>().enabled=false;
			RaycastHit hit;
			Physics.SphereCast(ray,racer.GetComponent<SphereCollider>().radius,out hit);
			racer.GetComponent<Collider>().enabled=true;

			if(hit.collider!=null && hit.collider.gameObject.GetInstanceID()==obj.GetInstanceID())
			{
				return true;
			}
		}
		return false;
	}

	protected override void Update_This ()
	{
		if(started)
		{
			float dt=Time.time-startTime;
			timeProgress.SetCount(Mathf.RoundToInt(dt));
			if(dt>=raceTime)
			{
				started=false;
				GameWin(currStars(),"mistakes",lifeCountMax-lifeCount);
				stopObstacles();
				SendMessage(onFinishMessage);
			}

			// started is checked again because the win above can clear it in the same frame.
			if(started && Time.time-lastObstTime>obstaclePeriod)
			{
				generateObstacle();
				lastObstTime=Time.time;
			}
		}
	}
}
