// Stand-in for UnityEngine.ScriptableObject (own code, written from the game's callers): a plain data object.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public ScriptableObject() { }

        public static ScriptableObject CreateInstance(string className)
        {
            foreach (Type t in typeof(ScriptableObject).Assembly.GetTypes())
            {
                if (t.Name == className && typeof(ScriptableObject).IsAssignableFrom(t) && !t.IsAbstract) return CreateInstance(t);
            }
            return null;
        }

        /// <summary>
        /// Only the constructor runs; Unity's CreateInstance also calls the new object's Awake and
        /// OnEnable.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject o = (ScriptableObject)Activator.CreateInstance(type, true);
            o.name = "";
            return o;
        }

        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
    }
}
