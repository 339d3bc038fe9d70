using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "Data", menuName = "Inventory/Audio", order = 1)]
public class SoriGibon : ScriptableObject {
	/// <summary>
	/// 사운드리소스를 지적하는 원안회원.
	/// </summary>
	public AudioClip[] Clips;

	private List<AudioClip> UnusedClips;
	private AudioClip lastClip;

	[Range(-10f, 10f)]
	public float PitchOffset;

	public bool RandomPitch;
	public bool RandomVolume;
	[MinMaxRange(0f, 50f)]
	public Vector2 VolumeRange;
	[Range(-1f, 1f)]
	public float Pan;

	public AudioRolloffMode VolumeRooloffMode;

	[Range(0f, 360f)]
	public float Spread;

	[Range(1, 255)]
	public int Priority = 128;

	[MinMaxRange(0f, 10f)]
	public Vector2 PitchRange = new Vector2(1.0f, 1.0f);

	[Range(0f, 1f)]
	public float BaseVolume = 1.0f;

	[Range(0f, 5f)]
	public float DopplerLevel = 1f;

	[MinMaxRange(0f, 1000f)]
	public Vector2 Distance = new Vector2(1f, 500);

	[Range(0f, 1f)]
	public float PanLevel = 1f;

	void Awake() {
		
		// Awake on a ScriptableObject runs when the asset loads; if Clips is null at that point
		// this throws.
		UnusedClips = new List<AudioClip>(Clips);
	}

	/// <summary>
	/// Picks clips without repeats until every clip has been used, then refills the bag without
	/// the clip just played, so no clip plays twice in a row. Returns null when there are no clips.
	/// </summary>
	internal AudioClip GetRandomClip() {
		if (Clips.Length == 0)
			return null;
		if (Clips.Length == 1)
			return Clips[0];

		if (UnusedClips.Count == 0)
		{
			//reload unused ones
			UnusedClips = new List<AudioClip>(Clips);
			UnusedClips.Remove(lastClip);
		}

		var next = UnusedClips[UnityEngine.Random.Range(0, UnusedClips.Count)];
		UnusedClips.Remove(next);
		lastClip = next;
		return next;
	}
}
