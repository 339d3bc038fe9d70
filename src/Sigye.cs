/*
 * Drives an analog clock from the system time, turning the hour and minute arms about their local
 * Y axis. Each UpdateAngles starts a Tick coroutine that waits one second and calls it again.
 */
using UnityEngine;
using System.Collections;
using System;

public class Sigye : MonoBehaviour
{
    public Transform hoursArm;
    public Transform minutesArm;

    private float seconds;

    private void Start()
    {
        DateTime time = DateTime.Now;

        seconds = (float)time.Minute * 60 + time.Hour * 3600 + time.Second;

        UpdateAngles();
    }

    private void UpdateAngles()
    {
		DateTime time = DateTime.Now;

        seconds = (float)time.Minute * 60 + time.Hour * 3600 + time.Second;

        // Hours keep their fraction, so the hour arm moves smoothly, while minutes are floored to
        // whole steps. For example, 15:30:00 gives 55800 s, so hours go from 15.5 to 3.5 (105°)
        // and minutes are 30 (180°).
        float hours = seconds / 3600;
        float minutes = Mathf.Floor((float)((seconds / 60) % 60));

		if (hours > 12) {
			hours -= 12;
		}

        float hoursDeg = (float)(hours / 12 * 360);
        float minutesDeg = (float)(minutes / 60 * 360);

        Vector3 hoursLocalEA = hoursArm.localEulerAngles;
        Vector3 minutesLocalEA = minutesArm.localEulerAngles;

        hoursArm.localEulerAngles = new Vector3(hoursLocalEA.x, hoursDeg, hoursLocalEA.z);
        minutesArm.localEulerAngles = new Vector3(minutesLocalEA.x, minutesDeg, minutesLocalEA.z);
        StartCoroutine(Tick());
    }

    private IEnumerator Tick()
    {
        yield return new WaitForSeconds(1f);
        UpdateAngles();
        yield return null;
    }
}
