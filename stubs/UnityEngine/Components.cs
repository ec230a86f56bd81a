// Stand-in for the Unity engine (not Unity itself): cameras, canvases, renderers, particles, sound, UI, text and keys.
// Nothing is drawn or heard: each component keeps its state, and Show() says it as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float depth;
        public static Camera[] allCameras { get { return Engine.Live<Camera>().ToArray(); } }
        internal override string Show() { return "camera depth " + depth; }
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
        internal override string Show() { return worldCamera is null ? null : "canvas seen by " + worldCamera.name; }
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
        public bool interactable = true;
        public bool blocksRaycasts = true;
        internal override string Show() { return string.Format(CultureInfo.InvariantCulture, "alpha {0:F2} {1}", alpha, interactable ? "interactable" : "not interactable"); }
    }

    public class MeshRenderer : Behaviour
    {
        internal override string Show() { return enabled ? "shown" : "hidden"; }
    }

    public class Animator : Behaviour { }

    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position;
        }

        public int GetParticles(Particle[] particles)
        {
            // Unlike Unity, which fills only live particles and returns how many, this fills every
            // slot with the system's position and returns the array's length.
            for (int i = 0; i < particles.Length; i++) particles[i].position = transform.position;
            return particles.Length;
        }
        internal override string Show() { return "particles"; }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        internal AudioClip lastSound;
        internal bool isPlaying;

        public void Play() { isPlaying = clip != null; }
        public void PlayOneShot(AudioClip sound) { lastSound = sound; }
        internal override string Show() { return "playing " + (isPlaying ? clip.name : "nothing") + (lastSound is null ? "" : ", last sound " + lastSound.name); }
    }

    public class UnityEventBase
    {
        internal List<Delegate> listeners = new List<Delegate>();

        internal UnityEventBase Copy(Func<object, object> remap)
        {
            UnityEventBase copy = (UnityEventBase)MemberwiseClone();
            copy.listeners = listeners.Select(d => d.Target is null ? d : Delegate.CreateDelegate(d.GetType(), remap(d.Target), d.Method)).ToList();
            return copy;
        }
    }
}

namespace UnityEngine.UI
{
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(Action call) { listeners.Add(call); }
        public void Invoke() { foreach (Action call in listeners.ToList()) call(); }
    }

    public class UnityEvent<T> : UnityEventBase
    {
        public void AddListener(Action<T> call) { listeners.Add(call); }
        public void Invoke(T value) { foreach (Action<T> call in listeners.ToList()) call(value); }
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
        internal override string Show() { return interactable ? "button" : "button, not interactable"; }
    }

    public class Slider : Selectable
    {
        /// <summary>
        /// This is a plain field here: assigning it calls no listener and is not clamped, unlike
        /// Unity's Slider.value, which does both.
        /// </summary>
        public float value;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();
        internal override string Show() { return "slider " + value.ToString(CultureInfo.InvariantCulture); }
    }

    public class Toggle : Selectable
    {
        /// <summary>
        /// Likewise, assigning isOn calls no listener here, unlike Unity's Toggle.
        /// </summary>
        public bool isOn;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        internal override string Show() { return isOn ? "toggle on" : "toggle off"; }
    }

    public class Image : Behaviour
    {
        public float fillAmount = 1;
        internal override string Show() { return "fill " + fillAmount.ToString("F2", CultureInfo.InvariantCulture); }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text = "";
        internal override string Show() { return "text \"" + text.Replace("\n", " ") + "\""; }
    }
}

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// Only these keys exist here, unlike Unity's full Key list, so other names fail to parse.
    /// </summary>
    public enum Key { None, S, Digit1, Digit2, Digit3, Digit4, Digit5 }

    public class KeyControl
    {
        public bool wasPressedThisFrame { get; internal set; }
    }

    public class Keyboard
    {
        internal static Key pressed;
        public static Keyboard current { get; } = new Keyboard();
        public KeyControl this[Key key] { get { return new KeyControl { wasPressedThisFrame = key == pressed && key != Key.None }; } }
    }
}

namespace UnityEngine.Animations
{
    internal class Imported { } // Unit.cs imports this namespace and uses nothing of it
}
