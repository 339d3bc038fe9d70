/*
 * Holds sound references assigned in the inspector, reached through
 * Singleton<AlvafenSoriJungsim>.Instance and grouped by kitchen station. Nothing here plays, loads
 * or checks them: callers use the fields directly, so an unassigned field is simply null.
 */
using UnityEngine;

public class AlvafenSoriJungsim : Singleton<AlvafenSoriJungsim> 
{
    /* 일반 */
    public SoriHyogwa Start;
    /// <summary>
    /// Start above is an ordinary field, not Unity's Start message, because Unity only calls
    /// methods by that name.
    /// </summary>
    public SoriHyogwa FoodHit;
    public SoriHyogwa FoodSelectPop;
    public SoriHyogwa FoodLongPress;
    public SoriHyogwa LqdFoodPouring;
    public SoriHyogwa BackButton;
    public SoriHyogwa MoveToJubangButton;
    public SoriHyogwa ToolBackButton;
    public SoriHyogwa TrayOpen;
    public SoriHyogwa TrayClose;
    public SoriHyogwa PickupFoodFromTrayPlate;
    public SoriHyogwa PutDownFood;
    public SoriHyogwa PutDownTrayItem;
    public SoriHyogwa TrashFood;
    public SoriHyogwa FridgeClose;
    public SoriHyogwa FridgeOpen;
    public SoriHyogwa FridgePutBackFood;
    public SoriHyogwa JuicerOpenLid;
    public SoriHyogwa JuicerCloseLid;
    public SoriHyogwa Button;
    public SoriHyogwa PuffEffect;
    
    public SoriHyogwa FlowLiquid;
    
    /* Jewsergi */
    public SoriHyogwa JewsergiOn;
    /// <summary>
    /// Fields named with Loop, plus decoShaking, refriCooling and refriShaking, are typed
    /// SoriBanbok; every other field is SoriHyogwa.
    /// </summary>
    public SoriBanbok JewsergiLoop;
    public SoriHyogwa JewsergiOff;
     
    /* pepperTool */
    public SoriBanbok JungSugiLoop;
    
    /* DeepFryer */
    public SoriBanbok DeepFryingLoop;
    public SoriBanbok DeepFryingFoodLoop;
    public SoriHyogwa TouchDeepFryerBasket;
    public SoriBanbok DeepFryerMotorIngLoop;
    public SoriHyogwa ReleaseJoystick;
    public SoriHyogwa DeepFryerButtonClick;
    
    /* GigaJubang */
    public SoriHyogwa PlateTouch;
    /// <summary>
    /// There is one drop sound per tool type, kept apart from the generic PutDownFood and
    /// PutDownTrayItem sounds.
    /// </summary>
    public SoriHyogwa PlateOnGigu;
    public SoriHyogwa DropDoma;
    public SoriHyogwa DropHurai;
    public SoriHyogwa DropJewsergi;
    public SoriHyogwa DropObeun;
    public SoriHyogwa DropNambi;
    public SoriHyogwa DropTuigimgi;
    public SoriHyogwa CameraShot;
    
    /* Doma */
    public SoriHyogwa flourFalling;
    public SoriHyogwa eggBroke;
    public SoriHyogwa fallMixtureTul;
    public SoriHyogwa fallMixtureTulDown;
    public SoriHyogwa dough;
    public SoriHyogwa lever;
    public SoriHyogwa pipping;
	public SoriBanbok decoShaking;
    
    /* Galmaeng */
    public SoriHyogwa glazerLever;
    public SoriHyogwa glazerGlazing;
    public SoriHyogwa glazerFulling;
    /// <summary>
    /// glazerGlazing and glazerGlazingLoop are distinct fields of different types, so a caller
    /// chooses the one-shot or the loop.
    /// </summary>
    public SoriBanbok glazerGlazingLoop;
    public SoriHyogwa glazerPressure;
    public SoriHyogwa glazerLiquid;
    public SoriHyogwa candyFalling;
    
    /* Refrigerator */
    public SoriBanbok refriCooling;
    public SoriHyogwa refriFinished;
    public SoriBanbok refriShaking;
    /// <summary>
    /// shakingAlert is separate from the refriShaking loop, so the two can be assigned
    /// independently.
    /// </summary>
    public SoriHyogwa shakingAlert;
}
