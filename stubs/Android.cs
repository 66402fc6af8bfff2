// Stand-in for the Android activity that hosts the player (not rebuilt here): every Call prints the method and its arguments.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		/// <summary>
		/// This only prints the call, while Unity invokes the Java method.
		/// </summary>
		public void Call(string method, params object[] args) => Console.WriteLine("activity." + method + "(" + string.Join(", ", args) + ")");
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { }
		public T GetStatic<T>(string field) => (T)(object)new AndroidJavaObject();
	}
}
