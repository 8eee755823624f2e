using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads scenes behind a lasting overlay, hidden once the scene is up or, when asked to wait, once it calls DoneLoading.
/// </summary>
public class LoadingScreen : MonoBehaviour
{
    [SerializeField]
    private GameObject _overlay;

    private static LoadingScreen _inst;
    private static bool _loading;

    private void Awake()
    {
        if (_inst != null && _inst != this)
        {
            Destroy(gameObject);
            return;
        }
        _inst = this;
        DontDestroyOnLoad(gameObject);
        _overlay.SetActive(false);
    }

    public static void Load(int aScene, bool aWaitDone = false, Action aOnLoad = null)
    {
        _loading = true;
        ShowOverlay(true);
        SceneManager.LoadSceneAsync(aScene).completed += (AsyncOperation aOperation) =>
        {
            if (!aWaitDone)
            {
                DoneLoading();
            }
            if (aOnLoad != null)
            {
                aOnLoad();
            }
        };
    }

    public static void LoadActivity(int aScene)
    {
        Load(aScene, true);
    }

    public static void DoneLoading()
    {
        _loading = false;
        ShowOverlay(false);
    }

    // Keeps the overlay up while a scene is still filling itself in.
    public static void ForceUpdate()
    {
        ShowOverlay(_loading);
    }

    private static void ShowOverlay(bool aShow)
    {
        if (_inst != null)
        {
            _inst._overlay.SetActive(aShow);
        }
    }
}
