// The project's shared enums.

/// <summary>Phase of an MTouch. Begin is kept for the handlers that wait for it.</summary>
public enum MTouchState { Press, Hold, Release, Begin }

/// <summary>Cooking effect a tool applies to food (ApplyToolEffect).</summary>
public enum GiguHyogwa { FRYING, BOILING, BAKEING, DEEP_FRYING, MELTING }

/// <summary>Taste a spice shaker on the tray sprinkles.</summary>
public enum SpiceTaste { SALT, PEPPER, HOT_SAUCE, LEMON, SOY, KETCHUP, DRESSING }

/// <summary>The seasoning a food has too much of (EvaluateOverSpice).</summary>
public enum EumsikGop { SALTY, PEPPERY, HOT, SOUR, NONE }

/// <summary>Kind of a food blueprint, scored by the customer's evaluation.</summary>
public enum EumsikJongryu { CHOCOCAN, ALMONDCAN, CHOCOLATE, O_CHOCO, O_ALMOND }

/// <summary>The customer model JuingongBurugi loads.</summary>
public enum Character { JUDY, KKA, INO }

/// <summary>Layers touched objects sit on: NotUI outside a tool, Egongi inside one.</summary>
public enum TouchType { NotUI = 11, Egongi = 13 }
