using UnityEngine;

/// <summary>
/// Settings of the tool scene that is loaded, one per tool scene; the scene sets them. The
/// multipliers start at 1, the value callers fall back to when no tool is loaded.
/// </summary>
public class GiguJojulja : Singleton<GiguJojulja>
{
    public Transform tool;
    public Transform toolGigu;
    public Transform spawnPos;
    public GameObject liquid;

    public float GroundDepth;
    public float toolRadius;
    public float foodScale = 1f;

    public bool TrayParallel;
    public float TrayItemDownScale = 1f;
    public float BottomTrayItemDownScale = 1f;
    public float TrayItemParallelOffsetY;
    public float TrayItemDepthOffset;
    public float TrayItemAngleOffsetX;
    public float TrayItemAngleOffsetZ;
    public float TrayItemParticleOffsetX;
    public float TrayItemThresholdOffset = 1f;

    public float CamDownOffsetScale;
    public float CamLeftOffsetScale;
    public float CamZOffsetScale;
    public float trayCamDownOffsetScale = 1f;
    public float trayCamLeftOffsetScale;
    public float trayCamZOffsetScale;

    // Which tray foods the tool accepts.
    public bool AllowFoodDrag = true;
    public bool AllowCan = true;
    public bool AllowCanFood = true;
    public bool AllowChocoTul = true;
    public bool AllowChocoFood = true;
    public bool AllowDecoFood = true;
    public bool AllowMixedFood = true;

    // With isBackBtnLimit set, the back button works only while isBackAllowed is true.
    public bool isBackBtnLimit;
    public bool isBackAllowed = true;
}
