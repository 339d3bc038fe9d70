/// <summary>
/// Touch priority values for TouchSystem.AddTouchDelegate, where higher values run first; LAST is
/// never assigned, so it stays 0.
/// </summary>
public class TouchWoosun
{
    public static readonly int GUI = 10;
    public static readonly int FOOD = 1;
    public static readonly int GLASS = 2;
    public static readonly int SHELVES = 3;
    public static readonly int SHELVES_FOOD = 4;
    public static readonly int TRAY = 5;
    public static readonly int TRAY_ITEMS = 6;
    public static readonly int TOOL = 7;
    public static readonly int LAST;
}
