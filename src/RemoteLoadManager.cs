/*
 * Loads the game configuration once per run through a singleton kept across scenes. On Start it
 * requests a JSON document, and on success LoadData writes every value into PlayerPrefs through
 * GameHelper. On a network error or any exception while loading, DefaultLoadData fills in only the
 * keys still missing, so values from an earlier successful fetch survive. isLoaded becomes true
 * after either path.
 */
using Assets.RenlaroStudios.Scripts.Helpers;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class RemoteLoadManager : MonoBehaviour
{
  const string SERVICE_URL = "http://config.example/data/duple/duple.json";
  public static RemoteLoadManager Instance;
  public bool isLoaded = false;
  /// <summary>
  /// These fallback values are used only for keys that were never stored. The empty Levels string
  /// leads GameManager to generate its default level list.
  /// </summary>
  private struct DefaultRemoteConfig
  {
    public const int InterstitialAdTime = 200;
    public const string Levels = "";
    public const int NewBoxWaitTime = 60;
    public const int BombBoxWaitTime = 60;
    public const string BundleName = "com.example.puzzlegame";
    public const int BoxMerge1 = 20;
    public const int BoxMerge2 = 40;
    public const int BoxMerge3 = 60;
    public const int BoxMerge4 = 80;
  };

  private void Awake()
  {
    if (Instance == null)
    {
      Instance = this;
    }
    else if (Instance != this)
    {
      Destroy(this.gameObject);
    }

    DontDestroyOnLoad(this.gameObject);
  }

  void Start()
  {
    // The coroutine runs on this persistent object, so a scene change does not stop the request.
    StartCoroutine(Request());
  }

  IEnumerator Request()
  {
    using (UnityWebRequest webRequest = UnityWebRequest.Get(SERVICE_URL))
    {
      // Only isNetworkError is checked, so an HTTP error response still goes to LoadData. A body
      // that fails to parse there falls back to the defaults.
      yield return webRequest.SendWebRequest();

      if (!webRequest.isNetworkError)
      {
        try
        {
          LoadData(webRequest.downloadHandler.text);
        }
        catch (Exception)
        {
          // Any keys LoadData wrote before the exception are kept, and the defaults fill in the
          // rest.
          DefaultLoadData();
        }
      }
      else
      {
        DefaultLoadData();
      }
    }
  }

  private void LoadData(string json)
  {
    Game config = JsonUtility.FromJson<Game>(json);

    GameHelper.Set(GameHelper.PlayerPrefTags.InterstitialAdTime, config.InterstitialAdTime);
    GameHelper.Set(GameHelper.PlayerPrefTags.NewBoxWaitTime, config.NewBoxWaitTime);
    GameHelper.Set(GameHelper.PlayerPrefTags.BombBoxWaitTime, config.BombBoxWaitTime);
    GameHelper.Set(GameHelper.PlayerPrefTags.BundleName, config.BundleName);
    // The whole config is serialized again under the Levels key. GameManager.Levels parses it back
    // as a Game and reads only its Levels list.
    GameHelper.Set(GameHelper.PlayerPrefTags.Levels, JsonUtility.ToJson(config));    
    GameHelper.Set(GameHelper.PlayerPrefTags.BoxMerge1, config.BoxMerge1);
    GameHelper.Set(GameHelper.PlayerPrefTags.BoxMerge2, config.BoxMerge2);
    GameHelper.Set(GameHelper.PlayerPrefTags.BoxMerge3, config.BoxMerge3);
    GameHelper.Set(GameHelper.PlayerPrefTags.BoxMerge4, config.BoxMerge4);

    isLoaded = true;
  }

  private void DefaultLoadData()
  {
    if (!PlayerPrefs.HasKey(GameHelper.PlayerPrefTags.InterstitialAdTime.ToDescription()))
    {
      GameHelper.Set(GameHelper.PlayerPrefTags.InterstitialAdTime, DefaultRemoteConfig.InterstitialAdTime);
    }

    if (!PlayerPrefs.HasKey(GameHelper.PlayerPrefTags.NewBoxWaitTime.ToDescription()))
    {
      GameHelper.Set(GameHelper.PlayerPrefTags.NewBoxWaitTime, DefaultRemoteConfig.NewBoxWaitTime);
    }

    if (!PlayerPrefs.HasKey(GameHelper.PlayerPrefTags.BombBoxWaitTime.ToDescription()))
    {
      GameHelper.Set(GameHelper.PlayerPrefTags.BombBoxWaitTime, DefaultRemoteConfig.BombBoxWaitTime);
    }

    if (!PlayerPrefs.HasKey(GameHelper.PlayerPrefTags.BundleName.ToDescription()))
    {
      GameHelper.Set(GameHelper.PlayerPrefTags.BundleName, DefaultRemoteConfig.BundleName);
    }

    if (!PlayerPrefs.HasKey(GameHelper.PlayerPrefTags.Levels.ToDescription()))
    {
      // Stores an empty string, which GameManager.Levels treats the same as a missing key.
      GameHelper.Set(GameHelper.PlayerPrefTags.Levels, DefaultRemoteConfig.Levels);
    }
    
    if (!PlayerPrefs.HasKey(GameHelper.PlayerPrefTags.BoxMerge1.ToDescription()))
    {
      GameHelper.Set(GameHelper.PlayerPrefTags.BoxMerge1, DefaultRemoteConfig.BoxMerge1);
    }

    if (!PlayerPrefs.HasKey(GameHelper.PlayerPrefTags.BoxMerge2.ToDescription()))
    {
      GameHelper.Set(GameHelper.PlayerPrefTags.BoxMerge2, DefaultRemoteConfig.BoxMerge2);
    }

    if (!PlayerPrefs.HasKey(GameHelper.PlayerPrefTags.BoxMerge3.ToDescription()))
    {
      GameHelper.Set(GameHelper.PlayerPrefTags.BoxMerge3, DefaultRemoteConfig.BoxMerge3);
    }

    if (!PlayerPrefs.HasKey(GameHelper.PlayerPrefTags.BoxMerge4.ToDescription()))
    {
      GameHelper.Set(GameHelper.PlayerPrefTags.BoxMerge4, DefaultRemoteConfig.BoxMerge4);
    }

    isLoaded = true;
  }
}
