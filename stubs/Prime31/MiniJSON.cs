// Stand-in for Prime31's MiniJSON (global MiniJSON class and its string extension): real JSON, Hashtable/ArrayList/double.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

public static class MiniJSON
{
	static string lastText;
	static int lastError;

	// Objects become Hashtable, arrays ArrayList, every number a double; null on a parse error.
	public static object jsonDecode(string json)
	{
		int at;
		object value = JsonText.Parse(json, false, out at);
		lastText = at < 0 ? null : json;
		lastError = at;
		return value;
	}

	public static string getLastErrorSnippet()
	{
		if (lastText == null)
			return string.Empty;
		int start = Math.Max(0, lastError - 10);
		return lastText.Substring(start, Math.Min(30, lastText.Length - start));
	}

	public static string jsonEncode(object value)
	{
		StringBuilder sb = new StringBuilder();
		JsonText.Write(sb, value);
		return sb.ToString();
	}
}

public static class MiniJsonExtensions
{
	public static Hashtable hashtableFromJson(this string json)
	{
		return MiniJSON.jsonDecode(json) as Hashtable;
	}
}

// The parser and writer behind both MiniJSON flavours (Prime31 here, Facebook.MiniJSON.Json).
internal sealed class JsonText
{
	sealed class Fail : Exception { }

	readonly string s;
	readonly bool generic;
	int i;

	JsonText(string text, bool genericTypes)
	{
		s = text;
		generic = genericTypes;
	}

	// generic: Dictionary<string,object>/List<object>/long|double, else Hashtable/ArrayList/double.
	// Trailing whitespace and NUL padding after the root value are ignored.
	public static object Parse(string text, bool genericTypes, out int errorIndex)
	{
		errorIndex = -1;
		if (text == null)
			return null;
		JsonText p = new JsonText(text, genericTypes);
		try {
			object value = p.Value();
			while (p.i < text.Length && (char.IsWhiteSpace(text[p.i]) || text[p.i] == '\0'))
				p.i++;
			if (p.i < text.Length)
				throw new Fail();
			return value;
		} catch (Fail) {
			errorIndex = p.i;
			return null;
		}
	}

	void Skip()
	{
		while (i < s.Length && (s[i] == ' ' || s[i] == '\t' || s[i] == '\n' || s[i] == '\r'))
			i++;
	}

	char Next()
	{
		Skip();
		if (i >= s.Length)
			throw new Fail();
		return s[i];
	}

	object Value()
	{
		char c = Next();
		switch (c) {
		case '{': return Obj();
		case '[': return Arr();
		case '"': return Str();
		case 't': return Word("true", true);
		case 'f': return Word("false", false);
		case 'n': return Word("null", null);
		}
		if (c == '-' || (c >= '0' && c <= '9'))
			return Num();
		throw new Fail();
	}

	object Word(string word, object value)
	{
		if (string.CompareOrdinal(s, i, word, 0, word.Length) != 0)
			throw new Fail();
		i += word.Length;
		return value;
	}

	object Obj()
	{
		IDictionary d = generic ? (IDictionary)new Dictionary<string, object>() : new Hashtable();
		i++;
		if (Next() == '}') {
			i++;
			return d;
		}
		while (true) {
			if (Next() != '"')
				throw new Fail();
			string key = Str();
			if (Next() != ':')
				throw new Fail();
			i++;
			d[key] = Value();
			char c = Next();
			i++;
			if (c == '}')
				return d;
			if (c != ',')
				throw new Fail();
		}
	}

	object Arr()
	{
		IList list = generic ? (IList)new List<object>() : new ArrayList();
		i++;
		if (Next() == ']') {
			i++;
			return list;
		}
		while (true) {
			list.Add(Value());
			char c = Next();
			i++;
			if (c == ']')
				return list;
			if (c != ',')
				throw new Fail();
		}
	}

	string Str()
	{
		StringBuilder sb = new StringBuilder();
		i++;
		while (true) {
			if (i >= s.Length)
				throw new Fail();
			char c = s[i++];
			if (c == '"')
				return sb.ToString();
			if (c != '\\') {
				sb.Append(c);
				continue;
			}
			if (i >= s.Length)
				throw new Fail();
			c = s[i++];
			switch (c) {
			case '"': case '\\': case '/': sb.Append(c); break;
			case 'b': sb.Append('\b'); break;
			case 'f': sb.Append('\f'); break;
			case 'n': sb.Append('\n'); break;
			case 'r': sb.Append('\r'); break;
			case 't': sb.Append('\t'); break;
			case 'u':
				int code;
				if (i + 4 > s.Length || !int.TryParse(s.Substring(i, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code))
					throw new Fail();
				sb.Append((char)code);
				i += 4;
				break;
			default:
				i--;
				throw new Fail();
			}
		}
	}

	object Num()
	{
		int start = i;
		bool integer = true;
		while (i < s.Length && "+-0123456789.eE".IndexOf(s[i]) >= 0) {
			if (s[i] == '.' || s[i] == 'e' || s[i] == 'E')
				integer = false;
			i++;
		}
		string t = s.Substring(start, i - start);
		long l;
		if (generic && integer && long.TryParse(t, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out l))
			return l;
		double d;
		if (!double.TryParse(t, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) {
			i = start;
			throw new Fail();
		}
		return d;
	}

	public static void Write(StringBuilder sb, object v)
	{
		if (v == null) {
			sb.Append("null");
		} else if (v is string || v is char || v is Enum) {
			Quote(sb, v.ToString());
		} else if (v is bool) {
			sb.Append((bool)v ? "true" : "false");
		} else if (v is double || v is float) {
			double d = Convert.ToDouble(v);
			if (double.IsNaN(d) || double.IsInfinity(d))
				sb.Append("null");
			else
				sb.Append(v is float ? ((float)v).ToString("R", CultureInfo.InvariantCulture) : d.ToString("R", CultureInfo.InvariantCulture));
		} else if (v is IConvertible && ((IConvertible)v).GetTypeCode() >= TypeCode.SByte && ((IConvertible)v).GetTypeCode() <= TypeCode.Decimal) {
			sb.Append(((IConvertible)v).ToString(CultureInfo.InvariantCulture));
		} else if (v is IDictionary) {
			IDictionary d = (IDictionary)v;
			sb.Append('{');
			bool first = true;
			foreach (DictionaryEntry e in d) {
				if (!first)
					sb.Append(',');
				first = false;
				Quote(sb, e.Key.ToString());
				sb.Append(':');
				Write(sb, e.Value);
			}
			sb.Append('}');
		} else if (v is IEnumerable) {
			sb.Append('[');
			bool first = true;
			foreach (object o in (IEnumerable)v) {
				if (!first)
					sb.Append(',');
				first = false;
				Write(sb, o);
			}
			sb.Append(']');
		} else {
			Quote(sb, v.ToString());
		}
	}

	static void Quote(StringBuilder sb, string str)
	{
		sb.Append('"');
		foreach (char c in str) {
			switch (c) {
			case '"': sb.Append("\\\""); break;
			case '\\': sb.Append("\\\\"); break;
			case '\b': sb.Append("\\b"); break;
			case '\f': sb.Append("\\f"); break;
			case '\n': sb.Append("\\n"); break;
			case '\r': sb.Append("\\r"); break;
			case '\t': sb.Append("\\t"); break;
			default:
				if (c < ' ' || c > '~')
					sb.Append("\\u").Append(((int)c).ToString("x4"));
				else
					sb.Append(c);
				break;
			}
		}
		sb.Append('"');
	}
}
