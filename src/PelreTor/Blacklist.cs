/*
 * Single-method check for whether a given User is in the list.
 */
namespace PelreTor
{
	public interface Blacklist
	{
		bool Contains(User user);
	}
}
