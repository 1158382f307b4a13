/*
 * Stand-in for the engine's bridge to Android Java objects (UnityEngine.AndroidJavaClass and
 * AndroidJavaObject). The player's current activity is the Google Fit plugin stand-in
 * (Standin.Trackers.GoogleFitActivity); calls reach its methods by name.
 */
using System;
using System.Reflection;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		readonly object target;

		internal AndroidJavaObject(object target) { this.target = target; }

		/// <summary>
		/// Always throws, whatever the class name, unlike Unity, which creates the Java object on
		/// an Android device.
		/// </summary>
		public AndroidJavaObject(string className, params object[] args)
		{
			throw new NotSupportedException("No Java class " + className + " on this device");
		}

		MethodInfo Method(string name)
		{
			MethodInfo m = target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public);
			if (m == null) throw new MissingMethodException(target.GetType().Name, name);
			return m;
		}

		public void Call(string methodName, params object[] args) { Method(methodName).Invoke(target, args); }

		public T Call<T>(string methodName, params object[] args) { return (T)Method(methodName).Invoke(target, args); }

		public T GetStatic<T>(string fieldName)
		{
			object value = target.GetType().GetProperty(fieldName, BindingFlags.Static | BindingFlags.Public).GetValue(null);
			return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(value) : (T)value;
		}

		/// <summary>
		/// Does nothing, whereas in Unity it frees the Java reference.
		/// </summary>
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(Lookup(className)) { }

		static object Lookup(string className)
		{
			if (className == "com.unity3d.player.UnityPlayer") return new Standin.Trackers.GoogleFitActivity.UnityPlayer();
			throw new NotSupportedException("No Java class " + className + " on this device");
		}
	}
}
