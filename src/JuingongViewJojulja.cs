/*
 * Manages the serving tray and up to three dish holders in front of the character. setDishFinised
 * takes the single plate selected in TrayToolButton and clears its tray foods through SyncTray. It
 * then parents the plate to a holder and hides the tray. Every frame, Update counts the holders
 * that still hold food or an unfinished drink. When none are left, the table food lists are empty,
 * the character is in ToWait, the tray is open and the scene is Sikdang, it marks eating finished,
 * starts InitTrayCo to clear the holders and bring the tray back, and starts the ad coroutine once
 * per initSikdang. The flags isTrayClosed, isEatFinished and isAdOn carry state between these
 * steps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class JuingongViewJojulja : Singleton<JuingongViewJojulja>
{
    public Transform tray;
    public Transform plateHolderCenter;
    public Transform plateHolderA;
    public Transform plateHolderB;

    public GameObject liquid;
    public GameObject plateCup;

    Vector3 origP;
    /// <summary>
    /// hiddenP is origP moved 5 units back on z. setDishFinised moves the tray there, and
    /// initSikdang and InitTrayCo restore origP.
    /// </summary>
    Vector3 hiddenP;
    public bool initTray = false;

    /// <summary>
    /// False once a dish has been served, which arms the finish check in Update. InitTrayCo sets it
    /// back to true.
    /// </summary>
    public bool isTrayClosed = true;
    public bool isEatFinished = true;

    /// <summary>
    /// Keeps ShowAdCo from starting more than once until initSikdang clears the flag.
    /// </summary>
    bool isAdOn = false;
    int AdCounter = 0;
    int GiftBoxCounter = 0;

    public EumsikJongryu curWantingBreadNum;
    public GameObject breadBubble;

    /// <summary>
    /// Its values are cast to EumsikJongryu in ShowBreadBubble, and it must not be empty when that
    /// coroutine runs, or the indexing throws.
    /// </summary>
    public List<int> possibleBreadList;
    public GameObject rewardUI;

    // Use this for initialization
    void Start()
    {
        origP = tray.position;
        hiddenP = origP + (new Vector3(0, 0, -5));

    }

    public void initSikdang()
    {
        // The tray is restored only if the previous meal finished, but the ad flag is re-armed
        // every time.
        if (isEatFinished)
        {
            tray.position = origP;
            isTrayClosed = true;
        }
        isAdOn = false;
    }

    public void Update()
    {
        // A holder counts as busy when its first child is a plate with any solid or liquid food,
        // or a cup whose drink is unfinished or still being touched.
        int dishCounter = 0;
        if (plateHolderA.childCount != 0 )
        {
            // A child without JubangTableCup is expected to carry JubangPlate, because its food
            // lists are read without a null check.
            if (plateHolderA.GetChild(0).GetComponent<JubangTableCup>() == null)
            {
                if (plateHolderA.GetChild(0).GetComponent<JubangPlate>().JpFoods.Count > 0 || plateHolderA.GetChild(0).GetComponent<JubangPlate>().JpLiquidFoods.Count > 0)
                {
                    dishCounter += 1;
                }
            }
            else if (plateHolderA.GetChild(0).GetComponent<JubangTableCup>().cw.IsDrinkFinished() == false
                || plateHolderA.GetChild(0).GetComponent<JubangTableCup>().isTouching() == true)
            {
                dishCounter += 1;
            }
        }

        if (plateHolderB.childCount != 0)
        {
            if (plateHolderB.GetChild(0).GetComponent<JubangTableCup>() == null)
            {
                if (plateHolderB.GetChild(0).GetComponent<JubangPlate>().JpFoods.Count > 0 || plateHolderB.GetChild(0).GetComponent<JubangPlate>().JpLiquidFoods.Count > 0)
                {
                    dishCounter += 1;
                }
            }
            else if (plateHolderB.GetChild(0).GetComponent<JubangTableCup>().cw.IsDrinkFinished() == false
                || plateHolderB.GetChild(0).GetComponent<JubangTableCup>().isTouching() == true)
            {
                dishCounter += 1;
            }
        }

        if (plateHolderCenter.childCount != 0)
        {
            if (plateHolderCenter.GetChild(0).GetComponent<JubangTableCup>() == null)
            {
                if (plateHolderCenter.GetChild(0).GetComponent<JubangPlate>().JpFoods.Count > 0 || plateHolderCenter.GetChild(0).GetComponent<JubangPlate>().JpLiquidFoods.Count > 0)
                {
                    dishCounter += 1;
                }
            }
            // The centre holder uses a second if instead of else-if, which gives the same count
            // because the two conditions exclude each other.
            if (plateHolderCenter.GetChild(0).GetComponent<JubangTableCup>() != null)
            {
                if (plateHolderCenter.GetChild(0).GetComponent<JubangTableCup>().cw.IsDrinkFinished() == false
                || plateHolderCenter.GetChild(0).GetComponent<JubangTableCup>().isTouching() == true)
                {
                    dishCounter += 1;
                }
            }
        }

        // All five conditions must hold in the same frame. isTrayClosed false means a dish was
        // served, and InitTrayCo's final step makes it true again, which ends this branch.
        if ((dishCounter == 0) && (Singleton<EumsikJojulja>.Instance.tableFood.Count == 0) 
            && (Singleton<EumsikJojulja>.Instance.tableLiquidFood.Count == 0) 
            && (Singleton<JuingongJojulja>.Instance.state == JuingongJojulja.State.ToWait)
            && (isTrayClosed == false)
            && (Singleton<SceneLoader>.Instance.currentScene == SceneLoader.SceneList.Sikdang))
        {
            // Rewritten every frame, so initSikdang sees whether the most recent frame met the
            // finish conditions.
            isEatFinished = true;
            if (initTray == false)
            {
                StartCoroutine(InitTrayCo());
            }
            if (isAdOn == false)
            {
                StartCoroutine(ShowAdCo());
                isAdOn = true;
            }
        }
        else
        {
            isEatFinished = false;
        }
    }

    public void SetPosFood(JubangPlate jplate)
    {
        
        if (jplate.JpFoods.Count == 0)
            return;
        foreach (JubangPlateFood food in jplate.JpFoods)
        {
            var oldPos = food.transform.localPosition;
            food.transform.localPosition = oldPos + new Vector3(0f, 0, 0f);
            // Foods are scaled up by 10 once per call, so calling this again on the same plate
            // compounds the scale.
            food.transform.localScale = food.transform.localScale * 10;
            // For an isTulFood item whose Baked value is 0, the first child object is hidden.
            if (food.Instance.isTulFood && food.Instance.Baked == 0)
            {
                food.transform.GetChild(0).gameObject.SetActive(false);
            }
        }
    }

    public void setDishFinised()
    {
        // The tray is hidden and the finish check armed before the count check, so this happens
        // even when no plate is selected.
        tray.position = hiddenP;
        isTrayClosed = false;
        bool hotDishClicked = false;

        // Only exactly one selected plate is served. With two or more, no plate moves, but the
        // selection is still cleared and ReactToSpawnDish(false) and HideBubbleBtn still run.
        if (Singleton<TrayToolButton>.Instance.jplate.Count == 0)
            return;
        if (Singleton<TrayToolButton>.Instance.jplate.Count == 1)
        {
            JubangPlate jplate = Singleton<TrayToolButton>.Instance.jplate[0];
            JubangPlateDrag jpateDrag = jplate.transform.GetComponent<JubangPlateDrag>();
            // The plate leaves the table controller's group, and SyncTray destroys the tray foods
            // stored at the plate's jplateIdx.
            JubangTableController.Instance.RemovePlateGrpMember(jplate);
            SyncTray(jplate.transform.GetComponent<JubangPlateDrag>().jplateIdx);
            if (jpateDrag.isCup == false)
            {
                // Only non-cup plates are checked for heat, so serving a cup always reports false
                // to ReactToSpawnDish.
                if (jplate.GetComponent<JubangPlateSmoke>().IsHot())
                {
                    hotDishClicked = true;
                }
                // If the centre is occupied, the new plate goes to A and the old centre plate
                // moves to B. The first serve fills the centre, the second fills A and moves the
                // first plate to B, and the third lands in the centre again.
                if (plateHolderCenter.childCount != 0)
                {
                    jplate.transform.parent = plateHolderA;
                    plateHolderCenter.GetChild(0).parent = plateHolderB;
                    plateHolderB.GetChild(0).transform.localPosition = Vector3.zero;
                }
                else
                {
                    jplate.transform.parent = plateHolderCenter;
                }
                
                jplate.transform.localPosition = Vector3.zero;
                jplate.transform.localRotation = Quaternion.Euler(0, -90, 0);
                jplate.transform.localScale = new Vector3(7, 7, 7);
                // Disabling the button and drag components keeps a served plate from being picked
                // up again.
                jplate.transform.GetComponent<JubangPlateButton>().enabled = false;
                jplate.transform.GetComponent<JubangPlateDrag>().enabled = false;
                // Inside a togo box the plate mesh is hidden and the box is shown fully open,
                // lifted slightly.
                if (jplate.transform.GetComponentInChildren<TogoBox>() != null)
                {
                    jplate.transform.GetComponent<MeshRenderer>().enabled = false;
                    jplate.transform.GetComponentInChildren<TogoBox>().SetOpenFully();
                    jplate.transform.GetComponentInChildren<TogoBox>().transform.localPosition = new Vector3(0, 0.003f, 0);
                }

                // A plate holding more than five foods is marked isGrpSel.
                if (jplate.JpFoods.Count > 5)
                {
                    jplate.isGrpSel = true;
                }
                SetPosFood(jplate);
            }
            else
            {
                if (plateHolderCenter.childCount != 0)
                {
                    jplate.transform.parent = plateHolderA;
                    plateHolderCenter.GetChild(0).parent = plateHolderB;
                    plateHolderB.GetChild(0).transform.localPosition = Vector3.zero;
                }
                else
                {
                    jplate.transform.parent = plateHolderCenter;
                }
                jplate.transform.localPosition = Vector3.zero;
                // Cups face 180 degrees, while plates use -90. Both are scaled to 7.
                jplate.transform.localRotation = Quaternion.Euler(0, 180, 0);
                jplate.transform.localScale = new Vector3(7, 7, 7);
                jplate.transform.GetComponent<JubangPlateDrag>().attachScale = 3;
                jplate.transform.GetComponent<JubangPlateButton>().enabled = false;
                jplate.transform.GetComponent<JubangPlateDrag>().enabled = false;
                

                if (jplate.JpFoods.Count > 5)
                {
                    jplate.isGrpSel = true;
                }
                SetPosFood(jplate);
            }

        }
        Singleton<TrayToolButton>.Instance.jplate.Clear();
        Singleton<JuingongJojulja>.Instance.ReactToSpawnDish(hotDishClicked);
        HideBubbleBtn();
    }

    private void SyncTray(int idx)
    {
        // Indexes SunbanJojulja's plates by jplateIdx, so the index must be in range.
        SunbanJubsi plate = Singleton<SunbanJojulja>.Instance.getPlates()[idx];
        if (plate.GetTrayFoods().Count != 0)
        {
            int foodcount = plate.GetTrayFoods().Count;
            // Iterating backwards lets each Remove run without shifting entries not yet visited.
            // Each food leaves the tray list and EumsikJojulja's table lists before it is
            // destroyed, which lets the table counts that Update checks reach zero.
            for (int i = plate.GetTrayFoods().Count - 1; i >= 0; i--)
            {
                SunbanEumsik tf = plate.GetTrayFoods()[i];
                plate.GetTrayFoods().Remove(tf);
                EumsikJojulja.Instance.RemoveFromTableFood(tf.Instance);
                GameObject.Destroy(tf.gameObject);
            }
        }
        if (plate.GetTrayLiquids().Count != 0)
        {
            int foodcount = plate.GetTrayLiquids().Count;
            for (int i = plate.GetTrayLiquids().Count - 1; i >= 0; i--)
            {
                TrayLiquidFood lf = plate.GetTrayLiquids()[i];
                plate.GetTrayLiquids().Remove(lf);
                Singleton<EumsikJojulja>.Instance.RemoveFromTableLiquid(lf.Instance);
                GameObject.Destroy(lf.gameObject);
            }
        }
    }

    IEnumerator InitTrayCo()
    {
        // After 0.5 s, each holder's first child takes a single Lerp step back on z, 0.5 units for
        // plates and 5 for cups. At 60 fps, deltaTime * 3 is about 0.05, so a plate moves about
        // 0.025 units.
        yield return new WaitForSeconds(0.5f);
        if (plateHolderCenter.childCount != 0)
        {
            if (plateHolderCenter.GetChild(0).GetComponent<JubangPlate>() != null)
            {
                Vector3 curPlatePos = plateHolderCenter.GetChild(0).transform.position;
                plateHolderCenter.GetChild(0).transform.position = Vector3.Lerp(curPlatePos, curPlatePos + new Vector3(0, 0, -0.5f), Time.deltaTime * 3);
            }
            if (plateHolderCenter.GetChild(0).GetComponent<JubangTableCup>() != null)
            {
                // Cups are flagged isFinished before they are moved and destroyed.
                plateHolderCenter.GetChild(0).GetComponent<JubangTableCup>().isFinished = true;
                Vector3 curPlatePos = plateHolderCenter.GetChild(0).transform.position;
                plateHolderCenter.GetChild(0).transform.position = Vector3.Lerp(curPlatePos, curPlatePos + new Vector3(0, 0, -5), Time.deltaTime * 3);
            }
            
        }
        if (plateHolderA.childCount != 0 )
        {
            
                if (plateHolderA.GetChild(0).GetComponent<JubangPlate>() != null)
                {
                Vector3 curPlatePos = plateHolderA.GetChild(0).transform.position;
                plateHolderA.GetChild(0).transform.position = Vector3.Lerp(curPlatePos, curPlatePos + new Vector3(0, 0, -0.5f), Time.deltaTime * 4);
            }
            if (plateHolderA.GetChild(0).GetComponent<JubangTableCup>() != null)
            {
                plateHolderA.GetChild(0).GetComponent<JubangTableCup>().isFinished = true;
                Vector3 curPlatePos = plateHolderA.GetChild(0).transform.position;
                plateHolderA.GetChild(0).transform.position = Vector3.Lerp(curPlatePos, curPlatePos + new Vector3(0, 0, -5), Time.deltaTime * 4);
            }
        }
        if (plateHolderB.childCount != 0 )
        {
            if (plateHolderB.GetChild(0).GetComponent<JubangPlate>() != null)
            {
                Vector3 curPlatePos = plateHolderB.GetChild(0).transform.position;
                plateHolderB.GetChild(0).transform.position = Vector3.Lerp(curPlatePos, curPlatePos + new Vector3(0, 0, -0.5f), Time.deltaTime * 4);
            }
            if (plateHolderB.GetChild(0).GetComponent<JubangTableCup>() != null)
            {
                plateHolderB.GetChild(0).GetComponent<JubangTableCup>().isFinished = true;
                Vector3 curPlatePos = plateHolderB.GetChild(0).transform.position;
                plateHolderB.GetChild(0).transform.position = Vector3.Lerp(curPlatePos, curPlatePos + new Vector3(0, 0, -5), Time.deltaTime * 4);
            }
        }
        // After another 0.5 s, the first child of each holder is destroyed.
        yield return new WaitForSeconds(0.5f);
        if (plateHolderCenter.childCount != 0)
        {
            Destroy(plateHolderCenter.GetChild(0).gameObject);
        }
        if (plateHolderA.childCount != 0)
        {
            Destroy(plateHolderA.GetChild(0).gameObject);
        }
        if (plateHolderB.childCount != 0)
        {
            Destroy(plateHolderB.GetChild(0).gameObject);
        }
        Vector3 curTrayPos = tray.position;
        // The tray takes one Lerp step toward origP, about 17% of the gap at 60 fps.
        tray.position = Vector3.Lerp(curTrayPos, origP, Time.deltaTime * 10);
        // Setting isTrayClosed makes Update's finish condition false, which stops this branch.
        isTrayClosed = true;
        initTray = false;
        yield return null;
    }

    IEnumerator ShowAdCo()
    {
        // LoadAd, ShowAd and LoadAd are called in that order within the same frame.
        AdmobJojulja.Instance.LoadAd();
        AdmobJojulja.Instance.ShowAd();
        AdmobJojulja.Instance.LoadAd();
        yield return null;
    }

    IEnumerator ShowRewardAdCo()
    {
        Debug.Log(AdCounter);
        // AdCounter alternates: a call that finds 1 resets it without loading, and any other call
        // loads an ad and increments it, so a load happens on every other call.
        if (AdCounter == 1)
        {
            AdCounter = 0;
        }
        else
        {
            AdmobJojulja.Instance.LoadAd();
            AdCounter += 1;
        }
        yield return null;
    }

    IEnumerator ShowGiftBoxCo()
    {
        yield return null;
    }

    void SetPossibleList()
    {
    }

    IEnumerator ShowBreadBubble()
    {
        yield return new WaitForSeconds(1);
        // After a 1 s wait, picks a random entry of possibleBreadList. When GetUnlockItem()
        // returns 1, it instead picks an index from 0 to trayItemList.Count - 1, since the int
        // Random.Range excludes its maximum.
        int nextEnum = possibleBreadList[Random.Range(0, possibleBreadList.Count)];
		if(LocalDataController.Instance.GetUnlockItem() == 1) {
			nextEnum = Random.Range(0,Singleton<GuiJojulja>.Instance.trayItemList.Count);
		}
		Debug.Log("nextEnum  " + nextEnum);
        curWantingBreadNum =  (EumsikJongryu)nextEnum;
        ShowBubbleBtn(nextEnum);
        yield return null;
    }

    public void ShowBubbleBtn(int next)
    {
        // The bubble's sprite is chosen by the same number stored in curWantingBreadNum.
        breadBubble.GetComponent<BubbleButton>().SetSprite(next);
        breadBubble.GetComponent<BubbleButton>().buttonOn();
    }

    public void HideBubbleBtn()
    {
        breadBubble.GetComponent<BubbleButton>().buttonOff();
    }
}
