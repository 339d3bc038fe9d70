/*
 * Gates a screen behind a four-digit year typed on an on-screen keypad. Start wires each key's
 * event to a handler. Digit keys fill the digits array through AddDigit and backspace removes
 * through RemoveLastDigit; each change rebuilds the cached digit text, which LateUpdate redraws
 * with a blinking caret. OK turns the entered digits into a number and accepts it when the current
 * year minus that number gives an age from 14 to 100. On success it closes the keypad, sets parent
 * mode 1 and shows the shop UI; otherwise a rejection animation plays.
 */
using UnityEngine;
using System;

public class ParentsLockKeypad : MonoBehaviour {

    public ParentsLockKeypadKey[] keypadKeys;
    public ParentsLockKeypadKey backKey;
    public ParentsLockKeypadKey okKey;
    public ParentsLockKeypadKey closeKey;
    public TextMesh fieldText;

    private char caretCharacter = '|';
    private string tabCharacter = "   ";
    private int[] digits = new int[4];
    /// <summary>
    /// pointerPosition counts the entered digits, from 0 up to the array length of 4; only digits
    /// below it are shown or parsed.
    /// </summary>
    private int pointerPosition = 0;
    private float caretPeriod = 0.5f;
    private float caretTimeStamp;
    private bool isCaretVisible;
    private string digitsText = string.Empty;


    private bool isLocked;

    private Animation anim;
    void Start() {
        anim = GetComponent<Animation>();
        foreach (ParentsLockKeypadKey key in this.keypadKeys) {
            key.OnKeyTouched += this.HandleOnKeyTouched;
        }
        this.backKey.OnBackspacePressed += this.HandleOnBackspacePressed;
        this.okKey.OnOkPressed += HandleOnApprovePressed;
        this.closeKey.OnClosePressed += HandleOnClosePressed;
    }


    void ShowLock() {
    }

    public void Lock() {
        this.ToggleLock(true);
    }

    public void Unlock() {
        this.ToggleLock(false);
    }

    private void ToggleLock(bool isLocked) {

        this.isLocked = isLocked;

    }

    private void HandleOnKeyTouched(int keyValue) {
        this.WriteInDigit(keyValue);
    }

    private void HandleOnBackspacePressed() {
        // isLocked, set through Lock and Unlock, blocks backspace and OK.
        if (this.isLocked) {
            return;
        }
        this.EraseLastDigit();
    }

    private void HandleOnApprovePressed() {
        if (this.isLocked) {
            return;
        }
        if (this.AssertDateCorrect(this.GetDate())) {
            Debug.Log("currentc");
            HandleOnClosePressed();
            LocalDataController.Instance.SetParentMode(1);
            Singleton<GuiJojulja>.Instance.ShowShopUI();
        } else {
            Debug.Log("no");
            anim.Play("parentsNoanim");
        }
    }

    private void HandleOnClosePressed() {
        this.gameObject.SetActive(false);

        Singleton<GuiJojulja>.Instance.shopButton.GetComponent<ShopButton>().buttonOn();

    }



    private void LateUpdate() {
        // The caret toggles once per caretPeriod, every 0.5 seconds. The field is redrawn only on
        // those toggles or when the digits change.
        if (Time.time - this.caretTimeStamp < this.caretPeriod) {
            return;
        }
        this.caretTimeStamp = Time.time;
        this.isCaretVisible = !this.isCaretVisible;
        this.UpdateFieldText();
    }

    private void UpdateFieldText() {
        string fieldContent = this.digitsText;
        if (this.isCaretVisible) {
            fieldContent += this.caretCharacter.ToString();
        }
        this.fieldText.text = fieldContent;
    }

    private void RefreshDigitsAndUpdateFieldText() {
        this.digitsText = this.ParseDigitsToString(this.digits, this.pointerPosition);
        this.UpdateFieldText();
    }

    public int GetDate() {
        return this.ParseDigitsToInt(this.digits, this.pointerPosition);
    }

    public void WriteInDigit(int digit) {
        this.AddDigit(digit);
        this.RefreshDigitsAndUpdateFieldText();
    }

    public void EraseLastDigit() {
        this.RemoveLastDigit();
        this.RefreshDigitsAndUpdateFieldText();
    }

    public void ResetDateField() {
        this.RemoveAllDigits();
        this.RefreshDigitsAndUpdateFieldText();
    }

    private bool AssertDateCorrect(int date) {
        // For example, entering the current year minus 20 gives age 20 and passes. A partial entry
        // such as 19 gives an age far above 100 and fails.
        int age = System.DateTime.Now.Year - date;
        return (age >= 14 && age <= 100);
    }

    private void AddDigit(int digit) {
        digit = Mathf.Clamp(digit, 0, 9);

        int dateDigitCount = this.digits.Length;
        // Once all four digits are entered, a further digit overwrites the last one instead of
        // being dropped.
        if (this.pointerPosition == dateDigitCount) {
            this.digits[dateDigitCount - 1] = digit;
        }
        else if (this.pointerPosition < dateDigitCount) {
            this.digits[this.pointerPosition] = digit;
            this.pointerPosition++;
        }
    }

    private void RemoveLastDigit() {
        if (this.pointerPosition <= 0) {
            return;
        }
        // The pointer moves back first and that slot is zeroed, so a later AddDigit writes into it
        // again.
        this.digits[--this.pointerPosition] = 0;
    }

    private void RemoveAllDigits() {
        for (int index = 0; index < this.digits.Length; index++) {
            this.digits[index] = 0;
        }
        this.pointerPosition = 0;
    }

    private string ParseDigitsToString(int[] digits, int pointerPosition) {
        string result = string.Empty;
        for (int index = 0; index < pointerPosition; index++) {
            // Digits are joined with three spaces, so 1, 2, 3 gives "1   2   3".
            result += (index == 0 ? string.Empty : this.tabCharacter) + digits[index];
        }
        return result;
    }

    private int ParseDigitsToInt(int[] digits, int pointerPosition) {
        int result = 0;
        // Each entered digit is weighted by 10 raised to its distance from the last entered digit.
        // For example, 1, 2, 3, 4 with pointer 4 gives 1000 + 200 + 30 + 4 = 1234; with pointer 2
        // only 1 and 2 count, giving 12.
        for (int i = pointerPosition - 1, j = 0; j <= i; j++) {
            int exponent = (int)Mathf.Pow(10, i - j);
            result += (exponent * digits[j]);
        }
        return result;
    }
}
