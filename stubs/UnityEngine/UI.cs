// Stand-in for the game engine's UI, event system, scene manager and web requests (UnityEngine.UI,
// UnityEngine.EventSystems, UnityEngine.SceneManagement, UnityEngine.Networking): the members the
// game's scripts call, and the grid layout that the board's object carries in a scene.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;

        public float preferredHeight => sprite?.height ?? 0;
    }

    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Slider : Behaviour
    {
        public float value;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
    }

    public class LayoutElement : Behaviour
    {
        public float preferredWidth, preferredHeight, flexibleWidth, flexibleHeight;
    }

    /// <summary>Places its children in rows of constraintCount cells, left to right, top down.</summary>
    public class GridLayoutGroup : Behaviour
    {
        public Vector2 cellSize;
        public int constraintCount;

        internal void Arrange(Transform t)
        {
            var i = 0;
            foreach (var child in t.children.Cast<RectTransform>())
            {
                child.localPosition = new Vector3(i % constraintCount * cellSize.x, -(i / constraintCount) * cellSize.y);
                child.sizeDelta = cellSize;
                i++;
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler { void OnDrop(PointerEventData eventData); }
    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }

        public Vector2 position { get; set; }
        public GameObject pointerDrag { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }

        void OnEnable() => current = this;

        /// <summary>Every active object with an Image whose rect holds the point, topmost first.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) =>
            raycastResults.AddRange(Host.RaycastAll(eventData.position).Select(g => new RaycastResult { gameObject = g }));
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>At the end of the frame: the host's builder for that name makes the scene.</summary>
        public static void LoadScene(string sceneName) => Host.LoadScene(sceneName);
    }
}

namespace UnityEngine.Networking
{
    /// <summary>A GET over HttpClient, which honours the standard proxy setting (http_proxy).</summary>
    public class UnityWebRequest : IDisposable
    {
        readonly string url;

        UnityWebRequest(string url) => this.url = url;

        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        /// <summary>No reply at all: name not found, refused, timed out.</summary>
        public bool isNetworkError { get; private set; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri);

        public UnityWebRequestAsyncOperation SendWebRequest() => new UnityWebRequestAsyncOperation { task = Task.Run(Send) };

        async Task Send()
        {
            try
            {
                using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
                using var response = await client.GetAsync(url);
                downloadHandler.text = await response.Content.ReadAsStringAsync();
            }
            catch (Exception)
            {
                isNetworkError = true;
            }
        }

        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class DownloadHandler
    {
        public string text { get; internal set; }
    }
}
