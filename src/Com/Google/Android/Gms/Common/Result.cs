/*
 * A result contract whose single member returns a Status object.
 */
namespace Com.Google.Android.Gms.Common {
	namespace Api {
		public interface Result {
			Com.Google.Android.Gms.Common.Api.Status getStatus ();
		}
	}
}
