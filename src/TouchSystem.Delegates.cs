public partial class TouchSystem
{
	/// <summary>Index of dg in touchDelegates, or -1 when it is not registered.</summary>
	private int GetIndexOfTouchDelegate( OnTouchDelegate dg)
	{
		for (int i = 0; i < touchDelegates.Count; i++)
		{
			if (touchDelegates[i].Delegate == dg) return i;
		}
		return -1;
	}
}
