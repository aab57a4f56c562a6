// Stand-in for the Unity engine: the Android Java bridge. There is no Java VM on this player:
// calls into Java do nothing and answer default values (these branches run only on Android, see
// Host.Platform); the static calls made through AndroidJNI are kept in StandIn.AndroidLog, with
// their arguments, so a test can see them and answer a callback proxy as the SDK would.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
    public static class AndroidLog
    {
        /// <summary>One entry per AndroidJNI.CallStaticVoidMethod: "class.method" and its arguments.</summary>
        public static readonly List<(string method, object[] args)> Calls = new List<(string, object[])>();
        // What the IntPtr handles of FindClass, GetStaticMethodID and CreateJNIArgArray stand for.
        internal static readonly List<object> handles = new List<object> { null };
        internal static IntPtr Handle(object o) { lock (handles) { handles.Add(o); return (IntPtr)(handles.Count - 1); } }
        internal static object Of(IntPtr p) { lock (handles) return handles[(int)p]; }
    }
}

namespace UnityEngine
{
    /// <summary>A JNI argument value.</summary>
    public struct jvalue
    {
        public IntPtr l;
    }

    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }

        public T Get<T>(string fieldName) => default;

        public T GetStatic<T>(string fieldName) => default;

        public void Call(string methodName, params object[] args) { }

        public T Call<T>(string methodName, params object[] args) => default;

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    /// <summary>A C# object standing for a Java interface; Invoke calls the C# method of the same name.</summary>
    public class AndroidJavaProxy
    {
        public readonly AndroidJavaClass javaInterface;

        public AndroidJavaProxy(string javaInterface)
        {
            this.javaInterface = new AndroidJavaClass(javaInterface);
        }

        public virtual AndroidJavaObject Invoke(string methodName, object[] args)
        {
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return method.Invoke(this, args) as AndroidJavaObject;
        }
    }

    public static class AndroidJNI
    {
        public static IntPtr FindClass(string name) => StandIn.AndroidLog.Handle(name);

        public static IntPtr GetStaticMethodID(IntPtr clazz, string name, string sig) => StandIn.AndroidLog.Handle(StandIn.AndroidLog.Of(clazz) + "." + name);

        public static void CallStaticVoidMethod(IntPtr clazz, IntPtr methodID, jvalue[] args)
        {
            lock (StandIn.AndroidLog.Calls) StandIn.AndroidLog.Calls.Add(((string)StandIn.AndroidLog.Of(methodID), Array.ConvertAll(args, a => StandIn.AndroidLog.Of(a.l))));
        }
    }

    public static class AndroidJNIHelper
    {
        /// <summary>One value per argument, a handle that AndroidJNI's stand-in resolves back to the argument.</summary>
        public static jvalue[] CreateJNIArgArray(object[] args) => Array.ConvertAll(args, a => new jvalue { l = StandIn.AndroidLog.Handle(a) });
    }
}
