// Stand-in for Unity's engine: the Android Java bridge. This is not Android, so as in Unity off-device every use throws.
using System;

namespace UnityEngine {
	public delegate void AndroidJavaRunnable();

	public class AndroidJavaObject : IDisposable {
		public AndroidJavaObject(string className, params object[] args) { throw Fail(className); }
		internal AndroidJavaObject() { }
		internal static Exception Fail(string what) { return new Exception("AndroidJavaObject: Java (" + what + ") is only available on Android"); }
		public void Call(string methodName, params object[] args) { throw Fail(methodName); }
		public T Call<T>(string methodName, params object[] args) { throw Fail(methodName); }
		public void CallStatic(string methodName, params object[] args) { throw Fail(methodName); }
		public T CallStatic<T>(string methodName, params object[] args) { throw Fail(methodName); }
		public T Get<T>(string fieldName) { throw Fail(fieldName); }
		public void Set<T>(string fieldName, T val) { throw Fail(fieldName); }
		public T GetStatic<T>(string fieldName) { throw Fail(fieldName); }
		public void SetStatic<T>(string fieldName, T val) { throw Fail(fieldName); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) { throw Fail(className); }
	}
}
