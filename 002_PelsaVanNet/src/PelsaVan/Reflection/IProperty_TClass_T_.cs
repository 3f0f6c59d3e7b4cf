namespace PelsaVan.Reflection
{
	/// <summary>
	/// Joins IPropertyClass&lt;TClass&gt;, IProperty&lt;T&gt; and IProperty without adding members.
	/// </summary>
	public interface IProperty<TClass, T> : IPropertyClass<TClass>, IProperty<T>, IProperty
	{
	}
}
