using System;
using UnityEngine;

public class DataJaryo : Singleton<DataJaryo>
{
	private System.DateTime currentDate;

	private System.DateTime oldDate;

	public bool isStarving = false;

	public void CalcOpenTime()
	{ 
		currentDate = System.DateTime.Now;

		// If no date is saved yet, the default is now, which gives a difference of zero and means
		// not starving.
		long temp = Convert.ToInt64(PlayerPrefs.GetString("sysString", System.DateTime.Now.ToBinary().ToString()));

		//Convert the old time from binary to a DataTime varia
		System.DateTime oldDate = System.DateTime.FromBinary(temp);
		print("oldDate: " + oldDate);

		//Use the Subtract method and store the result in a timespan variable
		System.TimeSpan difference = currentDate.Subtract(oldDate);

		print("Difference: " + difference);

		// Days counts only whole days, so 47 hours still reads as 1 day.
		if (difference.Days >= 2)
		{
			isStarving = true;
		}
		else
		{
			isStarving = false;
		}
	}

	/// <summary>
	/// Stored as the ToBinary value written out as a string, so CalcOpenTime can parse it with
	/// Convert.ToInt64.
	/// </summary>
	public void SaveLastTime()
	{
		//Save last time
		PlayerPrefs.SetString("sysString", System.DateTime.Now.ToBinary().ToString());
		print("Saving this date to prefs: " + System.DateTime.Now);

	}

	public void OnApplicationQuit()
	{
		//Save the current sys date-time as a string in the key sysString
		PlayerPrefs.SetString("sysString", System.DateTime.Now.ToBinary().ToString());
		print("Saving this date to prefs: " + System.DateTime.Now);
	}
}
