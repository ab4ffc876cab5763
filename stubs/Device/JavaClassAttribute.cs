// Names the Java class of the device that a C# class of stubs/Device serves to AndroidJavaObject/AndroidJavaClass.
using System;

namespace Device
{
	[AttributeUsage(AttributeTargets.Class)]
	public class JavaClassAttribute : Attribute
	{
		public readonly string Name;

		public JavaClassAttribute(string name)
		{
			Name = name;
		}
	}
}
