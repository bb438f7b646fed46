/*
 * Treats a user as blacklisted when their Id appears in the given array.
 */
using System.Linq;

namespace PelreTor
{
	public class IdBlacklist : Blacklist
	{
		private string[] _ids;

		public IdBlacklist(string[] ids)
		{
			this._ids = ids;
		}

		public bool Contains(User user)
		{
			return _ids.Contains(user.Id);
		}
	}
}
