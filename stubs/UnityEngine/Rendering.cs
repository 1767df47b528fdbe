// Stand-in for Unity's renderers, camera, canvas, colliders, 2D collisions and AudioSource. They hold the
// values the scripts set and read; nothing is drawn or simulated. The camera maps screen x,y to world
// x,y (z kept), so screen points are world points.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided }
}

namespace UnityEngine
{
    public class Renderer : Component
    {
        static readonly List<string> sortingLayers = new List<string> { "Default" };
        string layerName = "Default";

        public bool enabled { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public string sortingLayerName { get => layerName; set => layerName = value ?? "Default"; }
        // Sorting layers get ids in the order their names are first used.
        public int sortingLayerID
        {
            get { int i = sortingLayers.IndexOf(layerName); if (i < 0) { sortingLayers.Add(layerName); i = sortingLayers.Count - 1; } return i; }
            set => layerName = value >= 0 && value < sortingLayers.Count ? sortingLayers[value] : "Default";
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class MeshRenderer : Renderer { }

    public sealed class Camera : Behaviour
    {
        static readonly List<Camera> cameras = new List<Camera>();
        public Camera() { cameras.Add(this); }
        // The first live camera tagged MainCamera, else the first live camera.
        public static Camera main
        {
            get
            {
                cameras.RemoveAll(c => !c);
                Camera first = null;
                foreach (var c in cameras)
                    if (c.enabled && c.gameObject.IsLive) { if (c.tag == "MainCamera") return c; first ??= c; }
                return first;
            }
        }
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
        public Vector3 WorldToScreenPoint(Vector3 position) => position;
    }

    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        float a = 1;
        public float alpha { get => a; set => a = Mathf.Clamp01(value); }
        public bool blocksRaycasts { get; set; } = true;
        public bool interactable { get; set; } = true;
    }

    public class Collider : Component { public bool enabled { get; set; } = true; }
    public class BoxCollider : Collider { }

    // Handed to OnCollisionEnter2D (the example sends it with GameObject.SendMessage).
    public class Collision2D { }

    public sealed class RectTransformUtility
    {
        // The point in the rect's local space (the inverse of its world placement); the camera maps
        // screen to world as identity.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            var world = cam != null ? cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z)) : new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        double playingUntil = -1;
        public AudioClip clip { get; set; }
        public bool mute { get; set; }
        // Stand-in only: the last clip started with Play or PlayOneShot (null allowed).
        public AudioClip lastPlayed { get; private set; }
        // Playing for the clip's length after Play (scaled clock).
        public bool isPlaying => clip != null && Time.timeAsDouble < playingUntil - 1e-6;
        public void Play() { lastPlayed = clip; playingUntil = clip == null ? -1 : Time.timeAsDouble + clip.length; }
        public void Stop() => playingUntil = -1;
        public void PlayOneShot(AudioClip clip) => lastPlayed = clip;
    }
}
