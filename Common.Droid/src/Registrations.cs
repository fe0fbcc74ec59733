/*
 * What this Android layer hands to Xamarin.Forms: its dependency services, its renderers and its
 * effects (the shared RoutingEffects resolve them under "Calbedex"). Forms.Init registers them.
 */
using Common.Controls;
using Common.Controls.Form;
using Common.Controls.Tree;
using Common.Droid;
using Common.Droid.ARCore;
using Common.Droid.CustomRenderers;
using Common.Droid.DependencyServices;
using Common.Droid.Effects;
using Common.Droid.GLRenderer;
using Xamarin.Forms;

[assembly: Dependency(typeof(AppSettings_Android))]
[assembly: Dependency(typeof(AppUtils_Android))]
[assembly: Dependency(typeof(PhotoUtil_Android))]
[assembly: Dependency(typeof(Document_Android))]
[assembly: Dependency(typeof(AlertView_Android))]
[assembly: Dependency(typeof(SQLite_Android))]
[assembly: Dependency(typeof(FileSystem))]
[assembly: Dependency(typeof(CheckPermissionService_Android))]
[assembly: Dependency(typeof(ARCoreDependencyService))]
[assembly: Dependency(typeof(Renderer))]

[assembly: ExportRenderer(typeof(ActivityIndicator), typeof(ActivityIndicatorColorFixRenderer))]
[assembly: ExportRenderer(typeof(Button), typeof(ButtonFixRenderer))]
[assembly: ExportRenderer(typeof(Image), typeof(CustomImageRenderer))]
[assembly: ExportRenderer(typeof(SearchBar), typeof(CustomSearchBarRenderer))]
[assembly: ExportRenderer(typeof(NavigationPage), typeof(CustomNavigationRenderer))]
[assembly: ExportRenderer(typeof(CustomListView), typeof(CustomListViewRenderer))]
[assembly: ExportRenderer(typeof(FFImageLoading.Forms.CachedImage), typeof(CachedImageFixRenderer))]
[assembly: ExportRenderer(typeof(CameraPreview), typeof(CameraPreviewRenderer))]
[assembly: ExportRenderer(typeof(CameraShutterButton), typeof(CameraShutterButtonRenderer))]
[assembly: ExportRenderer(typeof(BorderlessImageButton), typeof(BorderlessImageButtonRenderer))]
[assembly: ExportRenderer(typeof(FormView), typeof(FormViewRenderer))]
[assembly: ExportRenderer(typeof(SingleLineLabel), typeof(SingleLineLabelRenderer))]
[assembly: ExportRenderer(typeof(TaskViewCell), typeof(TaskViewCellRenderer))]
[assembly: ExportRenderer(typeof(TreeViewCell), typeof(TreeViewCellRenderer))]
[assembly: ExportRenderer(typeof(EditableImage), typeof(EditableImageRenderer))]
[assembly: ExportRenderer(typeof(SegmentedControl), typeof(SegmentedControlRenderer))]
[assembly: ExportRenderer(typeof(PopupFrame), typeof(PopupFrameRenderer))]
[assembly: ExportRenderer(typeof(PdfWebView), typeof(PdfWebViewRenderer))]
[assembly: ExportRenderer(typeof(PullToRefreshLayout), typeof(PullToRefreshLayoutRenderer))]

[assembly: ResolutionGroupName("Calbedex")]
[assembly: ExportEffect(typeof(TextShadowEffect), "TextShadowEffect")]
[assembly: ExportEffect(typeof(RemoveUnderlineEffectAndroid), "RemoveUnderlineEffectAndroid")]
