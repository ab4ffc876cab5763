using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Reflection;
using UnityEngine.Hosting;
using Xunit;

// The engine stand-in is one global state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts each test on a fresh engine with an empty data folder, on a thread that counts as the
/// game's main thread.
/// </summary>
public abstract class EngineTest : IDisposable
{
	// One folder for the whole run, since the game keeps paths in it from its first start on.
	protected static readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	protected EngineTest()
	{
		if (Directory.Exists(DataPath)) {
			Directory.Delete(DataPath, true);
		}
		Directory.CreateDirectory(DataPath);
		Engine.DataPath = DataPath;
		Engine.Reset();
		ResetGameStatics();
		Utils.IsMainThread = true;
	}

	/// <summary>
	/// The game keeps its state in statics and expects one boot per process, so each test starts
	/// from the statics' values as they were before any game code ran.
	/// </summary>
	static readonly Dictionary<FieldInfo, object> InitialStatics = new Dictionary<FieldInfo, object>();

	static EngineTest()
	{
		Engine.DataPath = DataPath;
		const BindingFlags statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		foreach (var type in typeof(Work).Assembly.GetTypes()) {
			if (type.ContainsGenericParameters) {
				continue;
			}
			RuntimeHelpers.RunClassConstructor(type.TypeHandle);
			foreach (var field in type.GetFields(statics)) {
				if (!field.IsLiteral && !field.IsInitOnly) {
					InitialStatics[field] = field.GetValue(null);
				}
			}
		}
	}

	protected static void ResetGameStatics()
	{
		foreach (var pair in InitialStatics) {
			pair.Key.SetValue(null, Fresh(pair.Value));
		}
	}

	/// <summary>
	/// Collections and the game's own objects are made anew from their initial contents; other
	/// values are shared as they were.
	/// </summary>
	static object Fresh(object value)
	{
		if (value is Array) {
			return ((Array)value).Clone();
		}
		if (value is ICollection) {
			return Activator.CreateInstance(value.GetType(), value);
		}
		if (value == null || value is Delegate || value.GetType().Assembly != typeof(Work).Assembly) {
			return value;
		}
		var copy = RuntimeHelpers.GetUninitializedObject(value.GetType());
		for (var type = value.GetType(); type != null; type = type.BaseType) {
			foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				field.SetValue(copy, Fresh(field.GetValue(value)));
			}
		}
		return copy;
	}

	protected static void Frames(int count)
	{
		for (var i = 0; i < count; i++) {
			Engine.Frame(1f / 60f);
		}
	}

	public virtual void Dispose()
	{
		Engine.Reset();
		try {
			Directory.Delete(DataPath, true);
		} catch (IOException) {
		}
	}
}
