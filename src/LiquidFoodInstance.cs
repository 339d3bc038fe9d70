/*
 * Holds the data for one portion of liquid: its display mesh, five colour channels, taste and
 * cooking amounts, and the transforms used to draw it. Both constructors make their own front and
 * back materials from the Liquid material of EumsikJojulja. The blueprint path also clones a mesh,
 * paints every vertex mid-grey and computes the bounding box. Mixing adds another food's or
 * liquid's colours and amounts into this one. Spice and tool effects raise single amounts clamped
 * to 0..1, and EvaluateInstanceTaste turns the amounts into a score against per-taste thresholds.
 * Render draws the mesh once per call through Graphics.DrawMesh with the liquid colour in a
 * property block.
 */
using UnityEngine;
using System.Collections.Generic;

public class LiquidFoodInstance
{
    public Mesh DisplayMesh;
    /// <summary>
    /// One Vector2 per mesh index, in index order, so each run of three entries is one triangle
    /// with z dropped.
    /// </summary>
    public Vector2[] HullTriangles;
    public float HullArea;
    public int FixtureCount;

    public LiquidFoodGameObject Object;
    public Vector3 ObjectPositions;
    public Quaternion ObjectRotation;
    /// <summary>
    /// Set only by the mesh constructor; the colour constructor leaves it 0.
    /// </summary>
    public int OriginInstanceID;

    public Matrix4x4 localTransform;
    public Matrix4x4 objectTransform;
    public Matrix4x4 worldTransform;

    /// <summary>
    /// Both constructors point this at the instance itself, so the Root methods here act on this
    /// same object.
    /// </summary>
    public LiquidFoodInstance rootFoodInstance;

    public BoxCollider attachmentCollider;

    public Bounds rootAABB;
    public Vector3 rootAABBCenter;
    public Vector3 rootAABBSize;

    /// <summary>
    /// The colour channels start as Color.clear, and the Add methods sum into them, so a fresh
    /// instance that mixes in one food takes that food's colours exactly.
    /// </summary>
    public Color LiquidColor = Color.clear;
    public Color LiquidBoiledColor = Color.clear;
    public Color LiquidFryedColor = Color.clear;
    public Color LiquidBakedColor = Color.clear;
    public Color LiquidDeepFryedColor = Color.clear;

    public float foodEvalVal;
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
    public bool Sliced;
    public float DeepFryed;

    public Material backMaterial;
    public Material frontMaterial;
    private Material frontTex2Material;

    private int _Blend;
    private int _ModColor;
    private int _MainTex;
    private int _SecTex;
    private int _ModColorBlend;
    private int _SplatOffset;

    /// <summary>
    /// Mid-grey with zero alpha, written into every vertex colour of a mesh built from a blueprint.
    /// </summary>
    private static Color32 OrgColor = new Color32(127, 127, 127, 0);

    public GiguHyogwa PrimaryEffect;
    public float Heat = 0f;

    Vector2 splatOffset;
    /// <summary>
    /// Carries _Color for DrawFront, so the liquid colour is applied per draw and the front
    /// material asset itself is not recoloured.
    /// </summary>
    MaterialPropertyBlock mBlock;
    public bool isMixed = false;
    public bool isZup;

    /// <summary>
    /// This constructor leaves DisplayMesh null, so a mesh must be assigned before GetBounds,
    /// RootComputeAABB or Render can use it.
    /// </summary>
    public LiquidFoodInstance(Color color)
    {
        LiquidColor = color;
        mBlock = new MaterialPropertyBlock();
        objectTransform = localTransform = Matrix4x4.identity;
        rootFoodInstance = this;
        FixtureCount = 0;
        // new Material(source) makes a copy, so the renderQueue changes in Render and DrawFront
        // affect only this instance's materials.
        frontMaterial = new Material(Singleton<EumsikJojulja>.Instance.Liquid);
        backMaterial = new Material(Singleton<EumsikJojulja>.Instance.Liquid);
    }

    public LiquidFoodInstance(Mesh liquid, int originInstanceID, bool contructFromBlueprint)
    {
        mBlock = new MaterialPropertyBlock();
        OriginInstanceID = originInstanceID;
        objectTransform = localTransform = Matrix4x4.identity;

        // When false, DisplayMesh stays null and the AABB fields keep their defaults.
        if (contructFromBlueprint)
        {
            DisplayMesh = liquid.Clone();
            // One colour per vertex; the array length must equal vertexCount, or Unity rejects the
            // assignment.
            var colors = new Color32[DisplayMesh.vertexCount];
            for (int i = 0; i < DisplayMesh.vertexCount; ++i)
			{
				colors[i] = OrgColor;
			}
			DisplayMesh.colors32 = colors;

            // objectTransform is still identity at this point, so the computed box equals the
            // mesh's own bounds.
            RootComputeAABB();
        }
        else
        {
            DisplayMesh = null;
        }

		rootFoodInstance = this;
        FixtureCount = 0;
        frontMaterial = new Material(Singleton<EumsikJojulja>.Instance.Liquid);
        backMaterial = new Material(Singleton<EumsikJojulja>.Instance.Liquid);
    }

	/// <summary>
	/// Replaces all five colour channels with the blueprint's, unlike AddCookingStateFromFoodinst,
	/// which adds to them.
	/// </summary>
	public void GetLiquidFoodColor(EumsikGakChae EumsikGakChae)
	{
		LiquidColor = EumsikGakChae.OriginBlueprint.LiquidColor;
        LiquidBoiledColor = EumsikGakChae.OriginBlueprint.LiquidBoiledColor;
        LiquidFryedColor = EumsikGakChae.OriginBlueprint.LiquidFryedColor;
        LiquidBakedColor = EumsikGakChae.OriginBlueprint.LiquidBakedColor;
        LiquidDeepFryedColor = EumsikGakChae.OriginBlueprint.LiquidDeepFryedColor;
	}

    public void AddCookingStateFromFoodinst(EumsikGakChae EumsikGakChae)
    {
        // The evaluation score is added only when the JuingongJojulja singleton exists; the
        // colours and amounts below are added either way.
        if (Singleton<JuingongJojulja>.Instance != null)
        {
            foodEvalVal += EumsikGakChae.RootEvaluateFood(Singleton<JuingongJojulja>.Instance.FoodEvaluation, true);
        }
        // Color addition is per component and not clamped. For example, mixing two foods with red
        // 0.8 gives 1.6, and taste sums such as Salty 0.6 + 0.7 = 1.3 also pass 1 here, unlike
        // AddSpiceTaste.
        LiquidColor += EumsikGakChae.OriginBlueprint.LiquidColor;
        LiquidBoiledColor += EumsikGakChae.OriginBlueprint.LiquidBoiledColor;
        LiquidFryedColor += EumsikGakChae.OriginBlueprint.LiquidFryedColor;
        LiquidBakedColor += EumsikGakChae.OriginBlueprint.LiquidBakedColor;
        LiquidDeepFryedColor += EumsikGakChae.OriginBlueprint.LiquidDeepFryedColor;

        Salty += EumsikGakChae.Salty;
        Peppery += EumsikGakChae.Peppery;
        Hot += EumsikGakChae.Hot;
        Sour += EumsikGakChae.Sour;
        Soy += EumsikGakChae.Soy;
        Ketchup += EumsikGakChae.Ketchup;
        Dressing += EumsikGakChae.Dressing;

        Fryed += EumsikGakChae.Fryed;
        Boiled += EumsikGakChae.Boiled;
        Baked += EumsikGakChae.Baked;
        DeepFryed += EumsikGakChae.DeepFryed;
    }

    /// <summary>
    /// Same merge as the food version but taken from another liquid, and it adds that liquid's
    /// foodEvalVal directly. LiquidColor is not added here.
    /// </summary>
    public void AddCookingStateFromLqdFoodinst(LiquidFoodInstance EumsikGakChae)
    {
        LiquidBoiledColor += EumsikGakChae.LiquidBoiledColor;
        LiquidFryedColor += EumsikGakChae.LiquidFryedColor;
        LiquidBakedColor += EumsikGakChae.LiquidBakedColor;
        LiquidDeepFryedColor += EumsikGakChae.LiquidDeepFryedColor;

        foodEvalVal += EumsikGakChae.foodEvalVal;
        Salty += EumsikGakChae.Salty;
        Peppery += EumsikGakChae.Peppery;
        Hot += EumsikGakChae.Hot;
        Sour += EumsikGakChae.Sour;
        Soy += EumsikGakChae.Soy;
        Ketchup += EumsikGakChae.Ketchup;
        Dressing += EumsikGakChae.Dressing;

        Fryed += EumsikGakChae.Fryed;
        Boiled += EumsikGakChae.Boiled;
        Baked += EumsikGakChae.Baked;
        DeepFryed += EumsikGakChae.DeepFryed;
    }

	public void SetColor(Color color)
	{
		LiquidColor = color;
	}

	public Color GetColor()
	{
		return LiquidColor;
	}

	/// <summary>
	/// Expects a triangle list whose index count is a multiple of 3; otherwise indices[i + 2] runs
	/// past the end.
	/// </summary>
	public void ConstructHullTriangleFromMesh(Mesh hull)
    {
        var indices = hull.GetIndices(0);
        var vertices = hull.vertices;

        HullTriangles = new Vector2[indices.Length];
        HullArea = 0;
        for (int i = 0; i < indices.Length; i++)
        {
            if (i % 3 == 0)
            {
                var v1 = vertices[indices[i]];
                var v2 = vertices[indices[i + 1]];
                var v3 = vertices[indices[i + 2]];

                // Shoelace formula on x and y only. For the triangle (0,0), (2,0), (0,2): 0·(0−2)
                // + 2·(2−0) + 0·(0−0) = 4, and half of that gives an area of 2. Abs makes winding
                // order irrelevant.
                HullArea += System.Math.Abs(v1.x * (v2.y - v3.y) + v2.x * (v3.y - v1.y) + v3.x * (v1.y - v2.y)) * .5f;
            }

            var v = vertices[indices[i]];
            // The Vector3 vertex converts implicitly to a Vector2, discarding z.
            HullTriangles[i] = v;
        }
    }

	public void RootRender(ref Matrix4x4 parentTransform, int layer, ref int renderQueue, bool UseBackRender = true)
	{
		Render(ref parentTransform, layer, ref renderQueue, UseBackRender);
	}
	
	/// <summary>
	/// Stores the parent matrix as worldTransform and advances the caller's renderQueue counter by
	/// two. The back material takes the first of those two values. Only the front mesh is drawn, at
	/// a fixed queue of 4000.
	/// </summary>
	public void Render(ref Matrix4x4 parentTransform, int layer, ref int renderQueue, bool UseBackRender)
    {
        worldTransform = parentTransform;

        backMaterial.renderQueue = ++renderQueue;
        int frontRenderQueue = ++renderQueue;
		
		mBlock.SetColor("_Color", LiquidColor);

		DrawFront(ref worldTransform, 4000, layer);
    }

    void DrawFront(ref Matrix4x4 storedWorldTransform, int setRenderQueue, int layer)
    {
        var targetMat = frontMaterial;
        targetMat.renderQueue = setRenderQueue;
        // Graphics.DrawMesh submits the mesh for the current frame only, so Render has to be
        // called every frame for the liquid to stay visible.
        Graphics.DrawMesh(DisplayMesh, storedWorldTransform, targetMat, layer, null, 0, mBlock);
    }

    /// <summary>
    /// Prefers the bounds centre of the collider on Object, falling back to attachmentCollider when
    /// Object is null. The Vector3 centre converts to a Vector2, so z is dropped.
    /// </summary>
    public Vector2 GetColliderPos()
    {
        if(Object != null)
        {
            var collider = Object.GetComponent<Collider>();
            var bounds = collider.bounds;
            return bounds.center;
        }
        return attachmentCollider.bounds.center;
    }

    public void RootAddSpiceTaste(SpiceTaste taste, float multiplier)
    {
        AddSpiceTaste(taste, multiplier);
    }

    /// <summary>
    /// Salt rises 0.01 per unit of multiplier and every other spice 0.05, each clamped to 0..1. At
    /// multiplier 1, pepper reaches full in 20 calls and salt in 100. Peppery 0.97 plus 0.05 clamps
    /// to 1.
    /// </summary>
    internal void AddSpiceTaste(SpiceTaste taste, float multiplier)
    {
        bool triggerAchievement = false;
        switch (taste)
        {
            case SpiceTaste.SALT:
                float oldSalt = Salty;
                Salty = Mathf.Clamp01(Salty + (.01f * multiplier));
                if (oldSalt < 1 && Salty >= 1) triggerAchievement = true;
                break;
            case SpiceTaste.PEPPER:
                float oldPepper = Peppery;
                Peppery = Mathf.Clamp01(Peppery + (.05f * multiplier));
                if (oldPepper < 1 && Peppery >= 1) triggerAchievement = true;
                break;
            case SpiceTaste.HOT_SAUCE:
                float oldHot = Hot;
                Hot = Mathf.Clamp01(Hot + (.05f * multiplier));
                if (oldHot < 1 && Hot >= 1) triggerAchievement = true;
                break;
            case SpiceTaste.LEMON:
                float oldSour = Sour;
                Sour = Mathf.Clamp01(Sour + (.05f * multiplier));
                if (oldSour < 1 && Sour >= 1) triggerAchievement = true;
                break;
            case SpiceTaste.SOY:
                float oldSoy = Soy;
                Soy = Mathf.Clamp01(Soy + (.05f * multiplier));
                if (oldSoy < 1 && Soy >= 1) triggerAchievement = true;
                break;
            case SpiceTaste.KETCHUP:
                float oldKetchup = Ketchup;
                Ketchup = Mathf.Clamp01(Ketchup + (.05f * multiplier));
                if (oldKetchup < 1 && Ketchup >= 1) triggerAchievement = true;
                break;
            case SpiceTaste.DRESSING:
                float oldDressing = Dressing;
                Dressing = Mathf.Clamp01(Dressing + (.05f * multiplier));
                if (oldDressing < 1 && Dressing >= 1) triggerAchievement = true;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Needs Object to be non-null. Moves Object.tgColor 5% toward the spice colour, keeping the
    /// current alpha, and copies the result into LiquidColor. For example, red 0 blended toward red
    /// 1 becomes 0.05.
    /// </summary>
    internal void RootAddSpiceSplat(Color32 color, Vector3 intersection, bool projectIntersection)
    {
        var obj = Object;
        float blendVal = 0.05f;
        Color c = color; c.a = obj.tgColor.a;
        obj.tgColor = Color.Lerp(obj.tgColor, c, blendVal);
        LiquidColor = obj.tgColor;
    }

    internal void CookEffectLqdColor(float cookedVal)
    {
        var obj = Object;
        // Mathf-style Color.Lerp clamps cookedVal to 0..1; at 1 the object's tgColor becomes the
        // fried colour of Object.Instance.
        obj.tgColor = Color.Lerp(obj.tgColor, obj.Instance.LiquidFryedColor, cookedVal);
    }

    public EumsikGop RootEvaluateOverSpice()
    {
        return EvaluateOverSpice();
    }

    /// <summary>
    /// Checks run in a fixed priority order: Peppery, then Hot, then Sour. With Peppery and Hot
    /// both at 1 the result is PEPPERY. Salty, Soy, Ketchup and Dressing are not checked.
    /// </summary>
    public EumsikGop EvaluateOverSpice()
    {
        if (Peppery >= 1f)
        { 
            return EumsikGop.PEPPERY;
        }   

        if(Hot >= 1f)
        {
            return EumsikGop.HOT;
        }

        if (Sour >= 1f)
        {
            return EumsikGop.SOUR;
        }

        return EumsikGop.NONE;
    }

    public float RootEvaluateFood(JuingongEumsikPyungga FoodEvaluation, bool useRawValues)
    {
        int count = 0;
        float score = 0;
        // The count is discarded, so this returns the plain score of this single instance.
        EvaluateFood(FoodEvaluation, ref score, ref count, useRawValues);
        return score;
    }

    /// <summary>
    /// Adds one to the count and this instance's score to the sum, so a caller can divide the sum
    /// by the count to get an average.
    /// </summary>
    public void EvaluateFood(JuingongEumsikPyungga foodEvaluation, ref float scoreSum, ref int instanceCount, bool useRawValues)
    {
        instanceCount++;

        scoreSum += EvaluateInstanceTaste(foodEvaluation, useRawValues);
    }

    /// <summary>
    /// Starts from foodEvalVal and adds each taste's value when its amount meets that taste's
    /// threshold (&gt;=). For example, Salty 0.5 with a threshold of 0.4 and a value of 2 adds 2;
    /// at Salty 0.39 it adds nothing.
    /// </summary>
    public float EvaluateInstanceTaste(JuingongEumsikPyungga foodEvaluation, bool useRawValues)
    {
        float baseVal = foodEvalVal;
        float val = 0f;

        if (Salty >= foodEvaluation.SaltThreshold)
        {
            val += foodEvaluation.SaltValue;
        }

        if (Peppery >= foodEvaluation.PepperThreshold)
        {
            val += foodEvaluation.PepperValue;
        }

        if (Hot >= foodEvaluation.HotThreshold)
        {
            val += foodEvaluation.HotValue;
        }

        if (Sour >= foodEvaluation.SourThreshold)
        {
            val += foodEvaluation.SourValue;
        }

        if (Soy >= foodEvaluation.SoyThreshold)
        {
            val += foodEvaluation.SoyValue;
        }

        if (Ketchup >= foodEvaluation.KetchupThreshold)
        {
            val += foodEvaluation.KetchupValue;
        }

        if (Dressing >= foodEvaluation.DressingThreshold)
        {
            val += foodEvaluation.DressingValue;
        }
        return baseVal + val;
    }

    public void RootComputeAABB()
    {
        rootAABB = GetBounds();
        rootAABBCenter = rootAABB.center;
        rootAABBSize = rootAABB.size;
    }

    /// <summary>
    /// Frying and baking exclude each other: reaching 1 in one resets the other to 0. For example,
    /// Fryed 0.9 + 0.2 clamps to 1 and clears Baked. Boiling raises Heat by deltaTime per call, so
    /// about one second of per-frame calls brings it to 1. Deep frying lowers Boiled by the same
    /// amount that it raises DeepFryed.
    /// </summary>
    public void ApplyToolEffect(float amount, GiguHyogwa effect)
    {
        PrimaryEffect = effect;

        switch (effect)
        {
            case GiguHyogwa.FRYING:
                Fryed = Mathf.Clamp01(Fryed + amount);
                Heat = 1f;
                if (Fryed == 1)
                {
                    Baked = 0;
                }
                break;
            case GiguHyogwa.BOILING:
                Boiled = Mathf.Clamp01(Boiled + amount);
                Heat = Mathf.Clamp01(Heat + 1 * Time.deltaTime);
                break;
            case GiguHyogwa.BAKEING:
                Baked = Mathf.Clamp01(Baked + amount);
                Heat = 1f;
                if (Baked == 1)
                {
                    Fryed = 0;
                }
                break;
            case GiguHyogwa.DEEP_FRYING:
                DeepFryed = Mathf.Clamp01(DeepFryed + amount);
                Boiled = Mathf.Clamp01(Boiled - amount);
                Heat = 1f;
                break;
            default:
                break;
        }
    }

    public void RootApplyToolEffect(float amount, GiguHyogwa effect)
    {
        ApplyToolEffect(amount, effect);
    }

    public Bounds GetBounds()
    {
        // Bounds is a struct, so changing the local copy below leaves DisplayMesh.bounds
        // untouched.
        var t = objectTransform;
        var bounds = DisplayMesh.bounds;
        var min = bounds.min;
        var max = bounds.max;
        // Start values that the first transformed corner replaces through Min and Max.
        Vector3 newMin = new Vector3(9990, 9990, 9990), newMax = new Vector3(-9990, -9990, -9990);

        var points = new List<Vector3>();
        points.Add(min);
        points.Add(new Vector3(min.x, max.y, min.z));
        points.Add(new Vector3(max.x, max.y, min.z));
        points.Add(new Vector3(max.x, min.y, min.z));
        points.Add(new Vector3(min.x, min.y, max.z));
        points.Add(new Vector3(min.x, max.y, max.z));
        points.Add(new Vector3(max.x, max.y, max.z));
        points.Add(new Vector3(max.x, min.y, max.z));


        // Transforms all eight corners of the mesh box and keeps the extremes. Under rotation the
        // resulting axis-aligned box can be larger than the tight bounds of the transformed mesh.
        foreach (var point in points)
        {
            var newPoint = t.MultiplyPoint3x4(point);
            newMin = Vector3.Min(newMin, newPoint);
            newMax = Vector3.Max(newMax, newPoint);
        }

        bounds.SetMinMax(newMin, newMax);
        return bounds;
    }
}
