/*
 * Extends IProperty with a TClass Instance that can be read and replaced.
 */
using PelsaVan.Text;

namespace PelsaVan.Reflection
{
	public interface IPropertyClass<TClass> : IProperty
	{
		TClass Instance { get; set; }
	}
}
