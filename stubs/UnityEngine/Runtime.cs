// Stand-in for the Unity engine's runtime: time, input, saved preferences, logging, quitting, and
// Engine, the engine's own part that the start program calls to run frames. Not the engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    /// <summary>Runs frames of game time in Unity's order, calling the scripts' messages by name.</summary>
    public static class Engine
    {
        public const float FixedStep = 0.02f;
        static double fixedTime;

        /// <summary>
        /// One frame: Start once before a behaviour's first Update, FixedUpdate at a fixed step,
        /// Update, coroutines, LateUpdate. Only active objects get messages. Keys are down for
        /// this frame only.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            Time.frameCount++;
            Time.deltaTime = deltaTime;
            Time.timeAsDouble += deltaTime;
            List<MonoBehaviour> behaviours = Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.enabled).ToList();
            foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.started))
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            while (fixedTime + FixedStep <= Time.timeAsDouble + 1e-9)
            {
                fixedTime += FixedStep;
                behaviours.ForEach(b => CallIfLive(b, "FixedUpdate"));
            }
            behaviours.ForEach(b => CallIfLive(b, "Update"));
            behaviours.Where(Live).ToList().ForEach(b => b.ResumeCoroutines());
            behaviours.ForEach(b => CallIfLive(b, "LateUpdate"));
            Input.keysDown.Clear();
        }

        /// <summary>Empties the scene and sets time, input and quitting back to their start.</summary>
        public static void Reset()
        {
            GameObject.scene.Clear();
            Time.frameCount = 0;
            Time.timeAsDouble = fixedTime = 0;
            Input.keysDown.Clear();
            Input.touches = new Touch[0];
            Input.mouseButtonHeld = false;
            Application.quitRequested = false;
        }

        static bool Live(MonoBehaviour behaviour)
        {
            return behaviour.enabled && behaviour.gameObject.activeInHierarchy && GameObject.scene.Contains(behaviour.gameObject);
        }

        static void CallIfLive(MonoBehaviour behaviour, string methodName)
        {
            if (Live(behaviour))
            {
                Call(behaviour, methodName);
            }
        }

        /// <summary>Calls a method by name, private ones too, when the component has it.</summary>
        internal static void Call(Component target, string methodName, object value = null)
        {
            MethodInfo method = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static double timeAsDouble { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Application
    {
        /// <summary>Set by Quit; the start program ends when it sees it.</summary>
        public static bool quitRequested { get; internal set; }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            PlayerPrefs.Save();
            quitRequested = true;
        }
    }

    public static class Handheld
    {
        public static void Vibrate()
        {
        }
    }

    public enum KeyCode
    {
        A,
        S,
        D,
        Escape
    }

    public enum TouchPhase
    {
        Began,
        Ended
    }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 deltaPosition;
    }

    /// <summary>This frame's input, set by the start program before it runs the frame.</summary>
    public static class Input
    {
        public static Touch[] touches = new Touch[0];
        public static bool mouseButtonHeld;
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static int touchCount { get { return touches.Length; } }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && mouseButtonHeld;
        }

        /// <summary>The key is down during the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            keysDown.Add(key);
        }
    }

    /// <summary>Saved ints, written by Save to a plain text file in the working folder and read back at the next start.</summary>
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.txt";
        static readonly Dictionary<string, int> values = File.Exists(FileName)
            ? File.ReadAllLines(FileName).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key)
        {
            return values.TryGetValue(key, out int value) ? value : 0;
        }

        public static void SetInt(string key, int value)
        {
            values[key] = value;
        }

        public static void DeleteAll()
        {
            values.Clear();
        }

        public static void Save()
        {
            File.WriteAllLines(FileName, values.Select(p => p.Key + "\t" + p.Value));
        }
    }
}
