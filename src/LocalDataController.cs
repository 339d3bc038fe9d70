/*
 * Keeps saved progress as int and string entries in EncryptedPlayerPrefs, reached by other scripts
 * through one long-lived Instance. Awake installs the key strings into EncryptedPlayerPrefs.keys
 * before anything is read or written, then keeps the first instance alive across scene loads. Each
 * stored value has a getter and setter pair bound to a fixed key name, and every getter with a
 * default asks for 0, so a never-written key reads as 0. Index-based Possible and Set methods map
 * a slot number onto those pairs and treat exactly 1 as bought. A contest group appends IDs under
 * numbered keys counted by ContestRange.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// No accessor keeps state in the object; each goes straight to EncryptedPlayerPrefs, so any copy
/// returns the same values and the instance matters only for the Unity lifecycle and the Instance
/// reference.
/// </summary>
public class LocalDataController : MonoBehaviour {


    /// <summary>
    /// Set by the first Awake to run and never cleared here; scripts whose Awake runs before this
    /// one see null.
    /// </summary>
    public static LocalDataController Instance;

//---------------------------------
//各メソッドからアクセスできるようにする
	void Awake () {
        // Assigned before the singleton check, so every copy that wakes rewrites the key array
        // with the same five strings; reads or writes made before any copy's Awake run without
        // these keys.
        EncryptedPlayerPrefs.keys = new string[] {
            "KEY_PLACEHOLDER_1", "KEY_PLACEHOLDER_2", "KEY_PLACEHOLDER_3","KEY_PLACEHOLDER_4","KEY_PLACEHOLDER_5"
        };

        //---------------------
        if (Instance == null) {
            // The first copy claims Instance, and DontDestroyOnLoad keeps its GameObject when
            // scenes change so the same reference stays valid.
            Instance = this;
            DontDestroyOnLoad(this.gameObject);
		} else {
			// Later copies, such as one in a scene loaded again, remove only this component; their
			// GameObject and its other components stay in the scene.
			Destroy(this);
		}
	}
	void Start () {


    }
//----------------------------------------------
    //int データを保存する
    //ハートの残り数
    public int GetHeartNum()
    {
        // Key "HeartNum"; an unwritten key gives 0. SetHeartNum stores any int as given with no
        // range check, so a negative count is saved as is.
        return EncryptedPlayerPrefs.GetInt("HeartNum", 0);
    }
    public void SetHeartNum(int i)
    {
        EncryptedPlayerPrefs.SetInt("HeartNum", i);
    }

    //食品試作で使用　現在の開放段階
    //GradeNum 
    public int GetGradeNum()
    {
        // Stored as a plain int; nothing here bounds it or links it to the purchase flags below.
        return EncryptedPlayerPrefs.GetInt("GradeNum", 0);
    }
    public void SetGradeNum(int i)
    {
        EncryptedPlayerPrefs.SetInt("GradeNum", i);
    }

    //追加食材の購入状況
    public int GetCurExFood0()
    {
        // The seven CurExFood keys hold 0 until SetExFood or a SetCurExFoodN call writes them;
        // ExFoodPossible counts only the value 1 as bought.
        return EncryptedPlayerPrefs.GetInt("CurExFood0", 0);
    }
    public void SetCurExFood0(int i)
    {
        EncryptedPlayerPrefs.SetInt("CurExFood0", i);
    }
    //追加食材の購入状況
    public int GetCurExFood1()
    {
        return EncryptedPlayerPrefs.GetInt("CurExFood1", 0);
    }
    public void SetCurExFood1(int i)
    {
        EncryptedPlayerPrefs.SetInt("CurExFood1", i);
    }
    //追加食材の購入状況
    public int GetCurExFood2()
    {
        return EncryptedPlayerPrefs.GetInt("CurExFood2", 0);
    }
    public void SetCurExFood2(int i)
    {
        EncryptedPlayerPrefs.SetInt("CurExFood2", i);
    }
    //追加食材の購入状況
    public int GetCurExFood3()
    {
        return EncryptedPlayerPrefs.GetInt("CurExFood3", 0);
    }
    public void SetCurExFood3(int i)
    {
        EncryptedPlayerPrefs.SetInt("CurExFood3", i);
    }
    //追加食材の購入状況
    public int GetCurExFood4()
    {
        return EncryptedPlayerPrefs.GetInt("CurExFood4", 0);
    }
    public void SetCurExFood4(int i)
    {
        EncryptedPlayerPrefs.SetInt("CurExFood4", i);
    }
    //追加食材の購入状況
    public int GetCurExFood5()
    {
        return EncryptedPlayerPrefs.GetInt("CurExFood5", 0);
    }
    public void SetCurExFood5(int i)
    {
        EncryptedPlayerPrefs.SetInt("CurExFood5", i);
    }
    //追加食材の購入状況
    public int GetCurExFood6()
    {
        return EncryptedPlayerPrefs.GetInt("CurExFood6", 0);
    }
    public void SetCurExFood6(int i)
    {
        EncryptedPlayerPrefs.SetInt("CurExFood6", i);
    }
    //追加食材の購入状況
    public int GetFryShape()
    {
        // A single flag with no index, read by ExFryShpaePossible and set by SetFryShapeOn.
        return EncryptedPlayerPrefs.GetInt("FryShape", 0);
    }
    public void SetFryShape(int i)
    {
        EncryptedPlayerPrefs.SetInt("FryShape", i);
    }
    //・----------------
    //トッピング　ピッピングの購入状況
    //追加食材購入状況
    public int GetPippingB()
    {
        // Pipping keys run B to H; there is no PippingA key, so index 0 in ExPippingPossible and
        // SetPipping lands on PippingB.
        return EncryptedPlayerPrefs.GetInt("PippingB", 0);
    }
    public void SetPippingB(int i)
    {
        EncryptedPlayerPrefs.SetInt("PippingB", i);
    }
    //追加食材購入状況
    public int GetPippingC()
    {
        return EncryptedPlayerPrefs.GetInt("PippingC", 0);
    }
    public void SetPippingC(int i)
    {
        EncryptedPlayerPrefs.SetInt("PippingC", i);
    }
    //追加食材購入状況
    public int GetPippingD()
    {
        return EncryptedPlayerPrefs.GetInt("PippingD", 0);
    }
    public void SetPippingD(int i)
    {
        EncryptedPlayerPrefs.SetInt("PippingD", i);
    }
    //追加食材購入状況
    public int GetPippingE()
    {
        return EncryptedPlayerPrefs.GetInt("PippingE", 0);
    }
    public void SetPippingE(int i)
    {
        EncryptedPlayerPrefs.SetInt("PippingE", i);
    }
    //追加食材購入状況
    public int GetPippingF()
    {
        return EncryptedPlayerPrefs.GetInt("PippingF", 0);
    }
    public void SetPippingF(int i)
    {
        EncryptedPlayerPrefs.SetInt("PippingF", i);
    }
    //追加食材購入状況
    public int GetPippingG()
    {
        return EncryptedPlayerPrefs.GetInt("PippingG", 0);
    }
    public void SetPippingG(int i)
    {
        EncryptedPlayerPrefs.SetInt("PippingG", i);
    }
    //追加食材購入状況
    public int GetPippingH()
    {
        return EncryptedPlayerPrefs.GetInt("PippingH", 0);
    }
    public void SetPippingH(int i)
    {
        EncryptedPlayerPrefs.SetInt("PippingH", i);
    }
    //------------------------------
    //トッピング　柄 の購入状況
    public int GetPatternB()
    {
        // Pattern keys run B to G, six slots, matching indexes 0 to 5 in ExPatternPossible and
        // SetPattern.
        return EncryptedPlayerPrefs.GetInt("PatternB", 0);
    }
    public void SetPatternB(int i)
    {
        EncryptedPlayerPrefs.SetInt("PatternB", i);
    }
    //追加食材購入状況
    public int GetPatternC()
    {
        return EncryptedPlayerPrefs.GetInt("PatternC", 0);
    }
    public void SetPatternC(int i)
    {
        EncryptedPlayerPrefs.SetInt("PatternC", i);
    }
    //追加食材購入状況
    public int GetPatternD()
    {
        return EncryptedPlayerPrefs.GetInt("PatternD", 0);
    }
    public void SetPatternD(int i)
    {
        EncryptedPlayerPrefs.SetInt("PatternD", i);
    }
    //追加食材購入状況
    public int GetPatternE()
    {
        return EncryptedPlayerPrefs.GetInt("PatternE", 0);
    }
    public void SetPatternE(int i)
    {
        EncryptedPlayerPrefs.SetInt("PatternE", i);
    }
    //追加食材購入状況
    public int GetPatternF()
    {
        return EncryptedPlayerPrefs.GetInt("PatternF", 0);
    }
    public void SetPatternF(int i)
    {
        EncryptedPlayerPrefs.SetInt("PatternF", i);
    }
    //追加食材購入状況
    public int GetPatternG()
    {
        return EncryptedPlayerPrefs.GetInt("PatternG", 0);
    }
    public void SetPatternG(int i)
    {
        EncryptedPlayerPrefs.SetInt("PatternG", i);
    }
    //--------------------------------
    //トッピング　色の購入状況
    //追加食材購入状況
    public int GetTopingColorB()
    {
        // TopingColorB has its own getter and setter, but ExTopingColorPossible and SetTopingColor
        // start at C, so index-based code never reads or writes this key.
        return EncryptedPlayerPrefs.GetInt("TopingColorB", 0);
    }
    public void SetTopingColorB(int i)
    {
        EncryptedPlayerPrefs.SetInt("TopingColorB", i);
    }
    //追加食材購入状況
    public int GetTopingColorC()
    {
        return EncryptedPlayerPrefs.GetInt("TopingColorC", 0);
    }
    public void SetTopingColorC(int i)
    {
        EncryptedPlayerPrefs.SetInt("TopingColorC", i);
    }
    //追加食材購入状況
    public int GetTopingColorD()
    {
        return EncryptedPlayerPrefs.GetInt("TopingColorD", 0);
    }
    public void SetTopingColorD(int i)
    {
        EncryptedPlayerPrefs.SetInt("TopingColorD", i);
    }
    //追加食材購入状況
    public int GetTopingColorE()
    {
        return EncryptedPlayerPrefs.GetInt("TopingColorE", 0);
    }
    public void SetTopingColorE(int i)
    {
        EncryptedPlayerPrefs.SetInt("TopingColorE", i);
    }
    //追加食材購入状況
    public int GetTopingColorF()
    {
        return EncryptedPlayerPrefs.GetInt("TopingColorF", 0);
    }
    public void SetTopingColorF(int i)
    {
        EncryptedPlayerPrefs.SetInt("TopingColorF", i);
    }
    //追加食材購入状況
    public int GetTopingColorG()
    {
        return EncryptedPlayerPrefs.GetInt("TopingColorG", 0);
    }
    public void SetTopingColorG(int i)
    {
        EncryptedPlayerPrefs.SetInt("TopingColorG", i);
    }
    //追加食材購入状況
    public int GetTopingColorH()
    {
        return EncryptedPlayerPrefs.GetInt("TopingColorH", 0);
    }
    public void SetTopingColorH(int i)
    {
        EncryptedPlayerPrefs.SetInt("TopingColorH", i);
    }

    //追加食材購入状況
    public int GetTopingColorI()
    {
        return EncryptedPlayerPrefs.GetInt("TopingColorI", 0);
    }
    public void SetTopingColorI(int i)
    {
        EncryptedPlayerPrefs.SetInt("TopingColorI", i);
    }
    //--------------------------------
    //装飾材　ボックスの購入状況
    public int GetDecoBoxB()
    {
        // DecoBox keys run B to H, indexes 0 to 6 in ExDecoBoxPossible and SetDecoBox.
        return EncryptedPlayerPrefs.GetInt("DecoBoxB", 0);
    }
    public void SetDecoBoxB(int i)
    {
        EncryptedPlayerPrefs.SetInt("DecoBoxB", i);
    }
    //追加食材購入状況
    public int GetDecoBoxC()
    {
        return EncryptedPlayerPrefs.GetInt("DecoBoxC", 0);
    }
    public void SetDecoBoxC(int i)
    {
        EncryptedPlayerPrefs.SetInt("DecoBoxC", i);
    }
    //追加食材購入状況
    public int GetDecoBoxD()
    {
        return EncryptedPlayerPrefs.GetInt("DecoBoxD", 0);
    }
    public void SetDecoBoxD(int i)
    {
        EncryptedPlayerPrefs.SetInt("DecoBoxD", i);
    }
    //追加食材購入状況
    public int GetDecoBoxE()
    {
        return EncryptedPlayerPrefs.GetInt("DecoBoxE", 0);
    }
    public void SetDecoBoxE(int i)
    {
        EncryptedPlayerPrefs.SetInt("DecoBoxE", i);
    }
    //追加食材購入状況
    public int GetDecoBoxF()
    {
        return EncryptedPlayerPrefs.GetInt("DecoBoxF", 0);
    }
    public void SetDecoBoxF(int i)
    {
        EncryptedPlayerPrefs.SetInt("DecoBoxF", i);
    }
    //追加食材購入状況
    public int GetDecoBoxG()
    {
        return EncryptedPlayerPrefs.GetInt("DecoBoxG", 0);
    }
    public void SetDecoBoxG(int i)
    {
        EncryptedPlayerPrefs.SetInt("DecoBoxG", i);
    }
    //追加食材購入状況
    public int GetDecoBoxH()
    {
        return EncryptedPlayerPrefs.GetInt("DecoBoxH", 0);
    }
    public void SetDecoBoxH(int i)
    {
        EncryptedPlayerPrefs.SetInt("DecoBoxH", i);
    }
//--------------------------------
    //装飾材　パウダーの購入状況
    public int GetDecoPowderB()
    {
        // DecoPowder has only five keys, B to F, so its index methods accept just 0 to 4.
        return EncryptedPlayerPrefs.GetInt("DecoPowderB", 0);
    }
    public void SetDecoPowderB(int i)
    {
        EncryptedPlayerPrefs.SetInt("DecoPowderB", i);
    }
    //追加食材購入状況
    public int GetDecoPowderC()
    {
        return EncryptedPlayerPrefs.GetInt("DecoPowderC", 0);
    }
    public void SetDecoPowderC(int i)
    {
        EncryptedPlayerPrefs.SetInt("DecoPowderC", i);
    }
    //追加食材購入状況
    public int GetDecoPowderD()
    {
        return EncryptedPlayerPrefs.GetInt("DecoPowderD", 0);
    }
    public void SetDecoPowderD(int i)
    {
        EncryptedPlayerPrefs.SetInt("DecoPowderD", i);
    }
    //追加食材購入状況
    public int GetDecoPowderE()
    {
        return EncryptedPlayerPrefs.GetInt("DecoPowderE", 0);
    }
    public void SetDecoPowderE(int i)
    {
        EncryptedPlayerPrefs.SetInt("DecoPowderE", i);
    }
    //追加食材購入状況
    public int GetDecoPowderF()
    {
        return EncryptedPlayerPrefs.GetInt("DecoPowderF", 0);
    }
    public void SetDecoPowderF(int i)
    {
        EncryptedPlayerPrefs.SetInt("DecoPowderF", i);
    }

//-------------------------

    //食品試作で使用　現在チェックしているアイテムが
    //追加アイテムかどうか　1ならチェック中のアイテムは開放済みアイテム
    public int GetUnlockItem()
    {
        // Holds whatever int was last written; this class never resets it, so a value set for one
        // item stays until a caller overwrites it.
        return EncryptedPlayerPrefs.GetInt("UnlockItem", 0);
    }
    public void SetUnlockItem(int i)
    {
        EncryptedPlayerPrefs.SetInt("UnlockItem", i);
    }
    //-------------------------

    //広告状況の保存
    //AD
    public int GetAdsMode()
    {
        // The key string is "AdsSet", not the method name; changing that string would make values
        // saved under the old key read back as 0.
        return EncryptedPlayerPrefs.GetInt("AdsSet", 0);
    }
    public void SetAdsMode(int i)
    {
        EncryptedPlayerPrefs.SetInt("AdsSet", i);
    }
    //広告状況の保存
    public int GetParentMode()
    {
        // Key "Parent"; reads 0 until SetParentMode writes to it.
        return EncryptedPlayerPrefs.GetInt("Parent", 0);
    }
    public void SetParentMode(int i)
    {
        EncryptedPlayerPrefs.SetInt("Parent", i);
    }



    //追加食材が使用済みかどうか

    /// <summary>
    /// //追加食材の使用可能状況
    /// ///////////////////////////////////////////////////////////
    /// </summary>
    public bool ExFoodPossible(int i)
    {
        // Maps index 0 to 6 onto CurExFood0 to CurExFood6 and returns true only for a stored 1; a
        // stored 2 or -1 counts as not bought, and an index outside 0 to 6 matches no case and
        // returns false. Example: i = 3 reads CurExFood3, and if it holds 1 the result is true.
        switch (i)
        {
            case 0:
                if (GetCurExFood0() == 1)
                {
                    return true;
                }
                break;
            case 1:
                if (GetCurExFood1() == 1)
                {
                    return true;
                }
                break;
            case 2:
                if (GetCurExFood2() == 1)
                {
                    return true;
                }
                break;
            case 3:
                if (GetCurExFood3() == 1)
                {
                    return true;
                }
                break;
            case 4:
                if (GetCurExFood4() == 1)
                {
                    return true;
                }
                break;
            case 5:
                if (GetCurExFood5() == 1)
                {
                    return true;
                }
                break;
            case 6:
                if (GetCurExFood6() == 1)
                {
                    return true;
                }
                break;
  

        }
        return false;
    }
    //追加食材の購入
    public void SetExFood(int i)
    {
        // Writes 1 to the CurExFood key for index 0 to 6, so ExFoodPossible with the same index
        // then returns true; other indexes write nothing, and a repeat call just rewrites 1.
        switch (i)
        {
            case 0:
                SetCurExFood0(1);
                break;
            case 1:
                SetCurExFood1(1);
                break;
            case 2:
                SetCurExFood2(1);
                break;
            case 3:
                SetCurExFood3(1);
                break;
            case 4:
                SetCurExFood4(1);
                break;
            case 5:
                SetCurExFood5(1);
                break;
            case 6:
                SetCurExFood6(1);
                break;


            
        }
      }
    //追加食材の使用可能状況
    public bool ExFryShpaePossible()
    {
        // True only for a stored 1, matching the 1 that SetFryShapeOn writes.
        if (GetFryShape() == 1)
        {
            return true;
        }
        return false;
    }
    //追加食材の購入
    public void SetFryShapeOn()
    {
            // Same as SetFryShape(1); turning the flag back off takes SetFryShape with another
            // value.
            SetFryShape(1);
        
    }
    //------------------------------------
    /////////////////////////////////////
    //柄の追加
    //使用可能状況
    public bool ExPatternPossible(int i)
    {
        // Index 0 to 5 reads PatternB to PatternG, one letter ahead: i = 0 checks PatternB, i = 5
        // checks PatternG. Index 6 or above, or a negative one, returns false.
        switch (i)
        {
            case 0:
                if (GetPatternB() == 1)
                {
                    return true;
                }
                break;
            case 1:
                if (GetPatternC() == 1)
                {
                    return true;
                }
                break;
            case 2:
                if (GetPatternD() == 1)
                {
                    return true;
                }
                break;
            case 3:
                if (GetPatternE() == 1)
                {
                    return true;
                }
                break;
            case 4:
                if (GetPatternF() == 1)
                {
                    return true;
                }
                break;
            case 5:
                if (GetPatternG() == 1)
                {
                    return true;
                }
                break;
        }
        return false;
    }
    //ピッピング満は購入
    public void SetPattern(int i)
    {
        // Uses the same index-to-letter shift as ExPatternPossible, so SetPattern(k) makes
        // ExPatternPossible(k) true for k from 0 to 5; other values write nothing.
        switch (i)
        {
            case 0:
                SetPatternB(1);
                break;
            case 1:
                SetPatternC(1);
                break;
            case 2:
                SetPatternD(1);
                break;
            case 3:
                SetPatternE(1);
                break;
            case 4:
                SetPatternF(1);
                break;
            case 5:
                SetPatternG(1);
                break;
        }
    }
    /////////////////////////////////////
    //色の追加
    //使用可能状況
    public bool ExTopingColorPossible(int i)
    {
        // Two letters ahead of the index: i = 0 checks TopingColorC and i = 6 checks TopingColorI,
        // seven slots in all.
        switch (i)
        {
            case 0:
                if (GetTopingColorC() == 1)
                {
                    return true;
                }
                break;
            case 1:
                if (GetTopingColorD() == 1)
                {
                    return true;
                }
                break;
            case 2:
                if (GetTopingColorE() == 1)
                {
                    return true;
                }
                break;
            case 3:
                if (GetTopingColorF() == 1)
                {
                    return true;
                }
                break;
            case 4:
                if (GetTopingColorG() == 1)
                {
                    return true;
                }
                break;
            case 5:
                if (GetTopingColorH() == 1)
                {
                    return true;
                }
                break;
            case 6:
                if (GetTopingColorI() == 1)
                {
                    return true;
                }
                break;
        }
        return false;
    }
    //ピッピング満は購入
    public void SetTopingColor(int i)
    {
        // Uses the same C-to-I mapping as ExTopingColorPossible; the pair only agree while both
        // switches keep the same cases.
        switch (i)
        {
            case 0:
                SetTopingColorC(1);
                break;
            case 1:
                SetTopingColorD(1);
                break;
            case 2:
                SetTopingColorE(1);
                break;
            case 3:
                SetTopingColorF(1);
                break;
            case 4:
                SetTopingColorG(1);
                break;
            case 5:
                SetTopingColorH(1);
                break;
            case 6:
                SetTopingColorI(1);
                break;
        }
    }
    /////////////////////////////////////
    //ピッピングの追加
    //使用可能状況
    public bool ExPippingPossible(int i)
    {
        // Index 0 to 6 reads PippingB to PippingH; only a stored 1 counts.
        switch (i)
        {
            case 0:
                if (GetPippingB() == 1)
                {
                    return true;
                }
                break;
            case 1:
                if (GetPippingC() == 1)
                {
                    return true;
                }
                break;
            case 2:
                if (GetPippingD() == 1)
                {
                    return true;
                }
                break;
            case 3:
                if (GetPippingE() == 1)
                {
                    return true;
                }
                break;
            case 4:
                if (GetPippingF() == 1)
                {
                    return true;
                }
                break;
            case 5:
                if (GetPippingG() == 1)
                {
                    return true;
                }
                break;
            case 6:
                if (GetPippingH() == 1)
                {
                    return true;
                }
                break;
        }
        return false;
    }
    //ピッピング満は購入
    public void SetPipping(int i)
    {
        // Mirrors ExPippingPossible's mapping; index 7 or more writes nothing and raises no error.
        switch (i)
        {
            case 0:
                SetPippingB(1);
                break;
            case 1:
                SetPippingC(1);
                break;
            case 2:
                SetPippingD(1);
                break;
            case 3:
                SetPippingE(1);
                break;
            case 4:
                SetPippingF(1);
                break;
            case 5:
                SetPippingG(1);
                break;
            case 6:
                SetPippingH(1);
                break;
        }
    }
    /////////////////////////////
    //装飾材　ボックス の追加
    //使用可能状況
    public bool ExDecoBoxPossible(int i)
    {
        // Index 0 to 6 reads DecoBoxB to DecoBoxH, e.g. i = 2 checks DecoBoxD.
        switch (i)
        {
            case 0:
                if (GetDecoBoxB() == 1)
                {
                    return true;
                }
                break;
            case 1:
                if (GetDecoBoxC() == 1)
                {
                    return true;
                }
                break;
            case 2:
                if (GetDecoBoxD() == 1)
                {
                    return true;
                }
                break;
            case 3:
                if (GetDecoBoxE() == 1)
                {
                    return true;
                }
                break;
            case 4:
                if (GetDecoBoxF() == 1)
                {
                    return true;
                }
                break;
            case 5:
                if (GetDecoBoxG() == 1)
                {
                    return true;
                }
                break;
            case 6:
                if (GetDecoBoxH() == 1)
                {
                    return true;
                }
                break;
        }
        return false;
    }
    //ピッピング満は購入
    public void SetDecoBox(int i)
    {
        // Writes 1 to the DecoBox key under the same index mapping as ExDecoBoxPossible.
        switch (i)
        {
            case 0:
                SetDecoBoxB(1);
                break;
            case 1:
                SetDecoBoxC(1);
                break;
            case 2:
                SetDecoBoxD(1);
                break;
            case 3:
                SetDecoBoxE(1);
                break;
            case 4:
                SetDecoBoxF(1);
                break;
            case 5:
                SetDecoBoxG(1);
                break;
            case 6:
                SetDecoBoxH(1);
                break;
        }
    }
    /////////////////////////////
    //装飾材　パウダー　の追加
    //使用可能状況
    public bool ExDecoPowderPossible(int i)
    {
        // Only indexes 0 to 4 exist here, B to F; i = 5 or 6, valid for the other groups, returns
        // false.
        switch (i)
        {
            case 0:
                if (GetDecoPowderB() == 1)
                {
                    return true;
                }
                break;
            case 1:
                if (GetDecoPowderC() == 1)
                {
                    return true;
                }
                break;
            case 2:
                if (GetDecoPowderD() == 1)
                {
                    return true;
                }
                break;
            case 3:
                if (GetDecoPowderE() == 1)
                {
                    return true;
                }
                break;
            case 4:
                if (GetDecoPowderF() == 1)
                {
                    return true;
                }
                break;
        }
        return false;
    }
    //ピッピング満は購入
    public void SetDecoPowder(int i)
    {
        // Indexes 0 to 4 only; 5 or 6 match no case and write nothing.
        switch (i)
        {
            case 0:
                SetDecoPowderB(1);
                break;
            case 1:
                SetDecoPowderC(1);
                break;
            case 2:
                SetDecoPowderD(1);
                break;
            case 3:
                SetDecoPowderE(1);
                break;
            case 4:
                SetDecoPowderF(1);
                break;
        }
    }
    //--------------------------------------------
    //追加食材が使用済みかどうか
    //ついに完成
    public bool IsAllOpened()
    {
        // Checks CurExFood0 alone and treats any non-zero value as opened, unlike
        // ExFoodPossible(0), which needs exactly 1; CurExFood1 to 6 are not consulted.
        if (GetCurExFood0() == 0)
        {
            return false;
        }
        return true;
    }


   

    //追加食材の購入
    public void SetExFood()
    {
        // This parameterless overload touches only CurExFood0 and writes 1 just when it reads 0; a
        // stored 2 is left alone, so IsAllOpened returns true for it while ExFoodPossible(0)
        // returns false.
        if (GetCurExFood0() == 0)
        {
            SetCurExFood0(1);
        }
        
    }

    public void Init()
    {

    }

    //妹のコンテスト用作品ID保存
    public void SaveContestUId(string Uid)
    {
        // Appends to a 1-based list: reads the count, writes the UID at slot count+1, then stores
        // the new count. Example: ContestRange 2 stores the UID under "Contest3" and raises the
        // count to 3. The string is written before the count, and the same UID saved twice takes
        // two slots.
        int range = EncryptedPlayerPrefs.GetInt("ContestRange", 0);
        EncryptedPlayerPrefs.SetString("Contest" + (range+1).ToString(), Uid);
        EncryptedPlayerPrefs.SetInt("ContestRange", range+1);
        // Logs the key of the slot just written.
        Debug.Log("Contest"+ (range+1));

    }
    //妹のコンテスト用作品の採点のためのライク数保存
    public void SaveContestLike(int num,int likeNum)
    {
        // Keyed only by num; nothing here ties it to a Contest slot or checks it against
        // ContestRange, and a later call with the same num overwrites the earlier value.
        EncryptedPlayerPrefs.SetInt("ContestLike" + (num).ToString(), likeNum);
    }
    //妹のコンテスト用作品の採点のためのライク数取得
    public int GetContestLike(int num)
    {
    // Uses the GetInt overload without a default, so a never-saved num returns whatever
    // EncryptedPlayerPrefs gives for a missing key.
    return EncryptedPlayerPrefs.GetInt("ContestLike" + (num).ToString());
    }
    //妹のコンテスト用作品ID保存
    public int GetContestFullCount()
    {
        // Slots 1 through this count have been written by SaveContestUId; 0 means none.
        Debug.Log("Contest" + EncryptedPlayerPrefs.GetInt("ContestRange", 0));
        return EncryptedPlayerPrefs.GetInt("ContestRange", 0);
        
    }
    //妹のコンテスト用作品ID保存
    public string GetContestUid(int num)
    {
        // Valid num runs 1 to GetContestFullCount(); SaveContestUId never writes slot 0, so
        // "Contest0" is never filled by this class.
        return EncryptedPlayerPrefs.GetString("Contest" + (num).ToString());

    }
    //---------------------------------------------
}
