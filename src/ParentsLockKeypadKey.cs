/*
 * One key of the parents-lock keypad. It listens for GUI-layer touches and latches the first press
 * that hits its own collider, as seen through the GUI camera. It then raises one event for that
 * press, chosen by the flags in this order: delete, OK, close, and otherwise OnKeyTouched with
 * keyValue. The latched touch is dropped on release, so holding a finger down never fires a second
 * time.
 */
using UnityEngine;

public class ParentsLockKeypadKey : MonoBehaviour
{
    
    public delegate void ParentsLockKeypadKeyHandler( int keyValue );
    public event ParentsLockKeypadKeyHandler OnKeyTouched;
    
    public delegate void ParentsLockDateBackspaceHandler();
    public event ParentsLockDateBackspaceHandler OnBackspacePressed;
    
    public delegate void ParentsLockOkHandler();
    public event ParentsLockOkHandler OnOkPressed;
    
    public delegate void ParentsLockCloseHandler();
    public event ParentsLockCloseHandler OnClosePressed;
    
    /// <summary>
    /// Holds the one touch this key is following; while it is non-null, new presses are ignored.
    /// </summary>
    protected MTouch touch;
    
    private Collider col;
    
    public int keyValue;
    
    public bool isDelBtn;
    public bool isOkBtn;
    public bool isCloseBtn;

    public void Start()
    {
        Singleton<TouchSystem>.Instance.AddTouchDelegate( OnTouch, TouchWoosun.GUI );
        col = GetComponentInChildren<Collider>();
    }
    
    public void OnTouch( System.Collections.Generic.List< MTouch > touches )
    {
        // The touch system may still call this after the key has been destroyed.
        if( this == null || col == null )
            return;
        
        if( touch == null )
        {
            // The touch is latched even when the matching event has no subscribers. Because of
            // that, the early returns below still wait for a release before this key reacts again.
            touch = TouchSystem.FilterTouch( MTouchState.Press, TouchFilter );
            
            if( touch != null )
            {
                if( isDelBtn )
                {
                    if( OnBackspacePressed == null )
                        return;
                    
                    OnBackspacePressed();
                }
                else if( isOkBtn )
                {
                    if( OnOkPressed == null )
                        return;
                    
                    OnOkPressed();
                }
                else if( isCloseBtn )
                {
                    if( OnClosePressed == null )
                        return;
                    
                    OnClosePressed();
                }
                else
                {
                    if( OnKeyTouched == null )
                        return;
                    
                    OnKeyTouched( keyValue );
                }
            }
        }
        else if( touch.State == MTouchState.Release )
        {
            touch = null;
        }
    }
    
    protected bool TouchFilter( MTouch touch )
    {
        RaycastHit hit;
        // Only this key's own collider is tested, up to 1000 units along the ray, so overlapping
        // keys each decide for themselves.
        return col.Raycast( touch.ToRay( Singleton< GUICamera >.Instance.getCam() ), out hit, 1000f );
    }
}
