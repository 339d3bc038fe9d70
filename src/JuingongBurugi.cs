/*
 * In Awake, picks a Resources path from the static CharacterToLoad, loads that prefab and creates
 * it at this transform, parented under it. All three listed characters use the same path, and any
 * other value throws. If loading returns null, a fallback prefab path is loaded instead.
 */
using UnityEngine;

/// <summary>
/// 입공 캐릭터
/// </summary>
public class JuingongBurugi : Singleton<JuingongBurugi>
{
	/// <summary>
	/// Awake reads this, so it must be set before this component wakes up.
	/// </summary>
	public static Character CharacterToLoad;
    
	private GameObject character;
    
	private void Awake()
	{
		//캐릭터에 따른 에셋 불러오기
		string assetName = "";
		switch (CharacterToLoad)
		{
			case Character.JUDY:
				assetName = "Character/judy";
				break;
			case Character.KKA:
				assetName = "Character/judy";
				break;
			case Character.INO:
				assetName = "Character/judy";
				break;
			default:
				throw new System.ArgumentOutOfRangeException();
		}
        
		var prefab = Resources.Load<GameObject>(assetName);
        
		if (prefab == null)
		{
			prefab = Resources.Load<GameObject>("Character/Girl_rig");
		}
		
		// The new character keeps its world position and rotation and becomes a child of this
		// object.
		character = Instantiate(prefab, transform.position, transform.rotation) as GameObject;
		character.transform.parent = this.transform;
	}
}
