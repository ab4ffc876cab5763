/*
 * Converts loosely typed values into bool, numeric, string, byte array and enum results, turning
 * the usual conversion failures into defaults instead of exceptions. Each numeric method checks
 * null first, returns an exact boxed type match directly, parses strings with that type's
 * TryParse, and hands anything else to the value's IConvertible conversion. A failure yields
 * false, zero (or ToInt32's fallback), null or the enum default, so callers cannot tell a failed
 * conversion from a real zero. ToEnum builds on ToInt32.
 */
using System;

static class SafeConvert
{
    /// <summary>
    /// object 转 bool, 只要是 bool, string, int, double 之类的, 大原则上一定能转成 bool。如果意外无法转成 bool 视为 false。
    /// </summary>
    public static bool ToBool(object obj)
    {
        if (obj == null)
        {
            return false;
        }
        try
        {
            // Strings must read "true" or "false", ignoring case, so "1" or "yes" throws
            // FormatException and ends as false; numbers give true when non-zero.
            return Convert.ToBoolean(obj);
        }
        catch (FormatException) { }
        catch (InvalidCastException) { }
        return false;
    }


    /// <summary>
    /// object转int，如果是int直接返回，如果是字符串按int解析，解析失败返回fallback
    /// </summary>
    public static int ToInt32(object obj, int fallback = 0)
    {
        // fallback covers only null and unparsable strings; values sent through FromConvertible
        // give 0 on failure whatever fallback is.
        if (obj == null)
        {
            return fallback;
        }

        if (obj is int)
        {
            return (int)obj;
        }

        var str = obj as string;
        if (str != null)
        {
            int val;
            // Parsing accepts integer text only, so "3.5" or "1e3" fails and returns fallback
            // rather than a rounded value.
            if (int.TryParse(str, out val))
            {
                return val;
            }
            else
            {
                return fallback;
            }
        }

        // Fractional values round to nearest even, so 2.5 gives 2 and 3.5 gives 4; out-of-range
        // values give 0.
        return FromConvertible(obj, con => con.ToInt32(null));
    }

    /// <summary>
    /// The value's own IConvertible conversion; a failed or out-of-range one gives 0.
    /// </summary>
    static T FromConvertible<T>(object obj, Func<IConvertible, T> convert)
    {
        try
        {
            // Objects that do not implement IConvertible skip the delegate and also give
            // default(T); exception types other than the two caught here propagate.
            var con = obj as IConvertible;
            if (con != null)
            {
                return convert(con);
            }
        }
        catch (InvalidCastException) { }
        catch (OverflowException) { }
        return default(T);
    }

    /// <summary>
    /// The bare catch swallows every exception, so both null input and malformed Base64 return
    /// null, and callers must null-check the result.
    /// </summary>
    public static byte[] FromBase64String(string s)
    {
        try
        {
            return Convert.FromBase64String(s);
        }
        catch
        {
            return null;
        }
    }

    public static long ToLong(object obj)
    {
        if (obj == null)
        {
            return 0;
        }

        // Only a boxed long matches here; a boxed int falls through to the IConvertible step,
        // which widens it without loss.
        if (obj is long)
        {
            return (long)obj;
        }

        var str = obj as string;
        if (str != null)
        {
            long val;
            if (long.TryParse(str, out val))
            {
                return val;
            }
            else
            {
                return 0;
            }
        }
        // For example, a double 2.5 becomes 2 and true becomes 1.
        return FromConvertible(obj, con => con.ToInt64(null));
    }


    public static double ToDouble(object obj)
    {
        if (obj == null)
        {
            return 0;
        }

        if (obj is double)
        {
            return (double)obj;
        }

        var str = obj as string;
        if (str != null)
        {
            double val;
            // Parsing follows the current culture's decimal separator, so "1.5" can fail and
            // return 0 under a culture that uses a comma.
            if (double.TryParse(str, out val))
            {
                return val;
            }
            else
            {
                return 0;
            }
        }

        return FromConvertible(obj, con => con.ToDouble(null));
    }

    public static float ToFloat(object obj)
    {
        if (obj == null)
        {
            return 0;
        }

        if (obj is float)
        {
            return (float)obj;
        }

        // A double is narrowed directly, so values beyond float range become infinity rather than
        // 0.
        if (obj is double)
        {
            return Convert.ToSingle(obj);
        }

        var str = obj as string;
        if (str != null)
        {
            float val;
            if (float.TryParse(str, out val))
            {
                return val;
            }
            else
            {
                return 0;
            }
        }

        return FromConvertible(obj, con => con.ToSingle(null));
    }

    public static uint ToUInt32(object obj)
    {
        if (obj == null)
        {
            return 0;
        }

        // Only a boxed uint matches; a boxed int goes to the IConvertible step, where -1 overflows
        // and gives 0.
        if (obj is uint)
        {
            return (uint)obj;
        }

        var str = obj as string;
        if (str != null)
        {
            uint val;
            if (uint.TryParse(str, out val))
            {
                return val;
            }
            else
            {
                return 0;
            }
        }
        try
        {
            var con = obj as IConvertible;
            if (con != null)
            {
                return con.ToUInt32(null);
            }
        }
        catch (InvalidCastException) { }
        catch (OverflowException) { }

        return 0;
    }

    /// <summary>
    /// obj转string，obj为null时返回string.empty
    /// </summary>
    public static string ToString(object obj)
    {
        // Non-null values are formatted with the current culture, so a double 1.5 may read "1,5".
        return Convert.ToString(obj);
    }
    /// <summary>
    /// obj转枚举
    /// </summary>
    public static TEnum ToEnum<TEnum>(object obj)
    {
        // A member name such as "Red" does not parse and gives 0, while "2" or a boxed enum value
        // converts to its number.
        var i = ToInt32(obj);
        // Undefined numbers, such as 7 in an enum with members 0 to 3, give default(TEnum), the
        // zero value.
        if (Enum.IsDefined(typeof(TEnum), i))
        {
            return (TEnum)Enum.ToObject(typeof(TEnum), i);
        }
        else
        {
            return default(TEnum);
        }
    }
}
