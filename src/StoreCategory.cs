/// <summary>
/// The store's tabs, in their order: the value is the tab index.
/// </summary>
public enum StoreCategory
{
	Ship,
	Addon,
	Consumables,
	Crystal
}
