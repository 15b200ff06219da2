/*
 * Makes implementing types, constrained to themselves, restate hashing and both untyped and typed
 * equality.
 */
namespace Altatia.GUI.Graphics
{
	public interface ICacheable<T> where T : ICacheable<T>
	{

		int GetHashCode();

		bool Equals(object obj);

		bool Equals(T obj);

	}
}
