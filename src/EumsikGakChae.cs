/*
 * Represents one food piece made from a blueprint, with its own mesh, per-vertex paint colors, a
 * flat hull, a material, and 0-to-1 levels for seasoning and cooking. Spice and tool calls raise
 * those levels or repaint vertex colors, and the deform methods move vertices toward a cooked
 * shape. Render reads the cooking levels on every call to choose textures and a blend value on
 * frontMaterial. It then draws the mesh and recurses into subFoodInstances, so child pieces are
 * placed relative to this one. EvaluateInstanceTaste turns the same levels into a score using
 * thresholds and values from an evaluation object and the EumsikJojulja singleton.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EumsikGakChae
{
    /// <summary>
    /// Child pieces drawn after this one by Render, each placed at this piece's world transform
    /// times the child's subFoodMatrix.
    /// </summary>
    public List<EumsikGakChae> subFoodInstances = new List<EumsikGakChae>();
    /// <summary>
    /// Offset of this piece relative to its parent's world transform; the deform methods on the
    /// parent push it up by 2.5E-05 in y on each call.
    /// </summary>
    public Matrix4x4 subFoodMatrix;
    public EumsikBoksa OriginBlueprint;
    public Mesh DisplayMesh;
    /// <summary>
    /// Holds the x and y of the hull vertex at each index of submesh 0, one entry per index, so
    /// each run of three entries forms one triangle.
    /// </summary>
    public Vector2[] HullTriangles;
    /// <summary>
    /// Sum of the triangle areas from ConstructHullTriangleFromMesh, measured in the xy plane only.
    /// </summary>
    public float HullArea;
    public int FixtureCount;
    public EumsikMulchae Object;
    public Tul tulObject;
    public PackedFoodGameObject packedObject;
    public CanFoodGameObject canObject;
    public Vector3 ObjectPositions;
    public Quaternion ObjectRotation;
    public int OriginInstanceID;
    public Matrix4x4 localTransform;
    /// <summary>
    /// Placement of this piece inside its root; both GetBounds and RootAddSpiceSplat read it.
    /// </summary>
    public Matrix4x4 objectTransform;
    /// <summary>
    /// World matrix cached by the last Render call and passed on to the children.
    /// </summary>
    private Matrix4x4 worldTransform;
    public EumsikGakChae rootFoodInstance;
    public BoxCollider attachmentCollider;
    /// <summary>
    /// Filled by RootComputeAABB; RootAddSpiceSplat reads the size from rootFoodInstance to set its
    /// paint radius.
    /// </summary>
    public Bounds rootAABB;
    public Vector3 rootAABBCenter;
    public Vector3 rootAABBSize;
    public float foodEvalVal;
    /// <summary>
    /// The taste fields are kept in [0,1] by the clamps in AddSpiceTaste, and EvaluateInstanceTaste
    /// compares them with thresholds.
    /// </summary>
    public float Salty;
    public float Peppery;
    public float Hot;
    public float Sour;
    public float Soy;
    public float Ketchup;
    public float Dressing;
    public float Fryed;
    public float Baked;
    public float Boiled;
    public float Melted;
    public float IsCooked;
    public bool Sliced;
    public float DeepFryed;
    public Material frontMaterial;
    /// <summary>
    /// Shader property IDs copied from the EumsikJojulja singleton by the blueprint constructor;
    /// the parameterless constructor leaves them at zero.
    /// </summary>
    private int _Blend;
    private int _ModColor;
    private int _MainTex;
    private int _SecTex;
    private int _ModColorBlend;
    private int _SplatOffset;
    public GiguHyogwa PrimaryEffect;
    public float Heat;
    private Vector2 splatOffset;
    public bool isPiece;
    public bool egg__isSkinOff;
    public EumsikBoksa spawnInstance;
    /// <summary>
    /// Running total of the t values passed to the deform methods, used as the lerp fraction on
    /// each call.
    /// </summary>
    private float cookedVal;
    public bool isMixed;
    public bool isTulFood;
    public bool isMildaeFood;
    public bool isDecoFood;
    public bool isCreamMesh;
    public bool isDecoCandy;
    /// <summary>
    /// Mesh baked once from the blueprint's cooked object and reused by later deform calls.
    /// </summary>
    private Mesh cookedMesh;
    public bool isChocolateFood;
    public int chocoIdx;
    public bool isCreamed;
    public MaterialPropertyBlock mpb;
    public List<int> chocolateIdxLst;

    public EumsikGakChae()
    {
    }

    /// <summary>
    /// With contructFromBlueprint false, there is no DisplayMesh, hull or AABB, so mesh-reading
    /// methods need one assigned before use.
    /// </summary>
    public EumsikGakChae(EumsikBoksa blueprint, int originInstanceID, bool contructFromBlueprint)
    {
        OriginBlueprint = blueprint;
        OriginInstanceID = originInstanceID;
        // Both transforms start as identity, so GetBounds first returns the mesh bounds unchanged.
        objectTransform = (localTransform = Matrix4x4.identity);

        if (contructFromBlueprint)
        {
            DisplayMesh = OriginBlueprint.DisplayMesh.Clone();
            // Every vertex starts with OrgColor; RootAddSpiceSplat treats a vertex whose rgb still
            // matches it as unpainted.
            Color32[] array = new Color32[DisplayMesh.vertexCount];
            for (int i = 0; i < DisplayMesh.vertexCount; i++)
            {
                ref Color32 reference = ref array[i];
                reference = OrgColor;
            }
            DisplayMesh.colors32 = array;
            // RootComputeAABB must run after DisplayMesh is set, because GetBounds reads
            // DisplayMesh.bounds.
            ConstructHullTriangleFromMesh(OriginBlueprint.HullMesh);
            RootComputeAABB();
        }
        else
        {
            DisplayMesh = null;
        }
        if (blueprint.spawnInstance != null)
        {
            spawnInstance = blueprint.spawnInstance;
        }
        // Each piece starts as its own root; RootAddSpiceSplat reads Object and rootAABBSize
        // through this reference.
        rootFoodInstance = this;
        FixtureCount = 0;
        subFoodMatrix = Matrix4x4.identity;
        // The default front material gets the blueprint texture, but each branch below replaces
        // frontMaterial entirely; the first flag that is true wins, in the order candy, item, main
        // tul, choco can.
        frontMaterial = new Material(Singleton<EumsikJojulja>.Instance.FoodFrontMaterial);
        if (OriginBlueprint.Texture != null)
        {
            frontMaterial.mainTexture = OriginBlueprint.Texture.GetTexture();
        }
        _MainTex = Singleton<EumsikJojulja>.Instance._MainTex;
        _SecTex = Singleton<EumsikJojulja>.Instance._SecTex;
        _Blend = Singleton<EumsikJojulja>.Instance._Blend;
        _ModColor = Singleton<EumsikJojulja>.Instance._ModColor;
        _ModColorBlend = Singleton<EumsikJojulja>.Instance._ModColorBlend;
        _SplatOffset = Singleton<EumsikJojulja>.Instance._SplatOffset;
        if (OriginBlueprint.isDecoCandy)
        {
            frontMaterial = new Material(Singleton<EumsikJojulja>.Instance.DecoCandyMaterial);
        }
        else if (OriginBlueprint.isDecoItem)
        {
            frontMaterial = new Material(Singleton<EumsikJojulja>.Instance.DecoItemMaterial);
        }
        else if (OriginBlueprint.isMainTul)
        {
            frontMaterial = new Material(Singleton<EumsikJojulja>.Instance.MainTulMaterial);
        }
        else if (OriginBlueprint.isChocoCan)
        {
            frontMaterial = new Material(Singleton<EumsikJojulja>.Instance.ChocoCanFrontMaterial);
        }
    }

    /// <summary>
    /// White with zero alpha, which marks a vertex as unpainted.
    /// </summary>
    private static Color32 OrgColor = new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, 0);

    /// <summary>
    /// Assumes the index count of submesh 0 is a multiple of three, because each triangle start
    /// reads indices i+1 and i+2.
    /// </summary>
    public void ConstructHullTriangleFromMesh(Mesh hull)
    {
        int[] indices = hull.GetIndices(0);
        Vector3[] vertices = hull.vertices;
        HullTriangles = new Vector2[indices.Length];
        HullArea = 0f;
        for (int i = 0; i < indices.Length; i++)
        {
            if (i % 3 == 0)
            {
                Vector3 vector = vertices[indices[i]];
                Vector3 vector2 = vertices[indices[i + 1]];
                Vector3 vector3 = vertices[indices[i + 2]];
                // Shoelace formula on the xy projection, for example (0,0),(1,0),(0,1) gives
                // |0*(0-1)+1*(1-0)+0*(0-0)|*0.5 = 0.5.
                HullArea += Math.Abs(vector.x * (vector2.y - vector3.y) + vector2.x * (vector3.y - vector.y) + vector3.x * (vector.y - vector2.y)) * 0.5f;
            }
            Vector3 vector4 = vertices[indices[i]];
            ref Vector2 reference = ref HullTriangles[i];
            // Converting Vector3 to Vector2 drops z.
            reference = vector4;
        }
    }

    /// <summary>
    /// Puts each display vertex at the cooked mesh's vertex with the same index, because v + (c -
    /// v) equals c. The cooked mesh must have at least as many vertices in the same order.
    /// </summary>
    public void SetDecookMesh()
    {
        if (cookedMesh == null)
        {
            var sskinmesh = OriginBlueprint.CookedObject.transform.GetComponentInChildren<SkinnedMeshRenderer>();
            cookedMesh = new Mesh();
            sskinmesh.BakeMesh(cookedMesh);
        }
        Vector3[] vertices = DisplayMesh.vertices;
        Vector3[] cookedvertices = cookedMesh.vertices;
        for (int i = 0; i < vertices.Length; i++)
        {
            ref Vector3 reference = ref vertices[i];
            reference = vertices[i] + (cookedvertices[i] - vertices[i]);
        }

        // Lifts every child a little in this piece's space, so toppings stay above the changed
        // surface; each call adds another 2.5E-05.
        if (subFoodInstances.Count > 0)
        {
            Debug.Log("Dd");
            for (int j = 0; j < subFoodInstances.Count; j++)
            {
                Matrix4x4 matrix4x = Matrix4x4.TRS(new Vector3(0f, 2.5E-05f, 0f), Quaternion.identity, Vector3.one);
                subFoodInstances[j].subFoodMatrix = matrix4x * subFoodInstances[j].subFoodMatrix;
            }
        }
        DisplayMesh.vertices = vertices;
    }

    /// <summary>
    /// Moves vertices toward the blueprint's own mesh by the cumulative cookedVal, not by t. With t
    /// = 0.1 twice, the first call closes 10% of the gap and the second closes 20% of the gap that
    /// remains.
    /// </summary>
    public void ToCookedMesh(float t)
    {
        cookedVal += t;
        Vector3[] vertices = DisplayMesh.vertices;
        Vector3[] cookedvertices = OriginBlueprint.DisplayMesh.vertices;
        for (int i = 0; i < vertices.Length; i++)
        {
            ref Vector3 reference = ref vertices[i];
            reference = vertices[i] + (cookedvertices[i] - vertices[i]) * cookedVal;
        }

        if (subFoodInstances.Count > 0)
        {
            for (int j = 0; j < subFoodInstances.Count; j++)
            {
                Matrix4x4 matrix4x = Matrix4x4.TRS(new Vector3(0f, 2.5E-05f, 0f), Quaternion.identity, Vector3.one);
                subFoodInstances[j].subFoodMatrix = matrix4x * subFoodInstances[j].subFoodMatrix;
            }
        }
        DisplayMesh.vertices = vertices;
    }

    /// <summary>
    /// Same cumulative lerp as ToCookedMesh, but toward the baked cooked mesh, and can food returns
    /// at once with no change.
    /// </summary>
    public void DeformingMesh(float t)
    {
        if (OriginBlueprint.isCanFood)
        {
            return;
        }
        // Baked lazily on first use, so the blueprint's CookedObject must have a
        // SkinnedMeshRenderer in its children.
        if (cookedMesh == null)
        {
            var sskinmesh = OriginBlueprint.CookedObject.transform.GetComponentInChildren<SkinnedMeshRenderer>();
            cookedMesh = new Mesh();
            sskinmesh.BakeMesh(cookedMesh);
        }

        cookedVal += t;
        Vector3[] vertices = DisplayMesh.vertices;
        Vector3[] cookedvertices = cookedMesh.vertices;
        for (int i = 0; i < vertices.Length; i++)
        {
            ref Vector3 reference = ref vertices[i];
            reference = vertices[i] + (cookedvertices[i] - vertices[i]) * cookedVal;
        }
        if (subFoodInstances.Count > 0)
        {
            for (int j = 0; j < subFoodInstances.Count; j++)
            {
                Matrix4x4 matrix4x = Matrix4x4.TRS(new Vector3(0f, 2.5E-05f, 0f), Quaternion.identity, Vector3.one);
                subFoodInstances[j].subFoodMatrix = matrix4x * subFoodInstances[j].subFoodMatrix;
            }
        }
        DisplayMesh.vertices = vertices;
    }

    public void RootRender(ref Matrix4x4 parentTransform, int layer, ref int renderQueue, bool UseBackRender = true)
    {
        Render(ref parentTransform, layer, ref renderQueue, UseBackRender);
    }

    /// <summary>
    /// Walks the tree depth-first. renderQueue is passed by ref and incremented before each draw,
    /// so with a start of 3000 this piece uses 3001, its first child 3002, that child's children
    /// after it, and then the next child.
    /// </summary>
    public void Render(ref Matrix4x4 parentTransform, int layer, ref int renderQueue, bool UseBackRender)
    {
        worldTransform = parentTransform * objectTransform;
        int num = renderQueue = renderQueue + 1;
        if (!OriginBlueprint.isDecoCream)
        {
            DrawFront(ref worldTransform, num, layer);
        }
        else
        {
            DrawFrontCream(ref worldTransform, num, layer);
        }
        if (subFoodInstances.Count > 0)
        {
            for (int i = 0; i < subFoodInstances.Count; i++)
            {
                Matrix4x4 matrix4x = Matrix4x4.TRS(new Vector3(0f, -0.005f, 0f), Quaternion.identity, Vector3.one);
                // Half scale is chosen from the child's blueprint flag, but it is only multiplied
                // in when the child's own isDecoCandy field is set.
                Matrix4x4 matrix4x2 = Matrix4x4.TRS(new Vector3(0f, 0f, 0f), Quaternion.identity, Vector3.one * (!subFoodInstances[i].OriginBlueprint.isDecoCandy ? 1f : 0.5f));
                Matrix4x4 matrix4x3 = worldTransform * subFoodInstances[i].subFoodMatrix;
                if (subFoodInstances[i].isDecoCandy)
                {
                    matrix4x3 = worldTransform * subFoodInstances[i].subFoodMatrix * matrix4x2;
                }
                // A child's world matrix becomes the parent for its own children, so subFoodMatrix
                // offsets add up along the chain.
                subFoodInstances[i].RootRender(ref matrix4x3, layer, ref renderQueue, UseBackRender);
            }
        }
    }

    /// <summary>
    /// Copies seasoning, fry, boil, bake and deep-fry levels and the effect. Melted, Heat, Sliced,
    /// vertex colors and mesh shape are not copied.
    /// </summary>
    public void CopyCookingState(EumsikGakChae FoodInstance)
    {
        Salty = FoodInstance.Salty;
        Peppery = FoodInstance.Peppery;
        Hot = FoodInstance.Hot;
        Sour = FoodInstance.Sour;
        Soy = FoodInstance.Soy;
        Ketchup = FoodInstance.Ketchup;
        Dressing = FoodInstance.Dressing;
        Fryed = FoodInstance.Fryed;
        Boiled = FoodInstance.Boiled;
        Baked = FoodInstance.Baked;
        DeepFryed = FoodInstance.DeepFryed;
        PrimaryEffect = FoodInstance.PrimaryEffect;
    }

    /// <summary>
    /// Draws with the material's current render queue, since setRenderQueue is not applied here.
    /// </summary>
    private void DrawFrontCream(ref Matrix4x4 storedWorldTransform, int setRenderQueue, int layer)
    {
        Material material = frontMaterial;
        Graphics.DrawMesh(DisplayMesh, storedWorldTransform, material, layer);
    }

    /// <summary>
    /// Sets textures on frontMaterial, which belongs to this instance, so the choice stays on the
    /// material until a later draw changes it.
    /// </summary>
    private void DrawFront(ref Matrix4x4 storedWorldTransform, int setRenderQueue, int layer)
    {
        Material material = frontMaterial;
        if (Fryed != 0 || Baked != 0 || DeepFryed != 0)
        {
            // Deep frying takes priority: its texture goes in the main slot and the blend is 1 -
            // DeepFryed, so DeepFryed 0.25 gives 0.75.
            if (DeepFryed != 0)
            {
                material.SetTexture(_MainTex, OriginBlueprint.DeepFryedTexture.GetTexture());
                // The second slot gets the base texture when neither fry nor bake is set,
                // otherwise the larger of the two; a tie goes to baked.
                if (Fryed == 0 && Baked == 0)
                {
                    material.SetTexture(_SecTex, OriginBlueprint.Texture.GetTexture());
                }
                else if (Fryed > Baked)
                {
                    material.SetTexture(_SecTex, OriginBlueprint.FryedTexture.GetTexture());
                }
                else
                {
                    material.SetTexture(_SecTex, OriginBlueprint.BakedTexture.GetTexture());
                }
                material.SetFloat(_Blend, 1f - DeepFryed);
            }
            else if (Fryed != 0 && Baked != 0)
            {
                // When both fry and bake levels are set, the last effect applied goes in the
                // second slot and its level is the blend.
                if (PrimaryEffect == GiguHyogwa.FRYING)
                {
                    material.SetTexture(_MainTex, OriginBlueprint.BakedTexture.GetTexture());
                    material.SetTexture(_SecTex, OriginBlueprint.FryedTexture.GetTexture());
                    material.SetFloat(_Blend, Fryed);
                }
                else
                {
                    material.SetTexture(_MainTex, OriginBlueprint.FryedTexture.GetTexture());
                    material.SetTexture(_SecTex, OriginBlueprint.BakedTexture.GetTexture());
                    material.SetFloat(_Blend, Baked);
                }
            }
            else if (Fryed != 0)
            {
                // Fryed 0.3 with Baked 0 gives the base texture, the fried texture, and a blend of
                // 0.3.
                material.SetTexture(_MainTex, OriginBlueprint.Texture.GetTexture());
                material.SetTexture(_SecTex, OriginBlueprint.FryedTexture.GetTexture());
                material.SetFloat(_Blend, Fryed);
            }
            else if (Baked != 0)
            {
                material.SetTexture(_MainTex, OriginBlueprint.Texture.GetTexture());
                material.SetTexture(_SecTex, OriginBlueprint.BakedTexture.GetTexture());
                material.SetFloat(_Blend, Baked);
            }
        }
        else
        {
            // With no cooking, the blend is zeroed. A mixed piece keeps the textures already on
            // its material, and any other piece is reset to its base texture.
            material.SetFloat(_Blend, 0f);
            if (!isMixed)
            {
                material.SetTexture(_MainTex, OriginBlueprint.Texture.GetTexture());
                material.SetTexture(_SecTex, OriginBlueprint.Texture.GetTexture());
            }
        }
        material.renderQueue = setRenderQueue;
        Graphics.DrawMesh(DisplayMesh, storedWorldTransform, material, layer);
    }

    /// <summary>
    /// Returns the center of Object's collider, or of attachmentCollider when there is no Object.
    /// Converting to Vector2 drops z.
    /// </summary>
    public Vector2 GetColliderPos()
    {
        if (Object != null)
        {
            Bounds bounds = Object.GetComponent<Collider>().bounds;
            return bounds.center;
        }
        return attachmentCollider.bounds.center;
    }

    /// <summary>
    /// Caches the bounds as a whole and as center and size, so callers avoid recomputing the corner
    /// transform.
    /// </summary>
    public void RootComputeAABB()
    {
        rootAABB = GetBounds();
        rootAABBCenter = rootAABB.center;
        rootAABBSize = rootAABB.size;
    }

    public void RootAddSpiceTaste(SpiceTaste taste, float multiplier)
    {
        AddSpiceTaste(taste, multiplier);
    }

    /// <summary>
    /// Salt rises by 0.01 per unit of multiplier and every other taste by 0.05, clamped to [0,1].
    /// With multiplier 2, Salty 0.5 becomes 0.52 and Peppery 0.95 becomes 1. A negative multiplier
    /// lowers the level, stopping at 0.
    /// </summary>
    internal void AddSpiceTaste(SpiceTaste taste, float multiplier)
    {
        bool flag = false;
        switch (taste)
        {
            case SpiceTaste.SALT:
                {
                    var num = Salty;
                    Salty = Mathf.Clamp01(Salty + 0.01f * multiplier);
                    if (num < 1 && Salty >= 1)
                    {
                        flag = true;
                    }
                    break;
                }
            case SpiceTaste.PEPPER:
                {
                    var num2 = Peppery;
                    Peppery = Mathf.Clamp01(Peppery + 0.05f * multiplier);
                    if (num2 < 1 && Peppery >= 1)
                    {
                        flag = true;
                    }
                    break;
                }
            case SpiceTaste.HOT_SAUCE:
                {
                    var num3 = Hot;
                    Hot = Mathf.Clamp01(Hot + 0.05f * multiplier);
                    if (num3 < 1 && Hot >= 1)
                    {
                        flag = true;
                    }
                    break;
                }
            case SpiceTaste.LEMON:
                {
                    var num4 = Sour;
                    Sour = Mathf.Clamp01(Sour + 0.05f * multiplier);
                    if (num4 < 1 && Sour >= 1)
                    {
                        flag = true;
                    }
                    break;
                }
            case SpiceTaste.SOY:
                {
                    var num5 = Soy;
                    Soy = Mathf.Clamp01(Soy + 0.05f * multiplier);
                    if (num5 < 1 && Soy >= 1)
                    {
                        flag = true;
                    }
                    break;
                }
            case SpiceTaste.KETCHUP:
                {
                    var num6 = Ketchup;
                    Ketchup = Mathf.Clamp01(Ketchup + 0.05f * multiplier);
                    if (num6 < 1 && Ketchup >= 1)
                    {
                        flag = true;
                    }
                    break;
                }
            case SpiceTaste.DRESSING:
                {
                    var num7 = Dressing;
                    Dressing = Mathf.Clamp01(Dressing + 0.05f * multiplier);
                    if (num7 < 1 && Dressing >= 1)
                    {
                        flag = true;
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Paints vertices near a world point. Every vertex within the radius gets its rgb set or
    /// blended and its alpha raised, then the colors are written back in one assignment.
    /// </summary>
    internal void RootAddSpiceSplat(Color32 color, Vector3 intersection, bool projectIntersection)
    {
        Vector3[] vertices = DisplayMesh.vertices;
        Color32[] colors = DisplayMesh.colors32;
        // Builds a camera ray through the screen position of the point, used only when the point
        // is projected.
        Ray ray = Singleton<GameCamera>.Instance.getCam().ScreenPointToRay(Singleton<GameCamera>.Instance.getCam().WorldToScreenPoint(intersection));
        // On a hit within 1000 units of Object's MeshCollider, the point moves to the hit; on a
        // miss it stays as given. Object must be set in this case.
        if (projectIntersection)
        {
            RaycastHit raycastHit = default;
            if (Object.GetComponent<MeshCollider>().Raycast(ray, out raycastHit, 1000f))
            {
                intersection = raycastHit.point;
            }
        }
        // Takes the point from world space to the root's local space and then into this piece's
        // mesh space, where the vertices live.
        Matrix4x4 matrix4x = objectTransform.inverse * rootFoodInstance.Object.trans.worldToLocalMatrix;
        Vector3 vector = matrix4x.MultiplyPoint(intersection);
        // Half the root AABB's y size plus half its z size, scaled by the tray offset. It is
        // compared with squared distances, so size y 0.2, z 0.4 and offset 0.5 give 0.15, a radius
        // of about 0.39.
        float num = (float)(rootFoodInstance.rootAABBSize.y * 0.5 + rootFoodInstance.rootAABBSize.z * 0.5);
        float num2 = num * Singleton<GiguJojulja>.Instance.TrayItemThresholdOffset;
        // Blend weight for already painted vertices, stronger when the point was projected onto
        // the mesh.
        float num3 = projectIntersection ? 0.4f : 0.1f;
        int num4 = 20;
        int num5 = 150;
        for (int i = 0; i < vertices.Length; i++)
        {
            float sqrMagnitude = (vector - vertices[i]).sqrMagnitude;
            if (sqrMagnitude < num2)
            {
                // An unpainted vertex takes the splat color outright, and a painted one moves 40%
                // or 10% toward it. The byte cast drops the fraction.
                if (colors[i].r == OrgColor.r && colors[i].g == OrgColor.g && colors[i].b == OrgColor.b)
                {
                    colors[i].r = color.r;
                    colors[i].g = color.g;
                    colors[i].b = color.b;
                }
                else
                {
                    colors[i].r = (byte)Mathf.Lerp(colors[i].r, color.r, num3);
                    colors[i].g = (byte)Mathf.Lerp(colors[i].g, color.g, num3);
                    colors[i].b = (byte)Mathf.Lerp(colors[i].b, color.b, num3);
                }
                // Alpha rises by 20 only while the result stays under 150. From 0 it goes 20, 40,
                // up to 140, and then stops.
                int num6 = colors[i].a;
                if (num6 + num4 < num5)
                {
                    num6 += num4;
                }
                ref Color32 reference = ref colors[i];
                reference.a = ((num6 > byte.MaxValue) ? byte.MaxValue : ((byte)num6));
            }
        }
        DisplayMesh.colors32 = colors;
    }

    /// <summary>
    /// Moves every vertex's rgb 10% toward one fixed color on each call, with no distance test. For
    /// example, r 255 becomes 254.9, cast to 254.
    /// </summary>
    internal void AddBoiledColor()
    {
        Color32 color = OriginBlueprint.BoiledColor;
        Vector3[] vertices = DisplayMesh.vertices;
        Color32[] colors = DisplayMesh.colors32;
        int num = 1;
        int num2 = color.a;
        for (int i = 0; i < vertices.Length; i++)
        {
            colors[i].r = (byte)Mathf.Lerp(colors[i].r, 254f, 0.1f);
            colors[i].g = (byte)Mathf.Lerp(colors[i].g, 81f, 0.1f);
            colors[i].b = (byte)Mathf.Lerp(colors[i].b, 169f, 0.1f);
            int num3 = colors[i].a;
            // Alpha rises by 1 per call until 99; at 99 adding one would reach 100, so it stays.
            if (num3 + num < 100f)
            {
                num3 += num;
            }
            ref Color32 reference = ref colors[i];
            reference.a = ((num3 > byte.MaxValue) ? byte.MaxValue : ((byte)num3));
        }
        DisplayMesh.colors32 = colors;
    }

    public Color GetLiquidColor()
    {
        Color liquidColor = OriginBlueprint.LiquidColor;
        return liquidColor;
    }

    public EumsikGop RootEvaluateOverSpice(JuingongEumsikPyungga FoodEvaluation)
    {
        return EvaluateOverSpice(FoodEvaluation);
    }

    /// <summary>
    /// Returns only the first taste at or over its threshold, checked in the order salt, pepper,
    /// hot, sour. Soy, ketchup and dressing are not checked here.
    /// </summary>
    public EumsikGop EvaluateOverSpice(JuingongEumsikPyungga FoodEvaluation)
    {
        if (Salty >= FoodEvaluation.SaltThreshold)
        {
            return EumsikGop.SALTY;
        }
        if (Peppery >= FoodEvaluation.PepperThreshold)
        {
            return EumsikGop.PEPPERY;
        }
        if (Hot >= FoodEvaluation.HotThreshold)
        {
            return EumsikGop.HOT;
        }
        if (Sour >= FoodEvaluation.SourThreshold)
        {
            return EumsikGop.SOUR;
        }
        return EumsikGop.NONE;
    }

    /// <summary>
    /// Returns only the score sum; the instance count is discarded.
    /// </summary>
    public float RootEvaluateFood(JuingongEumsikPyungga FoodEvaluation, bool useRawValues)
    {
        int num = 0;
        float result = 0f;
        EvaluateFood(FoodEvaluation, ref result, ref num, useRawValues);
        return result;
    }

    /// <summary>
    /// Adds this piece's score and counts it, so a caller can sum over several pieces and divide by
    /// the count.
    /// </summary>
    public void EvaluateFood(JuingongEumsikPyungga foodEvaluation, ref float scoreSum, ref int instanceCount, bool useRawValues)
    {
        instanceCount++;
        scoreSum += EvaluateInstanceTaste(foodEvaluation, useRawValues);
    }

    public float EvaluateInstanceTaste(JuingongEumsikPyungga foodEvaluation, bool useRawValues)
    {
        float num = 0f;
        // Only these five food types have a base value; any other type starts from 0.
        switch (OriginBlueprint.Type)
        {
            case EumsikJongryu.CHOCOCAN:
                num = foodEvaluation.ChocoCan;
                break;
            case EumsikJongryu.ALMONDCAN:
                num = foodEvaluation.AlmondCan;
                break;
            case EumsikJongryu.CHOCOLATE:
                num = foodEvaluation.Chocolate;
                break;
            case EumsikJongryu.O_CHOCO:
                num = foodEvaluation.OriginChocolate;
                break;
            case EumsikJongryu.O_ALMOND:
                num = foodEvaluation.OriginAlmond;
                break;
        }
        // Adds each seasoning's value once its level meets the threshold, whatever the amount
        // above it.
        float num3 = 0f;
        if (Salty >= foodEvaluation.SaltThreshold)
        {
            num3 += foodEvaluation.SaltValue;
        }
        if (Peppery >= foodEvaluation.PepperThreshold)
        {
            num3 += foodEvaluation.PepperValue;
        }
        if (Hot >= foodEvaluation.HotThreshold)
        {
            num3 += foodEvaluation.HotValue;
        }
        if (Sour >= foodEvaluation.SourThreshold)
        {
            num3 += foodEvaluation.SourValue;
        }
        if (Soy >= foodEvaluation.SoyThreshold)
        {
            num3 += foodEvaluation.SoyValue;
        }
        if (Ketchup >= foodEvaluation.KetchupThreshold)
        {
            num3 += foodEvaluation.KetchupValue;
        }
        if (Dressing >= foodEvaluation.DressingThreshold)
        {
            num3 += foodEvaluation.DressingValue;
        }
        // Only baked and deep-fried levels score, using thresholds from the singleton. Fried and
        // boiled levels add nothing.
        float num6 = 0f;
        EumsikJojulja instance = Singleton<EumsikJojulja>.Instance;
        if (Baked >= instance.BakedThreshold)
        {
            num6 += (float)foodEvaluation.Baked;
        }
        if (DeepFryed >= instance.DeepFrydedThreshold)
        {
            num6 += (float)foodEvaluation.DeepFryed;
        }
        // Raw mode returns the base value alone. For example, with base 10, SaltValue -3 and Baked
        // 2 both met, the result is 9 normally and 10 raw.
        if (useRawValues)
        {
            return num;
        }
        return num + num3 + num6;
    }

    /// <summary>
    /// Records the effect first, even for effects the switch does not handle, and DrawFront reads
    /// it when both fried and baked levels are set.
    /// </summary>
    public void ApplyToolEffect(float amount, GiguHyogwa effect)
    {
        PrimaryEffect = effect;
        switch (effect)
        {
            case GiguHyogwa.FRYING:
                Fryed = Mathf.Clamp01(Fryed + amount);
                Heat = 1f;
                // Full frying clears baking, and full baking clears frying, so when both are full
                // only the last one remains and DrawFront uses its single-texture branch.
                if (Fryed == 1)
                {
                    Baked = 0f;
                }
                break;
            case GiguHyogwa.BOILING:
                Boiled = Mathf.Clamp01(Boiled + amount);
                // Heat rises with frame time rather than amount, so a 0.02 s frame raises it by
                // 0.02.
                Heat = Mathf.Clamp01(Heat + 1f * Time.deltaTime);
                break;
            case GiguHyogwa.BAKEING:
                Baked = Mathf.Clamp01(Baked + amount);
                Heat = 1f;
                if (Baked == 1)
                {
                    Fryed = 0f;
                }
                break;
            case GiguHyogwa.DEEP_FRYING:
                DeepFryed = Mathf.Clamp01(DeepFryed + amount);
                // Deep frying lowers the boiled level by the same amount it adds.
                Boiled = Mathf.Clamp01(Boiled - amount);
                Heat = 1f;
                break;
            case GiguHyogwa.MELTING:
                Melted = Mathf.Clamp01(Melted + amount);
                // Once melting is full, the singleton is asked to destroy Object.
                if (Melted == 1f)
                {
                    Singleton<EumsikJojulja>.Instance.DestroyFoodGameObject(Object);
                }
                break;
        }
    }

    public void RootApplyToolEffect(float amount, GiguHyogwa effect)
    {
        ApplyToolEffect(amount, effect);
    }

    /// <summary>
    /// Transforms the listed corner points of the mesh bounds by objectTransform and returns the
    /// axis-aligned box around them, so a rotated piece gets a larger box.
    /// </summary>
    public Bounds GetBounds()
    {
        Vector3 min;
        Vector3 max;
        // MultiplyPoint3x4 ignores the bottom row, which is fine for the translate, rotate and
        // scale matrices built here.
        Matrix4x4 matrix4x = objectTransform;
        Bounds bounds = DisplayMesh.bounds;
        Vector3 vector = bounds.min;
        Vector3 vector2 = bounds.max;
        min = new Vector3(9990f, 9990f, 9990f);
        max = new Vector3(-9990f, -9990f, -9990f);
        List<Vector3> list = new List<Vector3>();
        list.Add(vector);
        list.Add(new Vector3(vector.x, vector2.y, vector.z));
        list.Add(new Vector3(vector2.x, vector2.y, vector.z));
        list.Add(new Vector3(vector2.x, vector.y, vector.z));
        list.Add(vector2);
        list.Add(new Vector3(vector.x, vector2.y, vector2.z));
        list.Add(new Vector3(vector2.x, vector2.y, vector2.z));
        list.Add(new Vector3(vector2.x, vector.y, vector2.z));
        foreach (Vector3 item in list)
        {
            Vector3 vector3 = matrix4x.MultiplyPoint3x4(item);
            min = Vector3.Min(min, vector3);
            max = Vector3.Max(max, vector3);
        }
        // Reuses the mesh Bounds value only as a container for the new min and max.
        bounds.SetMinMax(min, max);
        return bounds;
    }
}
