// Stand-in for JetBrains' [UsedImplicitly] annotation (global, as TerrainManager.cs uses it without a using).
using System;

[AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
public sealed class UsedImplicitlyAttribute : Attribute
{
}
