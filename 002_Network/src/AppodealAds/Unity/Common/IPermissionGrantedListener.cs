/*
 * Callbacks that receive an integer result for the storage-write and coarse-location permission
 * requests.
 */
namespace AppodealAds.Unity.Common
{
	public interface IPermissionGrantedListener
	{
		void writeExternalStorageResponse(int result);

		void accessCoarseLocationResponse(int result);
	}
}
