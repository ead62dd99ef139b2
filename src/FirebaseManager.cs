/*
 * Keeps one persistent Firebase Analytics object. The first instance raises a stored play counter
 * and logs it, and later copies are destroyed. Start checks the SDK dependencies asynchronously.
 * Only when they are available does it enable collection, mark the object initialized and log a
 * login event. The Send methods log level and best-tile values as separate events.
 */
using Firebase;
using Firebase.Analytics;
using UnityEngine;

public class FirebaseManager : MonoBehaviour
{
    public static FirebaseManager Instance;
    
    protected bool firebaseInitialized = false;

    void Awake()
    {
        // Only the first instance raises the counter, so duplicates arriving with later scenes do
        // not count again.
        if (Instance == null)
        {
            Instance = this;
            GameHelper.Set(GameHelper.PlayerPrefTags.GamePlayCounter,
                GameHelper.GetInt(GameHelper.PlayerPrefTags.GamePlayCounter, 0) + 1);
            FirebaseAnalytics.LogEvent(
                "Game",
                "PlayedCounter",
                        GameHelper.GetInt(GameHelper.PlayerPrefTags.GamePlayCounter, 0)
                        );
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }

        DontDestroyOnLoad(this);
    }
    
    private DependencyStatus dependencyStatus = DependencyStatus.UnavailableOther;
        
    public virtual void Start(){
        // ContinueWith runs the callback when the check finishes, which may be off Unity's main
        // thread; both dependencyStatus and firebaseInitialized are set there.
        FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task => {
            dependencyStatus = task.Result;
            if (dependencyStatus == DependencyStatus.Available) {
                InitializeFirebase();
            } else {
                Debug.LogError(
                    "Could not resolve all Firebase dependencies: " + dependencyStatus);
            }
        });
    }

    private void InitializeFirebase() {
        FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);
        firebaseInitialized = true;
        
        FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventLogin);
    }
    
    public void SendLevelInformations(int levelId, int levelScore)
    {
        // Id and score are sent as two events with the same name, each carrying one parameter.
        FirebaseAnalytics.LogEvent(
            "Level",
            "LevelId",
            levelId
            );
        
        FirebaseAnalytics.LogEvent(
            "Level",
            "LevelScore",
            levelScore
            );
    }

    public void SendBestBoxInformations(int allGame)
    {
        FirebaseAnalytics.LogEvent(
            "Game",
            "BestAllGame",
            allGame
            );
    }
}
