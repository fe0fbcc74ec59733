using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Common.BimEngine;
using Common.Caching;
using Common.Extensions;
using Common.Models;
using Calbedex.Shared.Geometry2D;
using Calbedex.Shared.Geometry3D;
using MR.Gestures;
using Xamarin.Forms;
using Rectangle = Xamarin.Forms.Rectangle;


namespace Common.DependencyServices
{
    /// <summary>
    /// Different permissions that needs to be checked or asked for.
    /// Implementation is platform specific.
    /// </summary>
    public enum Permission
    {
        Camera,
        Location,
        Storage,
        PhotoGallery,
        Photos = PhotoGallery,
        Document
    }

    /// <summary>
    /// Service for handling permission checks and requests
    /// </summary>
    public interface ICheckPermissionService
    {
        /// <summary>
        /// Checks with the OS if there is currently a specific permission granted
        /// </summary>
        /// <param name="permission">I.e. Location</param>
        /// <returns></returns>
        Task<bool> CheckPermission(Permission permission);

        /// <summary>
        /// Requests a permission from the user.
        /// The results of this is whether or not the user allowed for the permission
        /// </summary>
        /// <param name="permission"></param>
        /// <returns></returns>
        Task<bool> RequestPermission(Permission permission);

        /// <summary>
        /// Opens the native settings for the app - on iOS and Android, these settings includes permission settings that can also be set
        /// </summary>
        void OpenPermissionSettings();
    }

    /// <summary>
    /// Service for camera
    /// </summary>
    public interface IPhotoUtil
    {
        /// <summary>
        /// Displays a photo picker (i.e. CameraView.cs on iOS)
        /// </summary>
        /// <param name="completeHandler"></param>
        void ShowPhotoPicker(Action<List<PhotoFile>> completeHandler);

        /// <summary>
        /// Create a PhotoFile object from a byte[], containing JPEG or PNG with specified format
        /// </summary>
        /// <param name="data"></param>
        /// <param name="imageFormat">Image format of the data argument</param>
        /// <returns></returns>
        PhotoFile CreatePhotoFile(byte[] data, PhotoFile.ImageTypeFormat imageFormat = PhotoFile.ImageTypeFormat.JPEG);

        /// <summary>
        /// Create a PhotoFile object that contains a 2D and 3D screenshot
        /// </summary>
        /// <param name="tileViewScreenshotBytes">Screenshot bytes of the 2D drawing, has to be same aspect ratio as the target image</param>
        /// <param name="cubeViewScreenshotBytes">Screenshot bytes of the 3D model, has to be same aspect ratio as the target image</param>
        /// <param name="isScreenHorizontalLayout">Whether or not the screenshot should be displayed in portrait mode of the drawing</param>
        /// <returns></returns>
        PhotoFile Create2D3DDrawingPhotoFile(byte[] tileViewScreenshotBytes, byte[] cubeViewScreenshotBytes, bool isScreenHorizontalLayout);

        /// <summary>
        /// Create a fully transparent image PhotoFile object with the given with and height as image dimensions
        /// </summary>
        /// <param name="width">Width of the image</param>
        /// <param name="height">Height of the image</param>
        /// <returns></returns>
        PhotoFile CreateTransparentPhotoFile(int width, int height);
    }

    /// <summary>
    /// Service for general device and app utilities
    /// </summary>
    public interface IAppUtils
    {
        /// <summary>
        /// Checks if the internet is available on an internal basis.
        /// </summary>
        /// <returns></returns>
        bool IsInternetAvailable();

        /// <summary>
        /// Get cookies for a given url
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        Dictionary<string, string> GetCookiesForUrl(string url);

        string GetDeviceLanguage();
        string GetDeviceLanguageDisplayName();

        string GetDeviceID();

        string GetAppVersion();

        string GetOSVersion();

        string GetDeviceModel();

        /// <summary>
        /// Gets the scale value for the device.
        /// When the PIXELS value of the device is multiplied with the value in the function,
        /// you get the DEVICE-INDEPENDENT PIXELS value for the device.
        /// </summary>
        double GetUIScale();

        /// <summary>
        /// Returns an hashed string according MD5.
        /// </summary>
        string HashMD5(string str);


        string HashSHA256(string str, int count);

        /// <summary>
        /// Gets the device dimensions. This varies from size and OS version
        /// </summary>
        Size GetDeviceDimensions();

        double GetDeviceStatusBarHeight();

        /// <summary>
        /// Clean up the temporary photos files made by Xamarin.Media dependency service
        /// </summary>
        void CleanUpPhotoFiles();

        /// <summary>
        /// Starts the listener which monitors the gps positioning of the phone
        /// </summary>
        void InitGeoLocator();

        /// <summary>
        /// Opens the native share sheet for the native OS with the specified .file
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="localFilePath"></param>
        void OpenShareSheet(string fileName, string localFilePath);

        /// <summary>
        /// Returns the type of connection, that the device is currently using
        /// </summary>
        /// <returns></returns>
        ConnectionType GetConnection();

        /// <summary>
        /// Copies string to clipboard
        /// </summary>
        /// <param name="text"></param>
        void CopyToClipboard(string text);

        /// <summary>
        /// Initiates creation of email message draft in native email application.
        /// </summary>
        /// <param name="emails"></param>
        /// <param name="subject"></param>
        /// <param name="message"></param>
        /// <param name="attachmentFile"></param>
        void OpenNativeEmailApp(List<string> emails, string subject, string message, Tuple<string, string> attachmentFile);

        /// <summary>
        /// Fires up map application with specified address query string.
        /// </summary>
        /// <param name="address"></param>
        void LaunchNativeMap(string address);

        /// <summary>
        /// Measures the a Size of the specified text with specified font and size in the native OS.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="fontSize"></param>
        /// <param name="fontName"></param>
        /// <returns></returns>
        Size MeasureTextSize(string text, double fontSize, string fontName = null);

        /// <summary>
        /// Creates an alert with specified strings and an array of buttons - the array has to contain at least 1 button, but can contain 2 maximum
        /// </summary>
        /// <param name="title"></param>
        /// <param name="message"></param>
        /// <param name="buttons"></param>
        void DisplayAlert(string title, string message, params AlertButton[] buttons);

        /// <summary>
        /// Returns the devices safe area for visual layouts.
        /// </summary>
        /// <returns></returns>
        Thickness GetSafeAreaInset();

        /// <summary>
        /// Calls the native launcher for phone calls.
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        bool OpenPhone(string number);
    }

    public interface ISQLite
    {
        /// <summary>
        /// Returns an <see cref="ExtendedSQLiteConnection"/>.
        /// </summary>
        /// <param name="file">The file name of the database.</param>
        /// <returns></returns>
        ExtendedSQLiteConnection GetConnection(string file);
    }

    /// <summary>
    /// A cross platform app settings for saving specific data in the app.
    /// This does NOT save data written to the .tmp and .Documents folders in the container.
    /// Searching on the lists using keys will always result in linear search. These lists are very small, so this is not an issue.
    /// </summary>
    public interface IAppSettings
    {
        /// <summary>
        /// Sets specified string with specified key
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        void SetString(string key, string value);

        /// <summary>
        /// Gets the value of the specified key, if it doesn't exist or the value is null returns defaultValue, default is empty string
        /// </summary>
        /// <param name="key"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        string GetString(string key, string defaultValue = "");

        /// <summary>
        /// Sets specified bool with specified key
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        void SetBool(string key, bool value);

        /// <summary>
        /// Gets the value of the specified key, if it doesn't exist or the value is null returns default value, default is false
        /// </summary>
        /// <param name="key"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        bool GetBool(string key, bool defaultValue = false);

        /// <summary>
        /// Sets specified integer with specified key
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        void SetInteger(string key, int value);

        /// <summary>
        /// Gets the value of the specified key, if it doesn't exist or the value is null returns default value, default is 0
        /// </summary>
        /// <param name="key"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        int GetInteger(string key, int defaultValue = 0);
    }

    /// <summary>
    /// Holds information about connection
    /// </summary>
    public enum ConnectionType
    {
        NoConnection,
        Wifi,
        Mobile,
        Cellular = Mobile,
        NotConnected = NoConnection
    }

    /// <summary>
    /// iOS specific - asks for document import and saves it to the accessible app memory
    /// </summary>
    public interface IDocument
    {
        void ShowDocumentPicker(Action<string> handler);
    }

    /// <summary>
    /// iOS specific - blocks the OpenGLView and its OpenGLCubeRenderer from drawing requests on the OpenGLES context. Otherwise the app will crash with a segmentation error.
    /// </summary>
    public interface IQuery
    {
        /// <summary>
        /// iOS specific - waits for a queried OpenGLES context, before resuming drawing processes.
        /// </summary>
        void Wait();
    }

    /// <summary>
    /// Provides infrastructure for 2D and 3D graphics rendering. Implementations are platform specific. See Android and iOS counterparts for information.
    /// </summary>
    public interface IRenderer : IDisposable
    {
        /// <summary>
        /// Initializes OpenGLES renderer. Call this in default OnSizeChanged handler, before any render calls. Argument is OnDisplay callback function that will be periodically called by Init function when new frames are requested for UI
        /// </summary>
        MR.Gestures.ContentView Init(Action<Rectangle> OnDisplay, bool hasDepthBuffer);

        /// <summary>
        /// Requests new frame synchonously on current thread; return true if frame was rendered, false otherwise.
        /// Callers can call this multiple times per frame, but refresh function must be called only from OnDisplay callback.
        /// </summary>
        bool Refresh();

        /// <summary>
        /// The iOS specific InUseForFrame needs this information about UI-thread calls
        /// </summary>
        /// <returns></returns>
        void RequestRefresh();

        /// <summary>
        /// When creating 2D geometry, multiply canonical pixel size (Controls.TilePageSize.EntityScreenSizePixelsCanonical) with <c>PhysicalPixelScale()</c> and screen height for correct-sized rectangles.
        /// </summary>
        double PhysicalPixelScale();

        /// <summary>
        /// Run a function within a OpenGL context. Used in iOS TFB.
        /// </summary>
        /// <returns></returns>
        void RunInContext(Action a);

        #region Textures

        /// <summary>
        /// Creates texture from supplied data, for example JPEG
        /// </summary>
        Texture CreateTexture(System.IO.Stream data, string source);

        /// <summary>
        /// Creates a cubemap texture. Data should be 6 textures corresponding to cube faces, in order: +x, -x, +y, -y, +z, -z
        /// </summary>
        Texture CreateCubeTexture(System.IO.Stream[] facedata, string source);

        #endregion

        #region Frame rendering

        /// <summary>
        /// Clears the framebuffer with specified color
        /// </summary>
        /// <param name="r"></param>
        /// <param name="g"></param>
        /// <param name="b"></param>
        /// <param name="depthstencil"></param>
        void Clear(float r, float g, float b, bool depthstencil = false);

        /// <summary>
        /// Enables alpha-blending for 2D/3D renders
        /// </summary>
        /// <param name="enable"></param>
        void SetBlending(bool enable);

        /// <summary>
        /// Enables depth testing for 3D renders
        /// </summary>
        /// <param name="enable"></param>
        void SetDepthTesting(bool enable);

        /// <summary>
        /// Reads screenpixel at specific location. Result is 0xAARRGGBB (opaque colors are a = 0)
        /// </summary>
        uint ReadBackbuffer(int x, int y);

        /// <summary>
        /// Encodes current framebuffer into a JPEG
        /// </summary>
        byte[] BackbufferToJpeg();

        /// <summary>
        /// Discards current framebuffer and returns a texture containing its pixels, that can be drawn in next frame
        /// </summary>
        Texture BackbufferToTexture();

        /// <summary>
        /// Starts a latency query, for estimating graphics buffer contents; caller can call Wait multiple times
        /// </summary>
        IQuery StartQuery();

        /// <summary>
        /// Draws a quad with texture coordinates corresponding to latitude-longitude panoramas
        /// </summary>
        void RenderEquirectangularQuad(TexturedQuad quad);

        /// <summary>
        /// Draws an array of textured quads
        /// </summary>
        void RenderQuads(TexturedQuad[] quads);

        /// <summary>
        /// [Android-only!] Draws a cubemap quad, with id_color
        /// </summary>
        void RenderCubeQuad(TexturedQuad quad, Texture IDTexture, Float4 matchColor, Float4 markColor, bool pointsampled = false);

        /// <summary>
        /// Renders 2D geometry; triangles are clipped with current scissor-clip region and {-1,-1}-{1,1} view window
        /// </summary>
        void Render2DMeshes(Colored2DMeshBase[] meshes, bool sdfmode);

        /// <summary>
        /// Renders 3D mesh
        /// </summary>
        void Render3DMeshes(Mesh3D[] meshes, Float4x4 worldviewprojection);

        /// <summary>
        /// Creates a GPU-buffered mesh; caller must call Dispose(); result can be passed to Render2DMeshes like other objects
        /// </summary>
        Colored2DMeshGPU UploadGPUMesh(Colored2DMesh mesh);

        /// <summary>
        /// Creates a scene renderer object that can be used to render an entire Calbedex model
        /// </summary>
        ISceneRenderer CreateSceneRenderer();

        #endregion Frame Rendering
    }

    /// <summary>
    /// Geometry struct for quads (2 triangles); used for rendering background image
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit)]
    public struct TexturedQuad
    {
        /// <summary>Position of quad on screen {-1,-1}-{1,1}</summary>
        [System.Runtime.InteropServices.FieldOffset(0)]
        public float x1;
        [System.Runtime.InteropServices.FieldOffset(4)]
        public float y1;
        [System.Runtime.InteropServices.FieldOffset(8)]
        public float x2;
        [System.Runtime.InteropServices.FieldOffset(12)]
        public float y2;

        /// <summary>{0,0}-{1,1} texture coordinate corners for back-facing quad</summary>
        [System.Runtime.InteropServices.FieldOffset(16)]
        public float u1;
        [System.Runtime.InteropServices.FieldOffset(20)]
        public float v1;
        [System.Runtime.InteropServices.FieldOffset(24)]
        public float u2;
        [System.Runtime.InteropServices.FieldOffset(28)]
        public float v2;

        /// <summary>Texture to map on quad</summary>
        [System.Runtime.InteropServices.FieldOffset(32)]
        public Texture texture;
    }

    /// <summary>
    /// 3D scene renderer that can render a Calbedex model using SLIM files. Use ISceneRenderer interface to instantiate.
    /// </summary>
    public interface ISceneRenderer
    {
        /// <summary>
        /// Sets the camera position that will be used for rendering
        /// </summary>
        void Set(Camera camera);

        /// <summary>
        /// Sets visibility based on SLIM node ids
        /// </summary>
        void SetMask(uint[] mask);

        /// <summary>
        /// Activates a world-space clipping plane
        /// </summary>
        void SetClipPlane(Float4 normald, bool enabled);

        /// <summary>
        /// Dispose GPU buffers in OnSleep, since it cannot be done on background thread. Must be called in UI context before DisposeGPUBuffers.
        /// </summary>
        void OnSleep();

        /// <summary>
        /// Frees up GPU memory after OnSleeping. Can be called on background thread. Must be suffixed by OnSleep.
        /// </summary>
        void DisposeGPUBuffers();

        /// <summary>
        /// Collection to be instantiated from SetDocumentStream base method (or child class, when applicable)
        /// </summary>
        List<SlimNode> Nodes { get; set; }

        /// <summary>
        /// Color Highlight/Section box rendertarget which can be used for color picking.<c> null</c> by default
        /// </summary>
        Texture RenderBuffer { get; }

        /// <summary>
        /// Points towards the imported TFB SDF file; IsBackgoundProcess needs to be true here when Render method runs on background thread (TFB render). If called, call also with <c>null</c> arg to restore previous source.
        /// </summary>
        void SetSDFData(Double4x4 world2sdf, string filename);

        /// <summary>
        /// Renders model bitmap to current rendertarget; firstobject = first object to render; use negative for absolute order ( firstobject = 0 is automatic value). maxpolys = most polygons to render; set 0 to skip this parameter. Returns the first object index that was not rendered.
        /// This render method is the WalkaboutEngine one - aka WE_SolidGeometryRenderer_Render.
        /// </summary>
        int Render(int firstobject, int maxpolys, Action backgroundColorFill);

        /// <summary>
        /// Renders the last rendered bitmap to the current rendertarget; draw textures first and blend solid sceneRenderer last, for single render call (SetBlending(true))
        /// </summary>
        void RenderQuad();

        /// <summary>
        /// Picks world-space position and normal vectors from SLIM polygons based on raycast
        /// </summary>
        int Pick(Float3 origin, Float3 dir, out Float3 hitpos, out Float3 hitnormal);

        /// <summary>
        /// Renders the geometry buffer into the supplied byte array
        /// </summary>
        void RenderGBuffer(ref byte[] buffer);
    }

    /// <summary>
    /// 3D scene render which specifically is used in AR, using the object TFB (aka Texture Feed Back)
    /// </summary>
    public interface ISceneRendererAR
    {
        /// <summary>
        /// Render model to texture feedback object
        /// </summary>
        void RenderToTFB(List<Float4> cutplanes);

        /// <summary>
        /// Render from TFB object, use masking planes to allow selective drawing of model (can be used for augmented reality render)
        /// </summary>
        void RenderFromTFB(List<Float4> maskplanes, Texture bgtex, Float3x3 window2tex, Action backgroundColorFill = null, bool userenderbuffer = true);

        /// <summary>
        /// Pick from TFB object. Use identical masking planes to <c>RenderFromTFB</c> method.
        /// </summary>
        int PickFromTFB(List<Float4> maskplanes, Float3 origin, Float3 dir, out Float3 hitpos, out Float3 hitnormal);
    }
}
