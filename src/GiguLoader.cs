using UnityEngine;
using System.Collections;

/// <summary>
/// Loads a tool scene on top of the kitchen and unloads it again. Loading "JuBang" means going
/// back to the kitchen: the open tool's scene is destroyed.
/// </summary>
public class GiguLoader : Singleton<GiguLoader>
{
    public delegate void GiguLoaderHandler();
    public event GiguLoaderHandler OnToolLoaded;
    public event GiguLoaderHandler OnToolDestroyed;

    // "JuBang" (kitchen), "SikDang" (dining room) or the name of the open tool scene.
    public string currentScene = "SikDang";
    // -1: the tool starts empty; else the index of the tray plate whose food the tool imports.
    public int autoFoodImport = -1;

    public void Load(string scene)
    {
        Load(scene, -1);
    }

    /// <summary>
    /// The scene changes on the next frame, as the engine loads scenes: a press handler that asks
    /// for it is still being dispatched, and the events add and remove touch handlers.
    /// </summary>
    public void Load(string scene, int autoFood)
    {
        StartCoroutine(LoadCo(scene, autoFood));
    }

    IEnumerator LoadCo(string scene, int autoFood)
    {
        yield return null;
        if (scene == "JuBang")
        {
            if (IsToolOpen())
            {
                DestroyTool();
                currentScene = "JuBang";
                if (Singleton<GuiJojulja>.Instance != null)
                {
                    Singleton<GuiJojulja>.Instance.HideBackBtn();
                    Singleton<GuiJojulja>.Instance.HideTrayBtn();
                }
                if (OnToolDestroyed != null)
                    OnToolDestroyed();
            }
            yield break;
        }

        // One tool at a time: an open one goes before the next is built.
        if (IsToolOpen())
            DestroyTool();

        autoFoodImport = autoFood;
        Application.LoadLevelAdditive(scene);
        currentScene = scene;
        if (Singleton<GuiJojulja>.Instance != null)
        {
            Singleton<GuiJojulja>.Instance.ShowBackBtn();
            Singleton<GuiJojulja>.Instance.ShowTrayBtn();
        }
        if (OnToolLoaded != null)
            OnToolLoaded();
    }

    bool IsToolOpen()
    {
        return currentScene != "JuBang" && currentScene != "SikDang";
    }

    /// <summary>
    /// Destroys the root object of the tool scene, the one above GiguJojulja. It is switched off
    /// first, so the tool's singletons are gone at once and not only at the end of the frame.
    /// </summary>
    void DestroyTool()
    {
        GiguJojulja tool = Singleton<GiguJojulja>.Instance;
        if (tool == null)
            return;
        Transform root = tool.transform;
        while (root.parent != null)
            root = root.parent;
        root.gameObject.SetActive(false);
        Destroy(root.gameObject);
    }
}
