/// <summary>
/// Texts for the code analysis suppressions on the pool classes.
/// </summary>
internal static class Constants
{
	public const string Unity = "Unity";
	public const string ComponentNeverUsed = "ComponentNeverUsed";
	public const string ConvertTypeUseGenericVersion = "ConvertTypeUseGenericVersion";
	public const string NonSerializedField = "NonSerializedField";
	public const string UnityCallbackVisibility = "UnityCallbackVisibility";

	/// <summary>
	/// Reason texts, kept as const strings so they can appear in attribute arguments, which must be
	/// compile-time constants.
	/// </summary>
	public static class Usage
	{
		public const string Inherits = "Used by the classes that inherit it.";
		public const string GenericConstraintErrorOtherwise = "The generic version breaks the generic constraint.";
		public const string OwnerPoolNoInspectorMavigation = "The owner pool is set by code, not in the inspector.";
		/// <summary>
		/// Unity finds message methods such as Awake by name, so a private one still runs.
		/// </summary>
		public const string RecyclingPoolObjectAwakeBehaviour = "Unity calls it whatever its visibility.";
	}
}
