/*
 * Declares a contract for objects that take on a given value.
 */
namespace PelsaVan.ComponentModel
{
    public interface IAssignable<in T>
    {
        void Assign(T value);
    }
}
