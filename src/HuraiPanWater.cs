using UnityEngine;

/// <summary>
/// Surface of a liquid poured into the frying pan. When the pan already holds a liquid, the new
/// one blends into it: SetFade fades this surface out and then hides it.
/// </summary>
public class HuraiPanWater : MonoBehaviour
{
	public float FadeDuration = 1f;

	private bool isFading;

	public void SetFade()
	{
		isFading = true;
	}

	void Update()
	{
		if (!isFading)
			return;
		Renderer rend = GetComponent<Renderer>();
		if (rend == null)
			return;
		Color c = rend.material.color;
		c.a = Mathf.Max(0f, c.a - Time.deltaTime / FadeDuration);
		rend.material.color = c;
		if (c.a <= 0f)
		{
			rend.enabled = false;
			isFading = false;
		}
	}
}
