
/*
 * Asset that picks one of three Resources texture paths by device filter and caches the result.
 * GetTexture loads on first use, Load can reload at any time, and Unload releases the asset.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "Inventory/ProxyTexture", order = 1)]
public class ProxyTexture : ScriptableObject 
{
	public DeviceLockFilter HighResFilter;
	public DeviceLockFilter MediumResFilter;
	public string HighResTexture;
	public string MediumResTexture;
	public string DefaultResTexture;
	Texture2D texture= null;

	public Texture2D GetTexture()
	{
		if( texture==null) Load();
		return texture;
	}

	public void Load()
	{
		// The high filter wins over the medium one; a null filter counts as failed.
		if( HighResFilter!=null && HighResFilter.Passed )
			texture= Resources.Load<Texture2D>(HighResTexture);
		else if( MediumResFilter!=null && MediumResFilter.Passed )
			texture= Resources.Load<Texture2D>(MediumResTexture);
		else texture= Resources.Load<Texture>(DefaultResTexture) as Texture2D;
	}

	public void Unload()
	{
		if( texture!= null)
			Resources.UnloadAsset(texture);
	}

}
