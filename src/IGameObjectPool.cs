/// <summary>
/// What a pool does for its MonoPoolObject items: virtualizes one, or enables or disables it.
/// </summary>
internal interface IGameObjectPool
{
	void Virtualize(MonoPoolObject obj);
	void EnableObject(MonoPoolObject obj, bool enable);
}
