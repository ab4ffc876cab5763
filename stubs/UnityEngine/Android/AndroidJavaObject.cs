// Stand-in for Unity's AndroidJavaObject/AndroidJavaClass: calls go by reflection to the C# classes of stubs/Device.
using System;

namespace UnityEngine
{
	public delegate void AndroidJavaRunnable();

	public class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message, Exception inner = null) : base(message, inner)
		{
		}
	}

	public class AndroidJavaObject : IDisposable
	{
		// The C# object standing for the Java object (null for a class), and its C# class.
		internal object target;
		internal Type type;

		internal AndroidJavaObject()
		{
		}

		internal AndroidJavaObject(object target)
		{
			this.target = target;
			type = target.GetType();
		}

		public AndroidJavaObject(string className, params object[] args)
		{
			type = JavaBridge.FindClass(className);
			target = JavaBridge.Construct(type, args ?? new object[0]);
		}

		public void Call(string methodName, params object[] args)
		{
			JavaBridge.Invoke(type, target, methodName, args);
		}

		public T Call<T>(string methodName, params object[] args)
		{
			return JavaBridge.ToCSharp<T>(JavaBridge.Invoke(type, target, methodName, args));
		}

		public void CallStatic(string methodName, params object[] args)
		{
			JavaBridge.Invoke(type, null, methodName, args);
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			return JavaBridge.ToCSharp<T>(JavaBridge.Invoke(type, null, methodName, args));
		}

		public T Get<T>(string fieldName)
		{
			return JavaBridge.ToCSharp<T>(JavaBridge.GetField(type, target, fieldName));
		}

		public void Set<T>(string fieldName, T val)
		{
			JavaBridge.SetField(type, target, fieldName, val);
		}

		public T GetStatic<T>(string fieldName)
		{
			return JavaBridge.ToCSharp<T>(JavaBridge.GetField(type, null, fieldName));
		}

		public void SetStatic<T>(string fieldName, T val)
		{
			JavaBridge.SetField(type, null, fieldName, val);
		}

		// Only the reference is released in Unity; the object itself lives on, so calls made after
		// Dispose (a decode thread finishing its last read) still reach it.
		public void Dispose()
		{
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className)
		{
			type = JavaBridge.FindClass(className);
		}
	}
}
