/*
 * Generic pool with a paired Create and Destroy per item.
 */
namespace TalviNia
{
	public interface IPool<T>
	{
		T Create ();
		void Destroy (T t);
	}
}
