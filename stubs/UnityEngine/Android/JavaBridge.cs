// Stand-in for the JNI layer under Unity's AndroidJava* types: finds the C# class serving a Java class ([JavaClass] in stubs/Device) and converts values.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	internal static class JavaBridge
	{
		static readonly Lazy<Dictionary<string, Type>> classes = new Lazy<Dictionary<string, Type>>(() =>
			typeof(JavaBridge).Assembly.GetTypes()
				.Where(t => t.IsDefined(typeof(global::Device.JavaClassAttribute), false))
				.ToDictionary(t => t.GetCustomAttribute<global::Device.JavaClassAttribute>().Name));

		public static Type FindClass(string className)
		{
			Type type;
			if (!classes.Value.TryGetValue(className, out type))
				throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className + " (no class in stubs/Device serves it)");
			return type;
		}

		public static object Construct(Type type, object[] args)
		{
			foreach (var ctor in type.GetConstructors()) {
				object[] converted = ConvertArgs(ctor.GetParameters(), args);
				if (converted != null)
					return Run(() => ctor.Invoke(converted));
			}
			throw new AndroidJavaException("java.lang.NoSuchMethodError: " + Describe(type, type, "<init>") + " with " + args.Length + " such argument(s)");
		}

		public static object Invoke(Type type, object target, string name, object[] args)
		{
			args = args ?? new object[0];
			foreach (var method in type.GetMethods(Flags(target))) {
				if (method.Name != name)
					continue;
				object[] converted = ConvertArgs(method.GetParameters(), args);
				if (converted != null)
					return Run(() => method.Invoke(target, converted));
			}
			throw new AndroidJavaException("java.lang.NoSuchMethodError: " + Describe(type, target, name) + " with " + args.Length + " such argument(s)");
		}

		public static object GetField(Type type, object target, string name)
		{
			FieldInfo field = type.GetField(name, Flags(target));
			if (field != null)
				return field.GetValue(target);
			PropertyInfo property = type.GetProperty(name, Flags(target));
			if (property != null)
				return Run(() => property.GetValue(target));
			throw new AndroidJavaException("java.lang.NoSuchFieldError: " + Describe(type, target, name));
		}

		public static void SetField(Type type, object target, string name, object value)
		{
			FieldInfo field = type.GetField(name, Flags(target));
			PropertyInfo property = field == null ? type.GetProperty(name, Flags(target)) : null;
			Type fieldType = field != null ? field.FieldType : property != null ? property.PropertyType : null;
			object converted;
			if (fieldType == null || !TryConvert(value, fieldType, out converted))
				throw new AndroidJavaException("java.lang.NoSuchFieldError: " + Describe(type, target, name));
			if (field != null)
				field.SetValue(target, converted);
			else
				Run(() => { property.SetValue(target, converted); return null; });
		}

		// A return value as src asks for it: Java objects wrapped, primitives, strings and arrays converted.
		public static T ToCSharp<T>(object value)
		{
			object result;
			if (typeof(T) == typeof(string) && value != null && !(value is string) && !(value is AndroidJavaObject))
				return (T)(object)value.ToString();
			if (!TryConvert(value, typeof(T), out result))
				throw new AndroidJavaException("Cannot convert " + (value == null ? "null" : value.GetType().Name) + " to " + typeof(T).Name);
			return (T)result;
		}

		static bool TryConvert(object value, Type to, out object result)
		{
			result = null;
			if (to == typeof(AndroidJavaObject)) {
				result = value == null ? null : value as AndroidJavaObject ?? new AndroidJavaObject(value);
				return true;
			}
			var wrapper = value as AndroidJavaObject;
			if (wrapper != null)
				value = wrapper.target;
			if (value == null)
				return !to.IsValueType;
			if (to.IsInstanceOfType(value)) {
				result = value;
				return true;
			}
			if (to.IsPrimitive && value.GetType().IsPrimitive) {
				result = Convert.ChangeType(value, to, CultureInfo.InvariantCulture);
				return true;
			}
			var array = value as Array;
			if (to.IsArray && array != null) {
				Array converted = Array.CreateInstance(to.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) {
					object element;
					if (!TryConvert(array.GetValue(i), to.GetElementType(), out element))
						return false;
					converted.SetValue(element, i);
				}
				result = converted;
				return true;
			}
			return false;
		}

		static object[] ConvertArgs(ParameterInfo[] parameters, object[] args)
		{
			if (parameters.Length != args.Length)
				return null;
			var converted = new object[args.Length];
			for (int i = 0; i < args.Length; i++) {
				if (!TryConvert(args[i], parameters[i].ParameterType, out converted[i]))
					return null;
			}
			return converted;
		}

		// A Java exception thrown by the device surfaces as an AndroidJavaException, as in Unity.
		static object Run(Func<object> call)
		{
			try {
				return call();
			} catch (TargetInvocationException e) {
				if (e.InnerException is AndroidJavaException)
					ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw new AndroidJavaException(e.InnerException.GetType().FullName + ": " + e.InnerException.Message, e.InnerException);
			}
		}

		static BindingFlags Flags(object target)
		{
			return BindingFlags.Public | (target == null ? BindingFlags.Static : BindingFlags.Instance);
		}

		static string Describe(Type type, object target, string member)
		{
			var attribute = type.GetCustomAttribute<global::Device.JavaClassAttribute>();
			return (target == null ? "static " : "") + (attribute != null ? attribute.Name : type.Name) + "." + member;
		}
	}
}
