/*
 * A callback that receives one result, limited to types implementing the Result interface.
 */
namespace Com.Google.Android.Gms.Common {
	namespace Api {
		public interface ResultCallback<R> where R : Com.Google.Android.Gms.Common.Api.Result {
			void onResult (R arg_Result_1);
		}
	}
}
