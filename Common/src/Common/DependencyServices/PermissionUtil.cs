/*
 * Static wrappers that resolve the platform ICheckPermissionService from DependencyService and
 * forward permission checks, requests and the settings jump to it.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Common.DependencyServices
{
	public class PermissionUtil
	{
		public static async Task<bool> CheckPermission (Permission permission)
		{
			// The service is resolved on every call rather than cached, unlike the services in
			// DependencyServiceFactory.
			var permissionService = DependencyService.Get<ICheckPermissionService> ();
			return await permissionService.CheckPermission (permission);
		}

		public static async Task<bool> RequestPermission (Permission permission)
		{
			var permissionService = DependencyService.Get<ICheckPermissionService> ();
			return await permissionService.RequestPermission (permission);
		}

		public static void OpenPermissionSettings ()
		{
			var permissionService = DependencyService.Get<ICheckPermissionService> ();
			permissionService.OpenPermissionSettings ();
		}
	}
}
