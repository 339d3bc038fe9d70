/*
 * Central sound player with two fixed pools of SoriJeryo sources built in Start: an array of
 * effect sources used round robin and a stack of loop sources. PlayEffect sets up a source from a
 * SoriHyogwa asset through ConfigSource and tags it with a play ID for later stop or fade calls.
 * PlayLoop expects the source it returned last time and keeps it while the same loop plays, only
 * renewing LastLoopTime. SoriJeryo.Update checks that time before handing the source back through
 * ReturnLoopSource. Start must run before any play call, since the pools are built there.
 */
using UnityEngine;
using System.Collections;
public class SoriJojulja :Singleton<SoriJojulja>{
	public int EffectSrcCount = 10;
	private Transform trans;

	public int LoopSrcCount = 5;

	private int effectSrcPoolI;

	private SoriJeryo[] effectSrcPool;
	private System.Collections.Generic.Stack<SoriJeryo> loopSrcPool;

	private Transform listener;
	private int playIDCount;

	void Start() {
		trans = transform;
		effectSrcPool = new SoriJeryo[EffectSrcCount];
		for (int i = 0; i < EffectSrcCount; i++) {
			effectSrcPool[i] = new GameObject("Effect Source").AddComponent<SoriJeryo>();
			effectSrcPool[i].transform.parent = trans;
		}

		loopSrcPool = new System.Collections.Generic.Stack<SoriJeryo>();
		for (int i = 0; i < LoopSrcCount; i++) {
			loopSrcPool.Push(new GameObject("Loop Source").AddComponent<SoriJeryo>());
			loopSrcPool.Peek().transform.parent = trans;
		}

		effectSrcPoolI = 0;
		playIDCount = 0;
	}

	public void SetListener(Transform transform) {
		this.listener = transform;
	}

	public void PlayEffect(SoriHyogwa effect, Vector3 position) {
		// Effects farther from the listener than the asset's maximum distance are dropped. With no
		// listener set, distance is not checked.
		if (effect == null || (listener != null && Vector3.Distance(position, listener.position) > effect.Distance.y))
			return;

		//delay
		if (effect.Delay != 0f)
		{
			StartCoroutine(DelayedPlayEffect(effect, position));
		}
		else
		{
			var src = GetSrc();
			if (src == null)
				return;
			ConfigSource(src.Source, effect, false);
			src.PlayID = getPlayID();
			src.transform.position = position;
			src.Play();
		}
	}

	public void StopEffectByPlayId(int PlayID)
	{
		foreach (var src in effectSrcPool)
		{
			if (src.PlayID == PlayID)
				src.Stop();
		}
	}

	public void StopAllEffects()
	{
		foreach (var src in effectSrcPool)
		{
			// Sources flagged KeepPlaying are left alone; the volume overload of PlayEffect clears
			// that flag on every source it hands out.
			if (!src.KeepPlaying)
				src.Stop();
		}
	}

	public void FadeOutEffectByPlayId(int PlayID, float duration)
	{
		foreach (var src in effectSrcPool)
		{
			if (src.PlayID == PlayID)
				src.FadeOut(duration);
		}
	}

	private int getPlayID()
	{
		// IDs run 1, 2, … 99999 and then wrap to 0, so after 100000 plays an ID can match an older
		// one.
		playIDCount = (playIDCount + 1) % 100000;
		return playIDCount;
	}

	IEnumerator DelayedPlayEffect(SoriHyogwa effect, Vector3 position) {
		yield return new WaitForSeconds(effect.Delay);

		var source = GetSrc();
		yield return null;
	}

	/// <summary>
	/// Returns the source so the caller can adjust or stop it, or null for a null effect. A pitch
	/// of -1 keeps the asset's own pitch.
	/// </summary>
	internal SoriJeryo PlayEffect(SoriHyogwa effect, float volume = 1f, float pitch = -1f) {
		if (effect == null)
			return null;

		var src = GetSrc();
		if (src == null)
			return null;
		src.KeepPlaying = false;
		src.DontOverride = effect.DontOverride;
		src.PlayID = getPlayID();

		ConfigSource(src.Source, effect, false, volume, pitch);

		if (effect.Delay > 0)
			src.PlayDelayed(effect.Delay);
		else
			src.Play();

		return src;
	}

	internal void StopSource(SoriJeryo effectSource, float rollOff) {
		if (effectSource == null)
			return;
		
		effectSource.Source.Stop();
	}

	public SoriJeryo PlayLoop(SoriBanbok loop, SoriJeryo currentSource) {
		// No position to check against the listener, so it plays whether one is set or not.
		if (loop == null)
			return null;

		// A new source is popped when the caller has none, when its source went back to the pool,
		// or when it plays a different loop; otherwise only the renewal time changes. Returns null
		// if every loop source is in use.
		if (currentSource == null || !currentSource.PlayingLoop || currentSource.CurrentLoop != loop) {
			if (loopSrcPool.Count == 0)
				return null;
			currentSource = loopSrcPool.Pop();
			ConfigSource(currentSource.Source, loop, true);
			
			currentSource.PlayingLoop = true;
			currentSource.CurrentLoop = loop;
			currentSource.LoopBaseVolume = currentSource.Source.volume;
			currentSource.FirstLoopTime = Time.time;
			currentSource.PlayID = getPlayID();
			currentSource.Play();
		}
		currentSource.LastLoopTime = Time.time;
		return currentSource;
	}

	public SoriJeryo PlayLoop(SoriBanbok loop, SoriJeryo currentSource, Vector3 position) {
		// Unlike the overload without a position, this one drops loops farther than the asset's
		// maximum distance from the listener.
		if (loop == null || (listener != null && Vector3.Distance(position, listener.position) > loop.Distance.y))
			return null;

		if (currentSource == null || !currentSource.PlayingLoop || currentSource.CurrentLoop != loop) {
			if (loopSrcPool.Count == 0)
				return null;
			currentSource = loopSrcPool.Pop();
			ConfigSource(currentSource.Source, loop, true);

			currentSource.PlayingLoop = true;
			currentSource.CurrentLoop = loop;
			currentSource.LoopBaseVolume = currentSource.Source.volume;
			currentSource.FirstLoopTime = Time.time;
			currentSource.PlayID = getPlayID();
			currentSource.Play();
		}
		currentSource.transform.position = position;
		currentSource.LastLoopTime = Time.time;
		return currentSource;
	}

	public SoriJeryo PlayLoop(SoriBanbok loop, SoriJeryo currentSource, float volume, float pitch = 1f) {
		if (loop == null)
			return null;

		if (currentSource == null || !currentSource.PlayingLoop || currentSource.CurrentLoop != loop) {
			if (loopSrcPool.Count == 0)
				return null;
			currentSource = loopSrcPool.Pop();
			ConfigSource(currentSource.Source, loop, true);

			currentSource.PlayingLoop = true;
			currentSource.CurrentLoop = loop;
			currentSource.LoopBaseVolume = currentSource.Source.volume;
			currentSource.FirstLoopTime = Time.time;
			currentSource.PlayID = getPlayID();
			currentSource.Play();
		}
		currentSource.LastLoopTime = Time.time;
		currentSource.Source.volume = volume;
		currentSource.Source.pitch = pitch;
		// From here the caller sets volume and pitch directly, and UseFallOff is turned off.
		currentSource.UseFallOff = false;
		return currentSource;
	}

	public SoriJeryo PlayLoop(SoriBanbok loop, SoriJeryo currentSource, Vector3 pos, float volume, float pitch =1f)
	{
		if (loop == null)
			return null;

		var returnedSource = PlayLoop(loop, currentSource, volume, pitch);
		if (returnedSource != null)
			returnedSource.transform.position = pos;

		return returnedSource;
	}
	private SoriJeryo GetSrc() {
		SoriJeryo src = null;

		int playingC = 0;

		// Walks the pool at most once, skipping sources whose DontOverride is set and whose clip
		// has not finished.
		while (src == null && playingC < effectSrcPool.Length) {
			playingC++;
			effectSrcPoolI = (effectSrcPoolI + 1) % (effectSrcPool.Length - 1);
			var otherSrc = effectSrcPool[effectSrcPoolI];
			if (!otherSrc.DontOverride || otherSrc.IsDone()) {
				src = otherSrc;
			}
		}

		// If every source is protected, the next one is taken anyway, so GetSrc does not return
		// null.
		if (src == null) {
			effectSrcPoolI = (effectSrcPoolI + 1) % (effectSrcPool.Length - 1);
			src = effectSrcPool[effectSrcPoolI];
		}

		src.Start();
		return src;
	}

	public static void ConfigSource(AudioSource src, SoriGibon effect, bool Loop, float volume = 1f, float pitch = -1f) {
		src.clip = effect.GetRandomClip();
		src.loop = Loop;
		src.priority = effect.Priority;

		// Random pitch picks a value within PitchRange and adds PitchOffset; for example, a range
		// of (0.9, 1.1) with offset 0.1 gives 1.0 to 1.2. Otherwise the pitch is 1 plus the
		// offset.
		var pitchValue = effect.RandomPitch ? UnityEngine.Random.Range(effect.PitchRange.x, effect.PitchRange.y)+ effect.PitchOffset : 1f + effect.PitchOffset;
		// -1 means no caller pitch was given; any other value replaces the computed pitch
		// entirely.
		src.pitch = pitch != -1? pitch : pitchValue;//user input pitch makes randomness aggregated.

		var eVolume = effect.BaseVolume;
		if (effect.RandomVolume)
			eVolume *= UnityEngine.Random.Range(effect.VolumeRange.x, effect.VolumeRange.y);
		// For example, BaseVolume 0.5 with VolumeRange (1, 2) gives 0.5 to 1.0, which is then
		// multiplied by the caller's volume (default 1).
		src.volume = volume * eVolume;//user input volume makes randomness aggregated.

		src.dopplerLevel = effect.DopplerLevel;

		src.rolloffMode = effect.VolumeRooloffMode;
		src.minDistance = effect.Distance.x;
		src.maxDistance = effect.Distance.y;

		src.spread = effect.Spread;
	}

	internal void ReturnLoopSource(SoriJeryo loopSrc) {
		loopSrc.Source.Stop();
		loopSrc.PlayingLoop = false;
		loopSrc.CurrentLoop = null;
		// The source goes back on the stack stopped and cleared, so the next PlayLoop for any loop
		// can pop it.
		loopSrcPool.Push(loopSrc);
	}
}
