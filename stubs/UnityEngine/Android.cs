// Stands in for the Unity engine (UnityEngine): the Java bridge. Calls go to the plain stand-in of
// the native SDK in stubs/Sdk/.
namespace UnityEngine
{
	public class AndroidJavaObject
	{
		protected readonly string m_className;
		public AndroidJavaObject(string className) { m_className = className; }
		public void CallStatic(string methodName, params object[] args) { Sdk.NativeSdk.Call(m_className, methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args) { return (T)Sdk.NativeSdk.Call(m_className, methodName, args); }
		public T GetStatic<T>(string fieldName) { return (T)Sdk.NativeSdk.GetStatic(m_className, fieldName); }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
