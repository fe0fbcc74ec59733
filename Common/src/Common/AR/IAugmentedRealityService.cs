/*
 * Declares the platform contract for augmented reality (AR) and the enums it reports back. Support
 * and availability checks answer through callbacks rather than return values. Init takes the
 * controller, renderer, mapping updater, a mapping-status source and a status sink. Stop, Restart,
 * OnResume and OnPause drive the lifecycle, and OnDisplay returns a Texture for a display
 * rectangle.
 */
using Common.Controls;
using MR.Gestures;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Common.DependencyServices;

namespace Common.AR
{
    public enum UIRotation
    {
        Rotation0, Rotation90, Rotation180, Rotation270,
        /// <summary>
        /// These aliases share values with the rotations, so Portrait90 == Rotation90 compares
        /// true.
        /// </summary>
        Landscape0 = Rotation0, Portrait90 = Rotation90, Landscape180 = Rotation180, Portrait270 = Rotation270
    }

    public enum ARStatus
    {
        Initializing,
        NotAvailable,
        NotInsideRoom,
        Restarting,
        StatusChanged,
        InvalidRoom,
        NoRoomsInModel,
        LeftRoom,
        InstallRequested,
        InstallDenied,
        CameraPermisionDenied,
        /// <summary>
        /// These three names are aliases of earlier members, so a switch cannot use an alias and
        /// its target as separate case labels.
        /// </summary>
        Cancelled = InstallDenied,
        NoPermission = CameraPermisionDenied,
        NotSupported = NotAvailable
    }

    public interface IAugmentedRealityService
    {
        void IsSupported(Action<bool, string> callback);

        /// <summary>
        /// get uirotation to allow custom affine transformation for texture
        /// </summary>
        /// <returns></returns>
        UIRotation GetUIRotation();

        void IsARAvailable(Action ready, Action<ARStatus> failed);

        bool Init(Controller controller, IRenderer renderer, MappingUpdater mapping, Func<MappingStatus> status, Action<ARStatus> message);

        void Stop();

        void Restart();

        void OnResume();

        void OnPause();

        void PerformHapticFeedback();

        Texture OnDisplay(Xamarin.Forms.Rectangle rect);
    }
}
