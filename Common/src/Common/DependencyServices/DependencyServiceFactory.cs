/*
 * Lazily resolves the platform implementations of the shared service interfaces through
 * Xamarin.Forms DependencyService and caches each one in a static field. Shared code reaches them
 * through these static properties, so each registration is looked up on first access and reused
 * afterwards.
 */
using Xamarin.Forms;

namespace Common.DependencyServices
{
	public class DependencyServiceFactory {
		/// <summary>
		/// Each field stays null until its property is first read.
		/// </summary>
		private static Common.DependencyServices.IFileSystem _Filesystem;
		private static IAppUtils _AppUtils;
		private static IAppSettings _AppSettings;
		private static IPhotoUtil _PhotoUtil;
		private static IDocument _Document;

		public static Common.DependencyServices.IFileSystem FileSystem {
			get {
				if (_Filesystem != null)
					return _Filesystem;
				// A null result is stored as null, so a missing registration is looked up again on
				// the next access.
				return _Filesystem = DependencyService.Get<Common.DependencyServices.IFileSystem> ();
			}
		}

		public static IAppUtils AppUtils {
			get {
				if (_AppUtils != null)
					return _AppUtils;
				return _AppUtils = DependencyService.Get<IAppUtils> ();
			}
		}

		public static IAppSettings AppSettings {
			get {
				if (_AppSettings != null)
					return _AppSettings;
				return _AppSettings = DependencyService.Get<IAppSettings> ();
			}
		}

		public static IPhotoUtil PhotoUtil {
			get {
				if (_PhotoUtil != null)
					return _PhotoUtil;
				return _PhotoUtil = DependencyService.Get<IPhotoUtil> ();
			}
		}

		public static IDocument Document {
			get {
				if (_Document != null)
					return _Document;
				return _Document = DependencyService.Get<IDocument> ();
			}
		}
	}
}
