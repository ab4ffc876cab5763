using System;
using System.Text;
using UnityEngine;

/// <summary>
/// PlayerPrefs extension class.
/// </summary>
public static class PlayerPrefsX
{
	/// <summary>
	/// Sets the vector 3.
	/// </summary>
	/// <returns><c>true</c>, if vector3 was set, <c>false</c> otherwise.</returns>
	/// <param name="key">Key.</param>
	/// <param name="vector">Vector.</param>
	public static bool SetVector3(string key, Vector3 vector){
		// Stored as a three-element float array under the key, so GetFloatArray on the same key
		// returns x, y, z in that order.
		return SetFloatArray(key, new float[] { vector.x, vector.y, vector.z });
	}
	
	/// <summary>
	/// Gets the vector 3.
	/// </summary>
	/// <returns>The vector 3.</returns>
	/// <param name="key">Key.</param>
	public static Vector3 GetVector3(string key){
		float[] temp = GetFloatArray(key);
		// A missing key or fewer than three stored values gives Vector3.zero instead of throwing.
		// Any values past the third are ignored.
		if (temp.Length < 3) return Vector3.zero;
		return new Vector3(temp[0], temp[1], temp[2]);
	}
	
	/// <summary>
	/// Sets the bool array.
	/// </summary>
	/// <returns><c>true</c>, if array was set, <c>false</c> otherwise.</returns>
	/// <param name="key">Key.</param>
	/// <param name="boolArray">Bool array.</param>
	public static bool SetBoolArray(string key, params bool[] boolArray){
		// An empty array is refused and nothing is written, so the key keeps its earlier value. A
		// null array passed explicitly throws here.
		if(boolArray.Length==0)
			return false;
		StringBuilder stringBuilder = new StringBuilder();
		// Every element but the last is followed by '|', so {true, false, true} is stored as
		// "True|False|True".
		for (int i = 0; i < boolArray.Length - 1; i++)
			stringBuilder.Append(boolArray[i]).Append("|");

		stringBuilder.Append(boolArray[boolArray.Length - 1]);

		try{
			// Any exception from storing, such as a full preference store, is returned as false
			// instead of propagating.
			PlayerPrefs.SetString(key, stringBuilder.ToString());
		}
		catch(Exception){
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Gets the bool array.
	/// </summary>
	/// <returns>The bool array.</returns>
	/// <param name="key">Key.</param>
	public static bool[] GetBoolArray(string key){
		if (PlayerPrefs.HasKey(key)){
			string[] stringArray = PlayerPrefs.GetString(key).Split('|');
			bool[] boolArray = new bool[stringArray.Length];
			for(int i = 0; i < stringArray.Length; i++)
				boolArray[i] = Convert.ToBoolean(stringArray[i]);
			return boolArray;
		}
		return new bool[0];
	}
	
	/// <summary>
	/// Gets the bool array.
	/// </summary>
	/// <returns>The bool array.</returns>
	/// <param name="key">Key.</param>
	/// <param name="defaultValue">Default value.</param>
	/// <param name="defaultSize">Default size.</param>
	public static bool[] GetBoolArray(string key, bool defaultValue, int defaultSize){
		// The defaults are used only when the key is absent. A stored array of another length is
		// returned as it is.
		if (PlayerPrefs.HasKey(key))
			return GetBoolArray(key);

		// A negative defaultSize throws OverflowException. Zero gives an empty array.
		bool[] defaultBoolArray = new bool[defaultSize];
		for(int i = 0; i < defaultSize; i++)
			defaultBoolArray[i] = defaultValue;
		return defaultBoolArray;
	}

	/// <summary>
	/// Sets the int array.
	/// </summary>
	/// <returns><c>true</c>, if array was set, <c>false</c> otherwise.</returns>
	/// <param name="key">Key.</param>
	/// <param name="intArray">Int array.</param>
	public static bool SetIntArray(string key, params int[] intArray){
		if(intArray.Length==0)
			return false;
		StringBuilder stringBuilder = new StringBuilder();
		for (int i = 0; i < intArray.Length - 1; i++)
			stringBuilder.Append(intArray[i]).Append("|");
		
		stringBuilder.Append(intArray[intArray.Length - 1]);
		
		try{
			PlayerPrefs.SetString(key, stringBuilder.ToString());
		}
		catch(Exception){
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Gets the int array.
	/// </summary>
	/// <returns>The int array.</returns>
	/// <param name="key">Key.</param>
	public static int[] GetIntArray(string key){
		if (PlayerPrefs.HasKey(key)){
			string[] stringArray = PlayerPrefs.GetString(key).Split('|');
			int[] intArray = new int[stringArray.Length];
			for(int i = 0; i < stringArray.Length; i++)
				intArray[i] = Convert.ToInt32(stringArray[i]);
			return intArray;
		}
		return new int[0];
	}
	
	/// <summary>
	/// Gets the int array.
	/// </summary>
	/// <returns>The int array.</returns>
	/// <param name="key">Key.</param>
	/// <param name="defaultValue">Default value.</param>
	/// <param name="defaultSize">Default size.</param>
	public static int[] GetIntArray(string key, int defaultValue, int defaultSize){
		if (PlayerPrefs.HasKey(key))
			return GetIntArray(key);
		
		int[] defaultIntArray = new int[defaultSize];
		for(int i = 0; i < defaultSize; i++)
			defaultIntArray[i] = defaultValue;
		return defaultIntArray;
	}

	/// <summary>
	/// Sets the float array.
	/// </summary>
	/// <returns><c>true</c>, if array was set, <c>false</c> otherwise.</returns>
	/// <param name="key">Key.</param>
	/// <param name="floatArray">Float array.</param>
	public static bool SetFloatArray(string key, params float[] floatArray){
		if(floatArray.Length==0)
			return false;
		StringBuilder stringBuilder = new StringBuilder();
		for (int i = 0; i < floatArray.Length - 1; i++)
			stringBuilder.Append(floatArray[i]).Append("|");
		
		stringBuilder.Append(floatArray[floatArray.Length - 1]);
		
		try{
			PlayerPrefs.SetString(key, stringBuilder.ToString());
		}
		catch(Exception){
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Gets the float array.
	/// </summary>
	/// <returns>The float array.</returns>
	/// <param name="key">Key.</param>
	public static float[] GetFloatArray(string key){
		if (PlayerPrefs.HasKey(key)){
			string[] stringArray = PlayerPrefs.GetString(key).Split('|');
			float[] floatArray = new float[stringArray.Length];
			for(int i = 0; i < stringArray.Length; i++)
				floatArray[i] = Convert.ToSingle(stringArray[i]);
			return floatArray;
		}
		return new float[0];
	}
	
	/// <summary>
	/// Gets the float array.
	/// </summary>
	/// <returns>The float array.</returns>
	/// <param name="key">Key.</param>
	/// <param name="defaultValue">Default value.</param>
	/// <param name="defaultSize">Default size.</param>
	public static float[] GetFloatArray(string key, float defaultValue, int defaultSize){
		if (PlayerPrefs.HasKey(key))
			return GetFloatArray(key);
		
		float[] defaultFloatArray = new float[defaultSize];
		for(int i = 0; i < defaultSize; i++)
			defaultFloatArray[i] = defaultValue;
		return defaultFloatArray;
	}

	/// <summary>
	/// Sets the double array.
	/// </summary>
	/// <returns><c>true</c>, if array was set, <c>false</c> otherwise.</returns>
	/// <param name="key">Key.</param>
	/// <param name="doubleArray">Double array.</param>
	public static bool SetDoubleArray(string key, params double[] doubleArray){
		if(doubleArray.Length==0)
			return false;
		StringBuilder stringBuilder = new StringBuilder();
		for (int i = 0; i < doubleArray.Length - 1; i++)
			stringBuilder.Append(doubleArray[i]).Append("|");
		
		stringBuilder.Append(doubleArray[doubleArray.Length - 1]);
		
		try{
			PlayerPrefs.SetString(key, stringBuilder.ToString());
		}
		catch(Exception){
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Gets the double array.
	/// </summary>
	/// <returns>The double array.</returns>
	/// <param name="key">Key.</param>
	public static double[] GetDoubleArray(string key){
		if (PlayerPrefs.HasKey(key)){
			string[] stringArray = PlayerPrefs.GetString(key).Split('|');
			double[] doubleArray = new double[stringArray.Length];
			for(int i = 0; i < stringArray.Length; i++)
				doubleArray[i] = Convert.ToDouble(stringArray[i]);
			return doubleArray;
		}
		return new double[0];
	}
	
	/// <summary>
	/// Gets the double array.
	/// </summary>
	/// <returns>The double array.</returns>
	/// <param name="key">Key.</param>
	/// <param name="defaultValue">Default value.</param>
	/// <param name="defaultSize">Default size.</param>
	public static double[] GetDoubleArray(string key, double defaultValue, int defaultSize){
		if (PlayerPrefs.HasKey(key))
			return GetDoubleArray(key);
		
		double[] defaultDoubleArray = new double[defaultSize];
		for(int i = 0; i < defaultSize; i++)
			defaultDoubleArray[i] = defaultValue;
		return defaultDoubleArray;
	}

	/// <summary>
	/// Sets the string array.
	/// </summary>
	/// <returns><c>true</c>, if array was set, <c>false</c> otherwise.</returns>
	/// <param name="key">Key.</param>
	/// <param name="separator">Separator.</param>
	/// <param name="stringArray">String array.</param>
	public static bool SetStringArray(string key, char separator, params string[] stringArray){
		if(stringArray.Length==0)
			return false;
		try{
			// Empty elements are kept. An element that contains the separator comes back as
			// several elements on read.
			PlayerPrefs.SetString(key, string.Join(separator.ToString(), stringArray));
		}
		catch(Exception){
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Sets the string array.
	/// </summary>
	/// <returns><c>true</c>, if array was set, <c>false</c> otherwise.</returns>
	/// <param name="key">Key.</param>
	/// <param name="stringArray">String array.</param>
	public static bool SetStringArray(string key, params string[] stringArray){
		// Newline is the default separator, and GetStringArray(key) splits on the same one.
		if(!SetStringArray(key, '\n', stringArray))
			return false;
		return true;
	}
	
	/// <summary>
	/// Gets the string array.
	/// </summary>
	/// <returns>The string array.</returns>
	/// <param name="key">Key.</param>
	/// <param name="separator">Separator.</param>
	public static string[] GetStringArray(string key, char separator){
		if (PlayerPrefs.HasKey(key))
			return PlayerPrefs.GetString(key).Split(separator);
		return new string[0];
	}
	
	/// <summary>
	/// Gets the string array.
	/// </summary>
	/// <returns>The string array.</returns>
	/// <param name="key">Key.</param>
	public static string[] GetStringArray(string key){
		if (PlayerPrefs.HasKey(key))
			return PlayerPrefs.GetString(key).Split('\n');
		return new string[0];
	}
	
	/// <summary>
	/// Gets the string array.
	/// </summary>
	/// <returns>The string array.</returns>
	/// <param name="key">Key.</param>
	/// <param name="separator">Separator.</param>
	/// <param name="defaultValue">Default value.</param>
	/// <param name="defaultSize">Default size.</param>
	public static string[] GetStringArray(string key, char separator, string defaultValue, int defaultSize){
		// When the key exists, defaultValue and defaultSize are ignored.
		if (PlayerPrefs.HasKey(key))
			return PlayerPrefs.GetString(key).Split(separator);
		
		string[] defaultStringArray = new string[defaultSize];
		for(int i = 0; i < defaultSize; i++)
			defaultStringArray[i] = defaultValue;
		return defaultStringArray;
	}
	
	/// <summary>
	/// Gets the string array.
	/// </summary>
	/// <returns>The string array.</returns>
	/// <param name="key">Key.</param>
	/// <param name="defaultValue">Default value.</param>
	/// <param name="defaultSize">Default size.</param>
	public static string[] GetStringArray(string key, string defaultValue, int defaultSize){
		return GetStringArray(key, '\n', defaultValue, defaultSize);
	}
}
