// Stand-in for Google.AR.Core (ARCore): this device has no AR; ARCore answers that it is unsupported and a session cannot be made. The session types exist for the code that would use one.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Google.AR.Core.Exceptions;

namespace Google.AR.Core
{
	public class ArCoreApk : Java.Lang.Object
	{
		public static ArCoreApk Instance { get; } = new ArCoreApk();

		/// <summary>
		/// Always answers UnsupportedDeviceNotCapable; ARCore checks the device and can also report
		/// a supported or transient state.
		/// </summary>
		public Availability CheckAvailability(Context context) => Availability.UnsupportedDeviceNotCapable;

		public InstallStatus RequestInstall(Activity activity, bool userRequestedInstall) => throw new UnavailableDeviceNotCompatibleException();

		public sealed class Availability : Java.Lang.Object
		{
			Availability(bool transient, bool supported)
			{
				IsTransient = transient;
				IsSupported = supported;
			}

			public static Availability UnsupportedDeviceNotCapable { get; } = new Availability(false, false);

			public bool IsTransient { get; }
			public bool IsSupported { get; }
			public bool IsUnsupported => !IsTransient && !IsSupported;
		}

		public sealed class InstallStatus : Java.Lang.Object
		{
			InstallStatus() { }
			public static InstallStatus Installed { get; } = new InstallStatus();
			public static InstallStatus InstallRequested { get; } = new InstallStatus();
		}
	}

	public class Session : Java.Lang.Object
	{
		/// <summary>
		/// Always throws here; in ARCore the constructor succeeds on a supported device with ARCore
		/// installed.
		/// </summary>
		public Session(Context context) => throw new UnavailableDeviceNotCompatibleException();

		public void Configure(Config config) { }
		public void Resume() { }
		public void Pause() { }
		public void Close() { }
		/// <summary>
		/// Throws on every call; in ARCore, Update returns the latest Frame of a resumed session.
		/// </summary>
		public Frame Update() => throw new Java.Lang.IllegalStateException("no session");
		public void SetCameraTextureName(int textureId) { }
		/// <summary>
		/// Always an empty collection whatever the filter; ARCore returns the tracked objects of
		/// the given type.
		/// </summary>
		public ICollection<Trackable> GetAllTrackables(Java.Lang.Class filterType) => new List<Trackable>();
	}

	public class Config : Java.Lang.Object
	{
		public Config(Session session) { }

		public Config SetUpdateMode(UpdateMode mode) => this;
		public Config SetPlaneFindingMode(PlaneFindingMode mode) => this;
		public Config SetLightEstimationMode(LightEstimationMode mode) => this;
		public Config SetCloudAnchorMode(CloudAnchorMode mode) => this;

		public sealed class UpdateMode : Java.Lang.Object
		{
			UpdateMode() { }
			public static UpdateMode Blocking { get; } = new UpdateMode();
		}

		public sealed class PlaneFindingMode : Java.Lang.Object
		{
			PlaneFindingMode() { }
			public static PlaneFindingMode HorizontalAndVertical { get; } = new PlaneFindingMode();
		}

		public sealed class LightEstimationMode : Java.Lang.Object
		{
			LightEstimationMode() { }
			public static LightEstimationMode Disabled { get; } = new LightEstimationMode();
		}

		public sealed class CloudAnchorMode : Java.Lang.Object
		{
			CloudAnchorMode() { }
			public static CloudAnchorMode Disabled { get; } = new CloudAnchorMode();
		}
	}

	public class Frame : Java.Lang.Object
	{
		Frame() { }
		public Camera Camera { get; }
		public PointCloud AcquirePointCloud() => null;
	}

	public class Camera : Java.Lang.Object
	{
		Camera() { }
		public Pose Pose { get; }
		public TrackingState TrackingState { get; }
		public void GetProjectionMatrix(float[] dest, int offset, float near, float far) { }
	}

	public class Pose : Java.Lang.Object
	{
		readonly float[] t = new float[3];
		readonly float[] q = { 0, 0, 0, 1 };

		public float Tx() => t[0];
		public float Ty() => t[1];
		public float Tz() => t[2];
		public float Qx() => q[0];
		public float Qy() => q[1];
		public float Qz() => q[2];
		public float Qw() => q[3];
		public float[] GetYAxis() => new float[] { 0, 1, 0 };
		public float[] TransformPoint(float[] point) => new[] { point[0] + t[0], point[1] + t[1], point[2] + t[2] };
	}

	public class Trackable : Java.Lang.Object
	{
		public TrackingState TrackingState { get; protected set; }
	}

	public class Plane : Trackable
	{
		Plane() { }

		public new Type GetType() => PlaneType;
		Type PlaneType { get; }
		public Plane SubsumedBy { get; }
		public Pose CenterPose { get; }
		public float ExtentX { get; }
		public float ExtentZ { get; }
		public Java.Nio.FloatBuffer Polygon { get; }

		public sealed class Type : Java.Lang.Object
		{
			Type() { }
			public static Type HorizontalUpwardFacing { get; } = new Type();
			public static Type Vertical { get; } = new Type();
		}
	}

	public class PointCloud : Java.Lang.Object
	{
		PointCloud() { }
		public Java.Nio.FloatBuffer Points { get; }
		public long Timestamp { get; }
		public void Release() { }
	}

	public sealed class TrackingState : Java.Lang.Object
	{
		TrackingState() { }
		public static TrackingState Tracking { get; } = new TrackingState();
		public static TrackingState Paused { get; } = new TrackingState();
	}
}

namespace Google.AR.Core.Exceptions
{
	public class UnavailableException : Java.Lang.Exception
	{
		public UnavailableException(string message) : base(message) { }
	}

	public class UnavailableUserDeclinedInstallationException : UnavailableException { public UnavailableUserDeclinedInstallationException() : base("user declined installation") { } }
	public class UnavailableArcoreNotInstalledException : UnavailableException { public UnavailableArcoreNotInstalledException() : base("ARCore is not installed") { } }
	public class UnavailableApkTooOldException : UnavailableException { public UnavailableApkTooOldException() : base("ARCore is too old") { } }
	public class UnavailableSdkTooOldException : UnavailableException { public UnavailableSdkTooOldException() : base("SDK is too old") { } }
	public class UnavailableDeviceNotCompatibleException : UnavailableException { public UnavailableDeviceNotCompatibleException() : base("device does not support AR") { } }
}
