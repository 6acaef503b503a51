/*
 * Tracks a goal as an absolute timestamp on game or real time, so time left over or overshot
 * carries into the next goal instead of being lost each frame. WaitForSeconds adds to the goal and
 * runs a coroutine on the given MonoBehaviour until the goal has passed.
 */
using UnityEngine;
using System.Collections;

public class PreciseTimer {		// measures accumulated time, and can elapse that time over several frames
	MonoBehaviour mb;
	float timer;
	bool realTime;

	public PreciseTimer(MonoBehaviour mb, bool realTime = false) {
		this.mb = mb;
		this.realTime = realTime;
		this.secondsInFuture = 0;
	}

	float secondsInFuture {
		get { return timer-gameTime; }
		set { timer = gameTime + value; }
	}

	float gameTime {
		get {
			if (realTime) return ZalvovexTime.realTime;
			return ZalvovexTime.time;
		}
	}

	public void Reset() {
		secondsInFuture = 0;
	}

	public YieldInstruction WaitForSeconds(float sec) {
		return mb.StartCoroutine(_WaitForSeconds(sec));
	}

	IEnumerator _WaitForSeconds(float sec) {
		AddGoal(sec);
		while (!GoalPassed()) {
			yield return null;
		}
	}
	
	public void AddGoal(float goal) {
		// Adding to a negative remainder shortens the next wait, e.g. overshooting by 0.02 and
		// then adding 0.5 leaves 0.48.
		this.secondsInFuture += goal;
	}
	public float TimeToGoal() {
		return this.secondsInFuture;
	}
	public bool GoalPassed() {
		return this.secondsInFuture <= 0;
	}
}
