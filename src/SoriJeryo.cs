/*
 * Wraps one pooled AudioSource with the bookkeeping the sound manager needs: play ID, loop timing
 * and override protection.
 */
using UnityEngine;
using System.Collections;

public class SoriJeryo : MonoBehaviour{
	public AudioSource Source;
	public Transform Trans;

	public bool PlayingLoop;
	public float FirstLoopTime;
	public float LastLoopTime;

	public bool KeepPlaying;
	public float LoopBaseVolume = 1f;
	public bool DontOverride;
	public int PlayID = -1;
	public bool UseFallOff = true;
	public SoriBanbok CurrentLoop;

	bool started;

	/// <summary>
	/// The started guard lets GetSrc call Start before Unity does without adding a second
	/// AudioSource.
	/// </summary>
	public void Start() {
		if (started)
			return;
		started = true;
		Source = gameObject.AddComponent<AudioSource>();
		Trans = transform;
	}
	void Update() {
		if (!PlayingLoop)
			return;
		// A loop its caller no longer renews with PlayLoop goes back to the pool after its fall-off.
		if (Time.time - LastLoopTime > CurrentLoop.LoopFallOff)
			Singleton<SoriJojulja>.Instance.ReturnLoopSource(this);
	}

	public void Play() {
		StopAllCoroutines();
		Source.Play();
	}

	public void Stop() {
		StopAllCoroutines();
		// Mutes the source by setting its volume to zero instead of halting playback.
		Source.volume = 0f;
	}

	public void FadeOut(float duration) {
		StopAllCoroutines();
		StartCoroutine(FadeOutCO(duration));
	}

	IEnumerator FadeOutCO(float duration) {
		yield return null;
	}

	internal void PlayDelayed(float delay) {
		StartCoroutine(PlayDelayedCO(delay));
	}

	IEnumerator PlayDelayedCO(float delay) {
		yield return new WaitForSeconds(delay);
		Source.Play();
	}

	internal bool IsDone() {
		// Counts as done when there is no clip, when playback is at or past the clip's end, or
		// when the time is zero, which also covers a source that has not started.
		if (Source.clip == null || Source.time >= Source.clip.length || Source.time <= 0f)
			return true;
		
		return false;
	}
}
