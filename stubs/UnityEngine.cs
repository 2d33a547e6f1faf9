// Stand-in for the Unity engine: objects, components and the few engine calls RRRCore makes. Nothing is rendered or played.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static implicit operator bool(Object obj) => obj != null && !obj.destroyed;

        /// <summary>A destroyed component leaves its GameObject.</summary>
        public static void Destroy(Object obj)
        {
            // Only a component is handled, and at once, and it is not marked destroyed, so it
            // still tests true. A GameObject passed here stays. Unity destroys either kind at the
            // end of the frame, and it then tests false.
            if (obj is Component component)
                component.gameObject.components.Remove(component);
        }

        /// <summary>Copies a GameObject and its components field by field: plain data is deep-copied, references to other Unity objects are kept.</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            // Runs no Awake on the clone's components and copies private fields too. Unity calls
            // Awake on an active clone and copies only serialized fields.
            T clone = (T)Copy(original, original as GameObject, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
            clone.name = original.name + "(Clone)";
            if (clone is GameObject gameObject) GameObject.sceneObjects.Add(gameObject);
            return clone;
        }

        private static object Copy(object value, GameObject root, Dictionary<object, object> copies)
        {
            if (value == null || value is string || value is Type || value.GetType().IsPrimitive || value.GetType().IsEnum)
                return value;
            if (copies.TryGetValue(value, out object done))
                return done;
            if (value is Object obj && obj != root && !(obj is Component component && component.gameObject == root))
                return value;

            object copy = value is Array array ? array.Clone() : MemberwiseCloneMethod.Invoke(value, null);
            copies[value] = copy;
            if (copy is Array copyArray)
            {
                for (int i = 0; i < copyArray.Length; i++)
                    copyArray.SetValue(Copy(copyArray.GetValue(i), root, copies), i);
                return copy;
            }
            for (Type type = value.GetType(); type != null; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    field.SetValue(copy, Copy(field.GetValue(copy), root, copies));
            }
            return copy;
        }

        private static readonly MethodInfo MemberwiseCloneMethod = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
    }

    public class GameObject : Object
    {
        internal static List<GameObject> sceneObjects = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        private bool active = true;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            sceneObjects.Add(this);
        }

        /// <summary>Adds a component and, on an active GameObject, runs its Awake as the engine does.</summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            if (active)
                Awake(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Only this object's own components are returned. Unity also searches the child objects.
        /// </summary>
        public T[] GetComponentsInChildren<T>() => components.OfType<T>().ToArray();

        /// <summary>Activating an inactive GameObject runs its components' Awake.</summary>
        public void SetActive(bool value)
        {
            // Awake runs on every change from inactive to active. Unity runs it only once per
            // component.
            bool wakes = value && !active;
            active = value;
            if (wakes)
                components.ToList().ForEach(Awake);
        }

        private static void Awake(Component component) =>
            component.GetType().GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public struct Vector3
    {
        public float x, y, z;
    }

    public class Texture2D : Object
    {
        public int width, height;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public static class ImageConversion
    {
        private static readonly byte[] PngSignature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        /// <summary>Takes the width and height from a PNG's header; false for data that is no PNG.</summary>
        public static bool LoadImage(Texture2D tex, byte[] data)
        {
            if (data.Length < 24 || !data.Take(8).SequenceEqual(PngSignature))
                return false;
            // Only the size is read, and only from a PNG. Unity decodes the pixels and also
            // accepts JPG.
            tex.width = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(16));
            tex.height = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(20));
            return true;
        }
    }

    public class AudioSource : Behaviour
    {
        public Audio.AudioMixerGroup outputAudioMixerGroup;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        private static Scene activeScene;

        public static Scene GetActiveScene() => activeScene;

        /// <summary>Destroys the objects of the scene before, with their components, as a scene load does.</summary>
        public static void LoadScene(string sceneName)
        {
            foreach (GameObject gameObject in GameObject.sceneObjects)
                foreach (Object obj in gameObject.components.Prepend<Object>(gameObject)) obj.destroyed = true;
            GameObject.sceneObjects.Clear();
            activeScene = new Scene { name = sceneName };
        }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field)]
    public class FormerlySerializedAsAttribute : Attribute
    {
    }
}
