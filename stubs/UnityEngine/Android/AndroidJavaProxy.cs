// Stand-in for Unity's AndroidJavaProxy: a C# object implementing a Java interface; Invoke calls its method of that name.
namespace UnityEngine
{
	public class AndroidJavaProxy
	{
		public readonly string javaInterface;

		public AndroidJavaProxy(string javaInterface)
		{
			this.javaInterface = javaInterface;
		}

		public virtual AndroidJavaObject Invoke(string methodName, object[] args)
		{
			object result = JavaBridge.Invoke(GetType(), this, methodName, args);
			return result == null ? null : result as AndroidJavaObject ?? new AndroidJavaObject(result);
		}
	}
}
