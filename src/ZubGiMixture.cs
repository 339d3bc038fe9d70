using UnityEngine;

/// <summary>
/// Batter container of the deep fryer, the mould lever and the moulds. StartFilling fills it with
/// the batter in instance; each StartEmptyFilling pours out one portion, and it is empty once
/// every portion is out. A scene can start it filled by setting isFilled.
/// </summary>
public class ZubGiMixture : MonoBehaviour
{
	[HideInInspector]
	public LiquidFoodInstance instance;
	public bool isFilled;
	// Pours a full container gives: four donuts in the fryer.
	public int Portions = 4;

	private int portionsLeft;
	private float curHeight;

	void Start()
	{
		curHeight = PortionsLeft() / (float)Portions;
	}

	void Update()
	{
		// The shown level moves to what is left at one full container per second.
		curHeight = Mathf.MoveTowards(curHeight, PortionsLeft() / (float)Portions, Time.deltaTime);
		Renderer rend = GetComponent<Renderer>();
		if (rend != null)
			rend.enabled = curHeight > 0.001f;
	}

	/// <summary>
	/// isFilled is the truth: a container marked filled from outside counts as full.
	/// </summary>
	private int PortionsLeft()
	{
		if (!isFilled)
			portionsLeft = 0;
		else if (portionsLeft == 0)
			portionsLeft = Portions;
		return portionsLeft;
	}

	public bool IsFilled()
	{
		return isFilled;
	}

	public void StartFilling()
	{
		isFilled = true;
		portionsLeft = Portions;
	}

	public void StartEmptyFilling()
	{
		if (PortionsLeft() > 0)
			portionsLeft--;
		isFilled = portionsLeft > 0;
	}
}
