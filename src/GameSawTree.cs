/*
 * Runs a sawing game in which a drag that starts on the worker scrubs the worker's animation back
 * and forth, and the distance dragged fills countRate from 0 to 1. The reactors' animations are
 * posed at that fraction. Once it reaches 1 they play their second clip, and the game is won when
 * none of them is still playing. Update_This reads the touch each frame and feeds signed drag
 * amounts to updateWorkAnimation.
 */
using UnityEngine;

public class GameSawTree : Game {

	public string workerName = "WORKER";
	public float slideToSaw = 300;
	public int countMax = 20;
	public string opilkiName = "OPILKI";
	public string[] reactorsNames;
	public AudioClip[] workSounds;

	Animation worker;
	ObjectParticle opilki;
	ObjectAnimationPlayer[] reactors;
	/// <summary>
	/// NULL_VECTOR2 means no drag is running; only a touch on the worker starts one, and releasing
	/// ends it.
	/// </summary>
	Vector2 lastTouchPos = TouchObject.NULL_VECTOR2;
	float countRate;
	int workSoundIndex;
	float rateLast;

	protected override void Init () {
		opilki = findWithNameDeep(opilkiName).GetComponent<ObjectParticle>();
		reactors = new ObjectAnimationPlayer[reactorsNames.Length];
		for (int i = 0; i < reactorsNames.Length; i++) {
			reactors[i] = findWithNameDeep(reactorsNames[i]).GetComponent<ObjectAnimationPlayer>();
			reactors[i].Play(0);
			SetAnimationSpeed(reactors[i].GetComponent<Animation>(), 0);
		}
		
		worker = findWithNameDeep(workerName).GetComponent<Animation>();
		SetAnimationSpeed(worker, 0);
		worker.Play();
		
		TouchObject touch = worker.GetComponent<TouchObject>();
		if (touch == null) {
			touch =  worker.gameObject.AddComponent<TouchObject>();
		}
		touch.onTouchActionExternId = onWorkerTouch;
	}

	void onWorkerTouch (int id) {
		if (lastTouchPos == TouchObject.NULL_VECTOR2) {
			lastTouchPos = TouchObject.getTouchPoint();
		}
	}

	void setAnimationState (Animation anim, float rate) {
		rate = Mathf.Max(0, Mathf.Min(rate, 1));
		AnimationState astate = anim[anim.clip.name];
		astate.time = astate.length * rate;
	}

	void updateWorkAnimation (float rate) {
		if (countRate < 1) {
			if (rate != 0) { opilki.StartParticles(); }
			else { opilki.StopParticles(); }

			AnimationState astateWorker = worker[worker.clip.name];
			// Progress grows only while the worker clip is between its ends, by |rate|/countMax/2
			// per call: with countMax 20, countRate reaches 1 after 40 slideToSaw lengths of drag.
			if (astateWorker.time < astateWorker.length && astateWorker.time > 0) countRate += Mathf.Abs(rate / countMax) / 2;
			astateWorker.time = Mathf.Max(0, Mathf.Min(astateWorker.length, astateWorker.time + rate * astateWorker.length));			
			foreach (ObjectAnimationPlayer reactor in reactors) {
				if (countRate < 1) {
					setAnimationState(reactor.GetComponent<Animation>(), countRate);
				} else {
					reactor.Play(1);
				}
			}

			if (countRate < 1) {
				// A sound plays on the first movement and each time the stroke changes direction,
				// cycling through workSounds.
				if (Mathf.Sign(rate) != Mathf.Sign(rateLast) || rateLast == 0) {
					if (rate !=0) {
						rateLast = rate;
						playAudio(workSounds[workSoundIndex]);
						workSoundIndex++;
						if (workSoundIndex >= workSounds.Length) workSoundIndex = 0;
					}
				}
			}
		}

	}

	protected override void Update_This () {
		if (countRate < 1) {
			if (TouchObject.getTouchPointScreen() == TouchObject.NULL_VECTOR2) {
				lastTouchPos = TouchObject.NULL_VECTOR2;
				opilki.StopParticles();
			} else {
				if (lastTouchPos != TouchObject.NULL_VECTOR2) {
					Vector2 touchPos = TouchObject.getTouchPoint();
					Vector2 dpos = touchPos - lastTouchPos;
					float rate = dpos.magnitude / slideToSaw;
					// Rightward drags advance the worker clip and leftward ones rewind it; a drag
					// of slideToSaw units spans the whole clip.
					updateWorkAnimation(Mathf.Sign(dpos.x) * rate);
					lastTouchPos = touchPos;
				}
			}		
		} else {
			if (!finished) {

				opilki.StopParticles();
				bool allIdle = true;
				// The game is won only once no reactor animation is still playing.
				foreach (ObjectAnimationPlayer reactor in reactors) {
					if (reactor.GetComponent<Animation>().isPlaying) {
						allIdle = false;
						Debug.Log(reactor.name + " is playing");
					}
				}
				if (allIdle) {
					GameWin();
					finished = true;
				}
			}
		}
	}
}
