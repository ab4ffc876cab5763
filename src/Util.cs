/// <summary>
/// Holder of the shared list base that ToplistContainer names as Util.Container.
/// </summary>
internal static class Util
{
	/// <summary>
	/// The pooled list of Container.cs; the toplist names its grid style through ItemStyle.
	/// </summary>
	internal class Container : global::Container
	{
		/// <summary>
		/// Item layouts under their older names: fixed-position items lie side by side.
		/// </summary>
		protected static class ItemStyle
		{
			public const ContainerStyle FixedPosition = ContainerStyle.Horizontal;
		}
	}
}
