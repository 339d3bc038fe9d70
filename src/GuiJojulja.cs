using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The UI scene's buttons and panels, shown and hidden by switching their GameObjects on and off.
/// </summary>
public class GuiJojulja : Singleton<GuiJojulja>
{
    public GameObject trayRootButton;
    public GameObject backButton;
    public GameObject trayBottomButton;
    public GameObject glazingButton;
    public GameObject shopButton;
    public GameObject gradeButton;
    public GameObject recipeButton;
    public GameObject plateDeCoButton;
    public List<GameObject> trayBottomDecoButton = new List<GameObject>();
    public List<GameObject> trayBottomTopingButton = new List<GameObject>();
    public List<GameObject> sikdangButtons = new List<GameObject>();

    // Prefabs the tray items and the shaker copy.
    public GameObject lockButton;
    public GameObject playButton;
    public GameObject shakerPrefab;

    public GameObject gradeUI;
    public GameObject shop;
    // The parents' keypad (ParentsLockKeypad) that stands before the shop while parent mode is off.
    public GameObject parentsLock;
    public GameObject congratsUI;
    public GameObject adsUI;

    public List<GameObject> trayItemList = new List<GameObject>();

    public bool isShopOpen;
    public bool isReceipeOpen;

    // The tray item whose rewarded ad is showing, and the kitchen plate last pressed.
    public GameObject curSelectedItem;
    public JubangPlate selectedTrayPlate;
    public int selectedTrayPlateIdx = -1;

    Dictionary<GameObject, Vector3> orgButtonScales = new Dictionary<GameObject, Vector3>();

    void Start()
    {
        Singleton<SceneLoader>.Instance.OnSceneLoaded += OnSceneLoaded;
    }

    /// <summary>
    /// The dining room's buttons, hidden on the way to the kitchen, come back with the dining room.
    /// </summary>
    void OnSceneLoaded()
    {
        if (Singleton<SceneLoader>.Instance.currentScene == SceneLoader.SceneList.Sikdang)
            SetActive(sikdangButtons, true);
    }

    /// <summary>
    /// Puts the buttons back as the kitchen starts: no tool is open, so the back and tray buttons
    /// go, and the plate button that going to the dining room hid comes back.
    /// </summary>
    public void Init()
    {
        HideBackBtn();
        HideTrayBtn();
        SetActive(plateDeCoButton, true);
    }

    /// <summary>
    /// Narrower screens than 16:9 show less width through the GUI camera, so the buttons shrink by
    /// the aspect ratio (to 0.75 at 4:3); each keeps its scene scale as the 16:9 size.
    /// </summary>
    public void InitButtonScale()
    {
        float scale = Mathf.Clamp01(((float)Screen.width / Screen.height) / (16f / 9f));
        GameObject[] buttons = { trayRootButton, backButton, trayBottomButton, glazingButton, shopButton, gradeButton, recipeButton, plateDeCoButton };
        foreach (GameObject button in buttons)
        {
            if (button == null)
                continue;
            if (!orgButtonScales.ContainsKey(button))
                orgButtonScales[button] = button.transform.localScale;
            button.transform.localScale = orgButtonScales[button] * scale;
        }
    }

    public void ShowBackBtn() { SetActive(backButton, true); }
    public void HideBackBtn() { SetActive(backButton, false); }

    public void ShowTrayBtn() { SetActive(trayRootButton, true); }
    public void HideTrayBtn() { SetActive(trayRootButton, false); }

    public void ShowDecoBottomTrayBtn() { SetActive(trayBottomDecoButton, true); }
    public void HideDecoBottomTrayBtn() { SetActive(trayBottomDecoButton, false); }

    public void HideSikdangBtn() { SetActive(sikdangButtons, false); }

    public void ShowShopUI()
    {
        if (parentsLock != null && LocalDataController.Instance.GetParentMode() == 0)
        {
            SetActive(parentsLock, true);
            return;
        }
        isShopOpen = true;
        SetActive(shop, true);
    }

    public void HideShopUI()
    {
        isShopOpen = false;
        SetActive(shop, false);
    }

    public void ShowCongratsUI() { SetActive(congratsUI, true); }
    public void HideCongratsUI() { SetActive(congratsUI, false); }

    public void HideAdsUI() { SetActive(adsUI, false); }

    static void SetActive(GameObject go, bool active)
    {
        if (go != null)
            go.SetActive(active);
    }

    static void SetActive(List<GameObject> gos, bool active)
    {
        foreach (GameObject go in gos)
            SetActive(go, active);
    }
}
