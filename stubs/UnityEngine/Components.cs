// Stand-in for the Unity engine (UnityEngine): Camera, colliders, audio and WWW over real HTTP.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public float depth, orthographicSize = 5f, nearClipPlane = 0.3f, farClipPlane = 1000f;
        public bool orthographic;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Rect rect = new Rect(0, 0, 1, 1);
        public static Camera main =>
            Engine.objects.ToArray().Where(g => !g.destroyed && g.tag == "MainCamera" && g.activeInHierarchy)
                  .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
        public static Camera mainCamera => main;

        // Orthographic, rotation ignored; screen pixel (0,0) is the bottom-left corner.
        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            var c = transform.position; float half = Screen.height / 2f;
            // The camera's viewport rect is ignored, so the mapping always spans the full screen,
            // unlike Unity, which maps through the camera's pixel rect.
            return new Vector3(c.x + (s.x - Screen.width / 2f) / half * orthographicSize, c.y + (s.y - half) / half * orthographicSize, c.z + s.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            var c = transform.position; float half = Screen.height / 2f;
            return new Vector3((w.x - c.x) / orthographicSize * half + Screen.width / 2f, (w.y - c.y) / orthographicSize * half + half, w.z - c.z);
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        public Vector3 center = Vector3.zero;
        // World-space AABB of the box's 8 corners.
        public override Bounds bounds
        {
            get
            {
                var e = size * 0.5f;
                var b = new Bounds(transform.TransformPoint(center - e), Vector3.zero);
                for (int i = 1; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(center + new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z)));
                return b;
            }
        }
    }

    public class AudioClip : Object
    {
        public float length { get; }
        internal AudioClip(byte[] wav)
        {
            int rate = wav.Length >= 32 ? BitConverter.ToInt32(wav, 28) : 0;
            length = rate > 0 ? (wav.Length - 44) / (float)rate : 0f;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        float playing = -1f;
        public bool isPlaying => playing >= 0 && clip != null && (loop || Time.time < playing + clip.length);
        public void Play()
        {
            // No sound is produced: Play only records the start time for isPlaying and reports the
            // clip on the console, unlike Unity, which plays the clip.
            if (clip == null) return;
            playing = Time.time;
            Host.Report("[audio] play " + clip.name + (loop ? " loop" : ""));
        }
        public void Stop()
        {
            if (playing < 0) return;
            playing = -1f;
            if (clip != null) Host.Report("[audio] stop " + clip.name);
        }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { if (clip != null) Host.Report("[audio] play " + clip.name); }
        /// <summary>
        /// The volume argument is ignored here, unlike Unity, which plays the clip at that volume.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) => PlayClipAtPoint(clip, position);
    }

    public sealed class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string name, string value) => fields.Add(new KeyValuePair<string, string>(name, value ?? ""));
        public void AddField(string name, int value) => AddField(name, value.ToString());
        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value))));
        public Dictionary<string, string> headers => new Dictionary<string, string> { ["Content-Type"] = "application/x-www-form-urlencoded" };
    }

    // Real HTTP on a background task; isDone once the reply (or the failure) is in.
    public sealed class WWW : IDisposable
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
        readonly Task task;
        public string url { get; }
        public byte[] bytes { get; private set; } = new byte[0];
        public string error { get; private set; }

        public WWW(string url) : this(url, (byte[])null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            task = Task.Run(async () =>
            {
                try
                {
                    var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                    if (postData != null)
                    {
                        req.Content = new ByteArrayContent(postData);
                        req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                    }
                    if (headers != null)
                        foreach (var h in headers)
                            if (h.Key != "Content-Type" || req.Content == null) req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                            else { req.Content.Headers.Remove(h.Key); req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value); }
                    using var resp = await http.SendAsync(req);
                    bytes = await resp.Content.ReadAsByteArrayAsync();
                    if (!resp.IsSuccessStatusCode) error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                }
                catch (Exception e) { error = e.InnerException?.Message ?? e.Message; }
            });
        }
        public bool isDone => task.IsCompleted;
        public string text => isDone ? Encoding.UTF8.GetString(bytes) : "";
        public Texture texture => new Texture(isDone ? bytes : null);
        public void Dispose() { }
    }
}
