/*
 * A data asset describing a food type. It holds scales for several places, liquid and cooked
 * colours, textures and meshes for cooking states, linked objects, an EumsikJongryu type, a
 * release rotation, and boolean category flags. It is created from the asset menu entry given in
 * the attribute and has no methods.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "Inventory/MapBluePrint", order = 1)]
public class EumsikBoksa : ScriptableObject
{
	public float Scale;
	public float ColMeshSCale;
	public float trayScale;
	public float FridgeFoodDragOffset;

	public Vector3 SikdangColMeshScale;
	public float SikdangScale;
	public float JubangScale;

	public float tulBreadScale;
	public float mildaeBreadScale;

	/// <summary>
	/// The liquid and boiled colours default to white until they are set on the asset.
	/// </summary>
	public Color LiquidColor = Color.white;
	public Color LiquidBoiledColor = Color.white;
	public Color LiquidFryedColor = Color.white;
	public Color LiquidBakedColor = Color.white;
	public Color LiquidDeepFryedColor = Color.white;
	public Color BoiledColor = Color.white;

	public ProxyTexture Texture;
	public ProxyTexture BakedTexture;
	public ProxyTexture FryedTexture;
	public ProxyTexture DeepFryedTexture;
	public Texture AddedTexture;
	public Mesh DisplayMesh;
	public Mesh HullMesh;
	public Mesh CookedMesh;
	public GameObject CookedObject;
	public GameObject CreamObject;
    public GameObject CreamObjectB;
	public EumsikBoksa spawnInstance;

	public EumsikJongryu Type;
	public Vector3 localReleaseRot;

	public bool isPack;
	public bool isCan;
	public bool isChoco;
	public bool isChocoCan;
	public bool isChocoTul;
	public bool isMainTul;
	public bool isAlmondCan;
	public bool isCanFood;
	public bool isTulBread;
	public bool isMildaeBread;
    public bool isDecoCandy;
    public bool isDecoItem;
    public bool isDecoCream;
}
