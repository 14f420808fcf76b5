// Stand-in for Unity's AndroidJavaObject and AndroidJavaClass (own code, written from the game's callers): no device, calls do nothing.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        internal string className { get; private set; }

        public void Call(string methodName, params object[] args) { }
        // An object-valued call gives a stand-in object, so chains (activity, package manager) go on; the
        // stand-in device has no other app installed, so a launch intent lookup gives null.
        public T Call<T>(string methodName, params object[] args)
        {
            if (typeof(T) == typeof(AndroidJavaObject) && methodName != "getLaunchIntentForPackage")
                return (T)(object)new AndroidJavaObject(methodName);
            return default(T);
        }
        public void CallStatic(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
        // The game's GCM plugin (jp.beldarel.lib.gcm.GcmManager) gives a stand-in registration id once asked.
        public T Get<T>(string fieldName)
        {
            if (typeof(T) == typeof(string) && fieldName == "mRegisterationId" && className.EndsWith(".GcmManager", StringComparison.Ordinal))
                return (T)(object)StandInRegistrationId;
            return default(T);
        }
        public const string StandInRegistrationId = "stand-in-gcm-registration-id";
        public void Set<T>(string fieldName, T val) { }
        public T GetStatic<T>(string fieldName)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(fieldName);   // e.g. UnityPlayer.currentActivity
            return default(T);
        }
        public void SetStatic<T>(string fieldName, T val) { }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
