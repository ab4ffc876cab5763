/// <summary>
/// A value that DoubleDictionary can find by either of its two keys.
/// </summary>
internal interface IDoubleKeyed<TKey1, TKey2>
{
	TKey1 FirstKey { get; }
	TKey2 SecondKey { get; }
}
