/*
 * Extension methods that treat an enum value as an Int32 bit mask. Has tests that every bit of
 * value is set, Is tests equality, Add ORs bits in and Remove clears them. Each method unboxes
 * both operands to Int32, so enums with another underlying type fail the cast. When that happens,
 * Has and Is return false, while Add and Remove throw ArgumentException.
 */
using System;
using UnityEngine;
using Object = System.Object;

public static class EnumUtils
{
	public static bool Has<T> (this Enum type, T value)
	{
		try
		{
			Int32 valInt = (Int32)((Object)value);
			
			// Example: flags 0110 Has 0010 gives 0110 & 0010 = 0010, so true; a value of 0 is
			// always reported as present.
			return ((Int32)((Object)type) & valInt) == valInt;
		}
		catch
		{
			return false;
		}
	}

	public static bool Is<T> (this Enum type, T value)
	{
		try
		{
			Int32 valInt = (Int32)((Object)value);

			return (Int32)((Object)type) == valInt;
		}
		catch
		{
			return false;
		}
	}

	public static T Add<T> (this Enum type, T value)
	{
		try
		{
			return (T)((Object)(
				(Int32)((Object)type)	| 
				(Int32)((Object)value)));
		}
		catch (Exception ex)
		{
			throw new ArgumentException(
				string.Format(
					"Could not append value from enumerated type '{0}'.",
					typeof(T).Name
					), ex);
		}
	}

	public static T Remove<T> (this Enum type, T value)
	{
		try
		{
			return (T)((Object)(
				(Int32)((Object)type)	& ~
				(Int32)((Object)value) ));
		}
		catch (Exception ex)
		{
			throw new ArgumentException(
				string.Format(
					"Could not remove value from enumerated type '{0}'.",
					typeof(T).Name
					), ex);
		}
	}
}
