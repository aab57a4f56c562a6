// Stand-in for the Unity engine: the Android Java bridge. There is no Java VM on this player:
// calls into Java do nothing and answer default values (these branches run only on Android).
using System;
using System.Reflection;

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
        public static IntPtr FindClass(string name) => IntPtr.Zero;

        public static IntPtr GetStaticMethodID(IntPtr clazz, string name, string sig) => IntPtr.Zero;

        public static void CallStaticVoidMethod(IntPtr clazz, IntPtr methodID, jvalue[] args) { }
    }

    public static class AndroidJNIHelper
    {
        /// <summary>One value per argument; with no VM every Java reference stays null.</summary>
        public static jvalue[] CreateJNIArgArray(object[] args) => new jvalue[args.Length];
    }
}
