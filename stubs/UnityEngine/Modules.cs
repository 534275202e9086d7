// Stand-in for Unity's UI, event systems, analytics, scene management and events (UnityEngine.*):
// the members the game's scripts use. Nothing is drawn; analytics events are printed. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        /// <summary>
        /// rect assumes a centred pivot and takes sizeDelta as the full size; Unity's rect also
        /// depends on pivot and anchors.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y);
        /// <summary>
        /// anchoredPosition is just localPosition here, with anchors and pivot ignored, unlike
        /// Unity.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }

    public class Canvas : Behaviour
    {
        public float scaleFactor { get; set; } = 1f;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
        public int fontSize { get; set; } = 14;
    }

    public class Selectable : Behaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable { }

    public class CanvasScaler : Behaviour
    {
        public float matchWidthOrHeight { get; set; }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public class PointerEventData { }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        /// <summary>
        /// Always returns Ok after printing; Unity's CustomEvent sends the event and can return
        /// other results.
        /// </summary>
        public static AnalyticsResult CustomEvent(string aEventName, IDictionary<string, object> aEventData)
        {
            Debug.Log("Analytics: " + aEventName + " {" + string.Join(", ", aEventData.Select(lPair => lPair.Key + "=" + lPair.Value)) + "}");
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; }
        public Scene(string aName) { name = aName; }
    }

    public static class SceneManager
    {
        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Loads at the start of the next frame: every object not kept by DontDestroyOnLoad goes.</summary>
        public static void LoadScene(string aSceneName) => Host.LoadScene(aSceneName);
        public static AsyncOperation LoadSceneAsync(string aSceneName) => Host.LoadSceneAsync(aSceneName);
        public static Scene GetActiveScene() => new Scene(Host._activeScene);
        internal static void RaiseSceneLoaded(Scene aScene) => sceneLoaded?.Invoke(aScene, LoadSceneMode.Single);
    }
}
