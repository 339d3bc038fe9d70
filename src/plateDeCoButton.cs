using UnityEngine;

/// <summary>
/// Kitchen button of the finished plate; its hint blinks while TrayToolButton asks for it.
/// </summary>
public class plateDeCoButton : MonoBehaviour
{
    public Renderer hint;

    // Alpha swings between 0 and 1 with sin(time * 10), the same rate as the tray hint.
    public void SetHintColor(float time)
    {
        SetHintAlpha(0.5f + 0.5f * Mathf.Sin(time * 10f));
    }

    public void SetHintColorOff()
    {
        SetHintAlpha(0f);
    }

    void SetHintAlpha(float alpha)
    {
        if (hint == null)
            return;
        Color color = hint.material.color;
        color.a = alpha;
        hint.material.color = color;
    }
}
