/*
 * Shows a photo in an ImageView and stacks one EditableImageViewShape child per shape of the
 * current PhotoFile, so touches can draw new shapes or enter text, and flattens those shapes into
 * saved image files. The layout takes all touches itself: OnTouchEvent creates a shape view on
 * Down and feeds it the Move and Up points, while an EditText that is created on first use
 * collects text that becomes a text shape when the editor loses focus. The child views, the
 * ShapeViews list and Photo.PhotoShapes are kept in step by AddShapeView, RemoveShapeView and
 * RedrawShapes. Shapes store points as fractions of the visible image area; ComputeBounds finds
 * that area, and GlobalToLocal and LocalToGlobal convert between those fractions and layout
 * pixels. Saving redraws the shapes onto a fresh copy of the original bitmap, or onto a cropped
 * blank bitmap, writes thumbnail and resized files, and raises PhotoEdited or PhotosSaved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Views.InputMethods;
using Android.Widget;
using Common.Controls;
using Common.Droid.Controls;
using Common.Droid.Controls.EditableImageDrawers;
using Common.Droid.CustomRenderers;
using Common.Droid.Utils;
using Common.Models;
using Common.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Android.Graphics.Color;
using File = Java.IO.File;
using Point = Xamarin.Forms.Point;
using Common.Droid;
using Rect = Android.Graphics.Rect;
using Region = Android.Graphics.Region;
using Animation = Android.Views.Animations.Animation;
using Path = System.IO.Path;

namespace Common.Droid.CustomRenderers
{
    public class EditableImage_Android : FrameLayout
    {
        /// <summary>
        /// The photo being edited; its PhotoShapes list is the model that the shape views mirror.
        /// It is null only until the constructor calls SetPhoto, which is why SavePhotoChanges
        /// checks it.
        /// </summary>
        private PhotoFile Photo;

        /// <summary>
        /// Copied into each new shape view by MakeNewShape, so a change affects only shapes created
        /// afterwards; the Selection and Text modes never start a drawn shape on touch down.
        /// </summary>
        public EditMode CurrentEditMode = EditMode.Selection;

        private int touchSlop;

        private ImageView imageView;
        /// <summary>
        /// The shape view receiving the touch in progress. It is set on Down in a drawing mode and
        /// cleared on Up, so Move and Up events without such a Down reach no shape.
        /// </summary>
        private EditableImageViewShape CurrentShapeView;
        private readonly List<EditableImageViewShape> ShapeViews = new List<EditableImageViewShape>();
        private DateTime touchTimeStart;
        private EditText textEditor;
        private Point touchPointStart;
        private Point touchPointPrevious;
        private ImageView trashBinView;
        /// <summary>
        /// Records whether the last ShowTrashBinView call found the touch over the bin, so the red
        /// highlight and haptic pulse happen once on entry and not on every move.
        /// </summary>
        private bool isAlreadyOnTrashBin;
        private bool isAnimatingTextShape;
        /// <summary>
        /// Length of the translate animations, in milliseconds.
        /// </summary>
        private const long AnimationDuration = 200;
        private readonly Color strokeColor;
        private readonly float strokeWidth;

        /// <summary>
        /// Raised with null event args after OnSavePhotos or OnSaveSignatureCropped has tried to
        /// save, even when the save threw, because the save methods catch and report their own
        /// exceptions.
        /// </summary>
        public event EventHandler PhotosSaved;

        /// <summary>
        /// Raised from SavePhotoChanges with the photo whose edited files were just written.
        /// </summary>
        public event EventHandler<PhotoFile> PhotoEdited;

        /// <summary>
        /// Reads false while no editor exists; setting it needs textEditor to exist, because both
        /// branches dereference it.
        /// </summary>
        bool IsTextEditorVisible
        {
            get => textEditor != null && textEditor.Visibility == ViewStates.Visible;
            set
            {
                if (value)
                {
                    // Showing the editor brings it above the shape views, focuses it with the
                    // cursor after the last character and asks for the soft keyboard.
                    textEditor.Visibility = ViewStates.Visible;
                    textEditor.BringToFront();
                    textEditor.RequestFocus();
                    textEditor.SetSelection(textEditor.Text.Length);
                    var imm = Context.GetSystemService(Context.InputMethodService) as InputMethodManager;
                    imm?.ShowSoftInput(textEditor, ShowFlags.Implicit);
                    // Unsubscribing first keeps exactly one handler attached when the editor is
                    // shown repeatedly, so one focus loss commits the text once.
                    textEditor.FocusChange -= TextEditorOnFocusChange;
                    textEditor.FocusChange += TextEditorOnFocusChange;
                }
                else
                {
                    // Detaching before hiding stops focus changes caused by the hide itself from
                    // calling TextEditorOnFocusChange again.
                    textEditor.FocusChange -= TextEditorOnFocusChange;
                    var imm = Context.GetSystemService(Context.InputMethodService) as InputMethodManager;
                    imm?.HideSoftInputFromWindow(textEditor.ApplicationWindowToken, HideSoftInputFlags.None);
                    // Gone rather than Invisible, so the editor takes no layout space and
                    // IsTextEditorVisible reads false.
                    textEditor.Visibility = ViewStates.Gone;
                }
            }
        }

        public EditableImage_Android(Context context, EditableImage editableImage)
            : base(context)
        {
            // Stroke colour and width are fixed for the life of this view and are passed to every
            // shape view and drawer.
            strokeColor = editableImage.StrokeColor.ToAndroid();
            strokeWidth = editableImage.StrokeWidth;
            // FrameLayout skips OnDraw by default; enabling it lets OnDraw clip the canvas to the
            // visible image area.
            SetWillNotDraw(false);

            var configuration = ViewConfiguration.Get(Context);
            // Distance in pixels a touch may wander before it counts as a drag, scaled for the
            // device density; it is handed to each drawer when saving.
            touchSlop = configuration.ScaledTouchSlop;

            // The image view fills the layout and keeps the bitmap's aspect ratio; RedrawShapes
            // re-adds it first so it lies under every shape view.
            imageView = new ImageView(Context) { LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent) };
            imageView.SetAdjustViewBounds(true);
            AddView(imageView);

            SetPhoto(editableImage.Photo);
        }

        public void SetPhoto(PhotoFile photo)
        {
            // Writes the outgoing photo's shapes to its edited files before switching, so moving
            // between photos keeps the edits; on the first call Photo is null and nothing is
            // saved.
            SavePhotoChanges();

            Photo = photo;

            // The decoded bitmap is cached on the photo, so returning to a photo reuses it instead
            // of decoding the file again.
            if (Photo.LoadedBitmap == null)
            {
                Photo.LoadedBitmap = BitmapFactory.DecodeFile(photo.OriginalImagePath);
            }

            imageView.SetImageBitmap((Bitmap)Photo.LoadedBitmap);
            RedrawShapes();
        }

        public void SetEditMode(EditMode mode)
        {
            CurrentEditMode = mode;

            // Text mode opens the editor only when the photo has no text shape yet. Comparing with
            // true also treats a null Photo or shape list as having none, so the editor opens
            // then.
            if (CurrentEditMode == EditMode.Text && Photo?.PhotoShapes?.Any(x => x.ShapeType == EditMode.Text) != true)
            {
                ShowTextEditorView();
            }
        }

        private void RedrawShapes()
        {
            // Nulling the field makes ShowTextEditorView create and add a new editor, since
            // RemoveAllViews below detaches the old one.
            textEditor = null;

            ShapeViews.Clear();
            RemoveAllViews();
            AddView(imageView);

            foreach (var shape in Photo.PhotoShapes)
            {
                var view = MakeNewShape();
                // These views skip AddShapeView because their shapes are already in
                // Photo.PhotoShapes, and adding them again would duplicate them; list order sets
                // drawing order, so later shapes appear on top.
                view.Shape = shape;

                AddView(view);

                ShapeViews.Add(view);
            }
        }

        protected override void OnDraw(Canvas canvas)
        {
            // Drawing is limited to the rectangle where the image appears, so strokes outside the
            // picture are not shown.
            var bounds = ComputeBounds();

            canvas.ClipRect(bounds);

            base.OnDraw(canvas);
        }

        /// <summary>
        /// Returning true takes every touch away from the child views, so shapes and the image
        /// never get raw touches; the only exception is a touch inside the visible text editor.
        /// </summary>
        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            var textEditorHitRect = new Rect();
            // With no editor the rectangle stays empty and contains no point.
            textEditor?.GetHitRect(textEditorHitRect);
            bool isTouchInTextEditorHitRect = textEditorHitRect.Contains((int)ev.GetX(), (int)ev.GetY());

            if (isTouchInTextEditorHitRect && IsTextEditorVisible)
            {
                // Let the visible text editor handle touches inside its own area.
                return false;
            }

            return true;
        }

        /// <summary>
        /// A touch while the text editor is open places its text; otherwise a drawing mode draws a
        /// new shape from where the touch goes down to where it goes up.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            var point = new Point(e.GetX(), e.GetY());
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    // With the editor open, clearing its focus fires TextEditorOnFocusChange,
                    // which turns the text into a shape and hides the editor; no drawing starts
                    // from that touch.
                    if (IsTextEditorVisible)
                        textEditor.ClearFocus();
                    else if (CurrentEditMode != EditMode.Text && CurrentEditMode != EditMode.Selection)
                    {
                        // The new shape view, and its shape, join the photo at once, before any
                        // movement.
                        CurrentShapeView = MakeNewShape();
                        AddShapeView(CurrentShapeView);
                        CurrentShapeView.TouchStart(point);
                    }
                    return true;
                case MotionEventActions.Move:
                    CurrentShapeView?.TouchMove(point);
                    return true;
                case MotionEventActions.Up:
                    // Up gives the shape its last point and ends the gesture; later Move events
                    // reach no shape until the next Down.
                    CurrentShapeView?.TouchUp(point);
                    CurrentShapeView = null;
                    return true;
            }
            // Any other action, such as Cancel, goes to the base handler.
            return base.OnTouchEvent(e);
        }

        private void BringCurrentShapeViewToFront()
        {
            // Moves the shape both in the view stack and to the end of Photo.PhotoShapes, so
            // RedrawShapes and saving also draw it last; CurrentShapeView must not be null.
            CurrentShapeView.BringToFront();
            Photo.PhotoShapes.Remove(CurrentShapeView.Shape);
            Photo.PhotoShapes.Add(CurrentShapeView.Shape);
        }

        private void ShowTextEditorView(string text = "")
        {
            // The editor is built once and reused while it remains a child; the text argument
            // replaces any previous content, and the empty default opens a blank editor.
            if (textEditor == null)
            {
                textEditor = new EditText(Context)
                {
                    LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent, GravityFlags.CenterVertical),
                };
                // Black at alpha 128 of 255 lets the photo show through at about half strength
                // behind the white text.
                textEditor.SetBackgroundColor(new Color(0, 0, 0, 128));
                textEditor.SetTextColor(Color.White);
                // Multi-line text with capitalised sentences; together with SetSingleLine(false)
                // and up to 100 lines, the editor grows downward instead of scrolling sideways.
                textEditor.InputType = InputTypes.ClassText | InputTypes.TextFlagCapSentences | InputTypes.TextFlagMultiLine;
                textEditor.Gravity = GravityFlags.Center;
                textEditor.TextSize = 22;
                textEditor.TextAlignment = Android.Views.TextAlignment.Center;
                textEditor.SetSingleLine(false);
                textEditor.SetMinLines(1);
                textEditor.SetMaxLines(100);
                textEditor.HorizontalScrollBarEnabled = false;
                textEditor.VerticalScrollBarEnabled = false;
                textEditor.SetHorizontallyScrolling(false);
                textEditor.SetTextIsSelectable(true);
                textEditor.Clickable = true;
                textEditor.Focusable = true;

                // Added after the shape views, so it sits above them.
                AddView(textEditor);
            }

            textEditor.Text = text;
            IsTextEditorVisible = true;
        }

        /// <summary>
        /// Turns the editor's text into a text shape at the editor's centre and hides the editor.
        /// When an existing text shape was being edited, that shape is removed and the new one
        /// slides back to the old position, where a fresh shape replaces it.
        /// </summary>
        private void TextEditorOnFocusChange(object sender, FocusChangeEventArgs focusChangeEventArgs)
        {
            // Centre of the editor in layout pixels; e.g. an editor at x 0, y 400, 1080 wide and
            // 120 high gives (540, 460).
            var centerTextEditor = new Point(textEditor.GetX() + textEditor.Width / 2d, textEditor.GetY() + textEditor.Height / 2d);
            var globalPoint = new Point(centerTextEditor.X, centerTextEditor.Y);

            // A non-null CurrentShapeView means an existing text shape was opened by
            // EditCurrentTextShapeView; its centre becomes the target of the return animation.
            bool isEditingTextShapeView = CurrentShapeView != null;
            string enteredText = textEditor.Text;

            if (isEditingTextShapeView)
            {
                globalPoint = CurrentShapeView.LocalToGlobal(CurrentShapeView.TextShape.Center);
                RemoveCurrentShapeView();
            }
            // Empty or whitespace-only text creates no shape, so clearing the text of an edited
            // shape deletes that shape.
            if (!string.IsNullOrWhiteSpace(enteredText))
            {
                var textShapeView = MakeNewShape();
                textShapeView.TextShape.Text = enteredText;
                AddShapeView(textShapeView);
                textShapeView.TouchStart(centerTextEditor, false);

                if (isEditingTextShapeView)
                {
                    // The animated view is swapped out afterwards because a view animation only
                    // shifts where it is drawn; the replacement is created at globalPoint so its
                    // stored position matches what is seen.
                    TranslateAnimateView(textShapeView, centerTextEditor, globalPoint, (view) =>
                    {
                        RemoveShapeView(view);
                        var tempShapeView = MakeNewShape();
                        tempShapeView.TextShape.Text = enteredText;
                        AddShapeView(tempShapeView);
                        tempShapeView.TouchStart(globalPoint, false);
                    });
                }
            }

            IsTextEditorVisible = false;
        }

        private void EditCurrentTextShapeView()
        {
            // Slides the current text shape from its centre to the middle of this layout, then
            // opens the editor holding its text. CurrentShapeView stays set, so the later focus
            // change knows an existing shape is being edited.
            var fromGlobalPoint = LocalToGlobal(CurrentShapeView.TextShape.Center);
            var toGlobalPoint = new Point(Width / 2.0f, Height / 2.0f);

            TranslateAnimateView(CurrentShapeView, fromGlobalPoint, toGlobalPoint, (view) =>
            {
                // Only the child view is removed here; the shape stays in ShapeViews and
                // Photo.PhotoShapes until TextEditorOnFocusChange calls RemoveCurrentShapeView.
                RemoveView(view);
                ShowTextEditorView(view.TextShape.Text);
            });
        }

        private void ShowTrashBinView(Point touchPoint)
        {
            // The bin is built once; every call then restyles it according to whether touchPoint
            // lies over it and changes CurrentShapeView's opacity, so CurrentShapeView must not be
            // null.
            if (trashBinView == null)
            {
                var bounds = ComputeBounds();
                // The bottom margin puts the 35 dp bin 5 dp above the image's lower edge; e.g. an
                // image view 1600 px high showing a 1200 px high image gives 200 px plus 5 dp.
                int marginButtonToGlide = ((imageView.Height - bounds.Height()) / 2) + CommonUtils.PixelsFromDp(5);
                trashBinView = new ImageView(Context)
                {
                    LayoutParameters = new LayoutParams(CommonUtils.PixelsFromDp(35), CommonUtils.PixelsFromDp(35), GravityFlags.Bottom | GravityFlags.CenterHorizontal)
                    {
                        BottomMargin = marginButtonToGlide
                    },
                };
                trashBinView.SetScaleType(ImageView.ScaleType.CenterInside);
                trashBinView.SetImageResource(Resource.Drawable.Trash);
                trashBinView.SetBackgroundResource(Resource.Drawable.editable_image_trashbin_background);
                trashBinView.HapticFeedbackEnabled = true;

                AddView(trashBinView);
            }

            trashBinView.BringToFront();

            if (IsTextShapeOnTrashBin(touchPoint))
            {
                if (isAlreadyOnTrashBin)
                {
                    return;
                }
                else
                {
                    // Red tint and border on the bin and 40 percent opacity on the shape mark the
                    // bin as hit.
                    var colorFilter = new PorterDuffColorFilter(Color.Red, PorterDuff.Mode.SrcIn);
                    (trashBinView.Background as GradientDrawable).SetStroke(CommonUtils.PixelsFromDp(2), Color.Red);
                    trashBinView.SetColorFilter(colorFilter);

                    CurrentShapeView.Alpha = 0.4f;
                    trashBinView.PerformHapticFeedback(FeedbackConstants.VirtualKey);

                    isAlreadyOnTrashBin = true;
                }
            }
            else
            {
                // Leaving the bin restores the white styling and full opacity on every call, not
                // only on exit.
                var colorFilter = new PorterDuffColorFilter(Color.White, PorterDuff.Mode.SrcIn);
                (trashBinView.Background as GradientDrawable).SetStroke(CommonUtils.PixelsFromDp(2), Color.White);
                trashBinView.SetColorFilter(colorFilter);

                CurrentShapeView.Alpha = 1f;
                isAlreadyOnTrashBin = false;
            }
        }

        private void HideTextShapeTrashBin()
        {
            if (trashBinView != null)
            {
                RemoveView(trashBinView);
            }
            // Nulling the field makes the next ShowTrashBinView build and place a new bin.
            trashBinView = null;
        }

        private bool IsTextShapeOnTrashBin(Point touchPoint)
        {
            var trashBinHitRect = new Rect();
            // With no bin the hit rectangle is empty, so no point counts as on it.
            trashBinView?.GetHitRect(trashBinHitRect);
            bool isTouchInTrashBinHitRect = trashBinHitRect.Contains((int)touchPoint.X, (int)touchPoint.Y);
            return isTouchInTrashBinHitRect;
        }

        private void TranslateAnimateView(EditableImageViewShape view, Point fromGlobalPoint, Point toGlobalPoint, Action<EditableImageViewShape> animationEnded)
        {
            // Moves the view by the difference between the two points, so only their offset
            // matters; e.g. from (540, 460) to (300, 200) shifts it by (-240, -260) from its
            // current position.
            isAnimatingTextShape = true;

            float fromX = view.GetX();
            float fromY = view.GetY();
            float toX = fromX + (float)(toGlobalPoint.X - fromGlobalPoint.X);
            float toY = fromY + (float)(toGlobalPoint.Y - fromGlobalPoint.Y);

            // Declared before assignment so the handler can unsubscribe itself, which makes the
            // callback run once per animation.
            EventHandler<Animation.AnimationEndEventArgs> ended = null;
            ended = (sender, args) =>
            {
                isAnimatingTextShape = false;
                (sender as TranslateAnimation).AnimationEnd -= ended;
                animationEnded?.Invoke(view);
            };

            // FillAfter keeps the view drawn at its end position until the callback removes or
            // replaces it.
            var animation = new TranslateAnimation(fromX, toX, fromY, toY)
            {
                Duration = AnimationDuration,
                FillAfter = true,
            };

            animation.AnimationEnd += ended;

            view.StartAnimation(animation);
        }

        private EditableImageViewShape MakeNewShape()
        {
            // Each shape view gets this layout's converters and fills the whole layout, so the
            // pixels it handles line up with the fractions ComputeBounds gives.
            var view = new EditableImageViewShape(Context, GlobalToLocal, LocalToGlobal, strokeColor, strokeWidth)
            {
                LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent)
            };
            view.SetEditMode(CurrentEditMode);
            return view;
        }

        private void RemoveCurrentShapeView()
        {
            // These helpers keep the child views, ShapeViews and Photo.PhotoShapes in step, so
            // shapes added or removed elsewhere should go through them.
            RemoveShapeView(CurrentShapeView);
            CurrentShapeView = null;
        }

        private void RemoveShapeView(EditableImageViewShape shapeView)
        {
            RemoveView(shapeView);
            ShapeViews.Remove(shapeView);
            // A shape not in the list leaves it unchanged, as List.Remove returns false.
            Photo.PhotoShapes.Remove(shapeView.Shape);
        }

        private void AddShapeView(EditableImageViewShape shapeView)
        {
            AddView(shapeView);
            ShapeViews.Add(shapeView);
            Photo.PhotoShapes.Add(shapeView.Shape);
        }

        private Rect ComputeBounds()
        {
            // Finds the rectangle the image fills when scaled to fit while keeping its aspect
            // ratio. E.g. a 4000x3000 image in a 1080x1920 layout has ratio 1.333; width 2560
            // exceeds 1080, so height is 810 and the rectangle spans top 555 to bottom 1365 across
            // the full width.
            var ratio = ((double)imageView.Drawable.IntrinsicWidth) / imageView.Drawable.IntrinsicHeight;
            var width = (int)(ratio * Height);

            if (width > Width)
            {
                // Too wide
                int height = (int)(Width / ratio);
                // Halving the size separately can lose a pixel to integer division when it is odd.
                return new Rect
                {
                    Left = 0,
                    Right = Width,
                    Top = Height / 2 - height / 2,
                    Bottom = Height / 2 + height / 2,
                };
            }
            else
            {
                // Too high
                return new Rect
                {
                    Left = Width / 2 - width / 2,
                    Right = Width / 2 + width / 2,
                    Top = 0,
                    Bottom = Height,
                };
            }
        }

        public Point GlobalToLocal(Point globalPoint)
        {
            // Maps layout pixels to fractions of the visible image, 0 at its left or top edge and
            // 1 at its right or bottom; points outside the image fall below 0 or above 1. With the
            // bounds above, (540, 960) becomes (0.5, 0.5).
            double x = globalPoint.X;
            double y = globalPoint.Y;

            var visibleBounds = ComputeBounds();

            x -= visibleBounds.Left;
            x /= visibleBounds.Right - visibleBounds.Left;

            y -= visibleBounds.Top;
            y /= visibleBounds.Bottom - visibleBounds.Top;

            return new Point(x, y);
        }

        public Point LocalToGlobal(Point localPoint)
        {
            // Inverse of GlobalToLocal; with the same bounds (0.5, 0.5) returns to (540, 960).
            double x = localPoint.X;
            double y = localPoint.Y;

            var visibleBounds = ComputeBounds();

            x *= visibleBounds.Right - visibleBounds.Left;
            x += visibleBounds.Left;

            y *= visibleBounds.Bottom - visibleBounds.Top;
            y += visibleBounds.Top;

            return new Point(x, y);
        }

        internal void OnSavePhotos(object sender, EventArgs e)
        {
            // Writes the current photo with its shapes, then raises PhotosSaved without raising
            // PhotoEdited.
            SavePhotoWithShapes(Photo);

            PhotosSaved?.Invoke(this, null);
        }

        internal void OnSaveChanges(object sender, EventArgs e)
        {
            SavePhotoChanges();
        }

        internal void OnDeleteShape(object sender, EventArgs e)
        {
            // PhotoFile decides which shape DeleteShape removes; the views are rebuilt so they
            // match the changed list.
            Photo.DeleteShape();
            RedrawShapes();
        }

        internal void OnSaveToAlbum(object sender, EventArgs e)
        {
            // Saving first means the album copy, taken from EditedImagePathTemp, holds the current
            // shapes.
            SavePhotoChanges();
            SaveImageToAlbum();
        }

        internal void OnSaveSignatureCropped(object sender, EventArgs e)
        {
            // Saves only the area around the free-form strokes, then raises PhotosSaved.
            SavePhotoWithShapesCropped(Photo);

            PhotosSaved?.Invoke(this, null);
        }

        private void SavePhotoChanges()
        {
            if (Photo != null)
            {
                SavePhotoWithShapes(Photo);
                PhotoEdited?.Invoke(this, Photo);
            }
        }

        private void SavePhotoWithShapes(PhotoFile photo)
        {
            // Always starts from the original file, so shapes are drawn once onto a clean copy and
            // not onto earlier edits. Shape fractions are scaled by the full bitmap size, since
            // the visible image shows the whole bitmap.
            try
            {
                // Text size in sp turned into screen pixels, then multiplied by ratioW so text
                // keeps its on-screen size relative to the image; e.g. 20 px on a 1080 px wide
                // display of a 4000 px image becomes about 74 px.
                var dpSize = TypedValue.ApplyDimension(ComplexUnitType.Sp, EditableImageViewShape.TEXT_SIZE, this.Resources.DisplayMetrics);

                var loadedBitmap = BitmapFactory.DecodeFile(photo.OriginalImagePath);
                // The copy with true is mutable ARGB, so a Canvas can draw on it.
                var bitmap = loadedBitmap.Copy(Bitmap.Config.Argb8888, true);

                var canvas = new Canvas(bitmap);

                var bounds = ComputeBounds();
                float ratioW = (float)canvas.Width / (float)bounds.Width();
                float ratioH = (float)canvas.Height / (float)bounds.Height();

                foreach (var shape in photo.PhotoShapes)
                {
                    var drawer = BaseShapeDrawer.Create(shape.ShapeType, touchSlop, dpSize * ratioW, strokeColor, strokeWidth);
                    drawer.Shape = shape;
                    drawer.GlobalToLocal = (point) => new Point(point.X / canvas.Width, point.Y / canvas.Height);
                    drawer.LocalToGlobal = (point) => new Point(point.X * canvas.Width, point.Y * canvas.Height);
                    drawer.OnDraw(canvas);
                }
                // Thumbnail and resized image go to the photo's temporary paths; the resized bytes
                // are also kept on the photo.
                PhotoUtils.SaveThumbnailImage(bitmap, photo.ThumbnailImagePathTemp);

                photo.EditedImageBytes = PhotoUtils.SaveResizedImage(bitmap, photo.EditedImagePathTemp);
                photo.IsEdited = true;

                // Disposing the bitmaps and collecting frees native pixel memory right away, since
                // every save decodes a full-size image.
                loadedBitmap.Dispose();
                bitmap.Dispose();

                GC.Collect();
            }
            catch (Exception e)
            {
                // Any failure is reported and swallowed; a failure before the files are written
                // leaves IsEdited as it was.
                CalbedexUtil.ReportError(e);
            }
        }

        private void SavePhotoWithShapesCropped(PhotoFile photo)
        {
            // Crops to the box around all free-form points plus 10 dp padding and draws the shapes
            // on a new blank bitmap of that size. The points are rewritten for the crop and
            // restored in finally, so the photo's shapes are unchanged afterwards.
            Bitmap loadedBitmap = null, bitmap = null, newBitmap = null;
            var originalPoints = new Dictionary<FreeFormShape, List<Point>>();
            try
            {
                var dpSize = TypedValue.ApplyDimension(ComplexUnitType.Sp, EditableImageViewShape.TEXT_SIZE, this.Resources.DisplayMetrics);

                loadedBitmap = BitmapFactory.DecodeFile(photo.OriginalImagePath);
                bitmap = loadedBitmap.Copy(Bitmap.Config.Argb8888, true);

                var bounds = ComputeBounds();

                var canvas = new Canvas(bitmap);

                float ratioW = (float)canvas.Width / (float)bounds.Width();
                float ratioH = (float)canvas.Height / (float)bounds.Height();


                // get cropped bounds
                Point padding = new Point(CommonUtils.PixelsFromDp(10), CommonUtils.PixelsFromDp(10));
                // Only FreeFormShape points count; with none, the full photo is saved as
                // SavePhotoWithShapes does.
                var points = Photo.PhotoShapes.SelectMany(shape => shape is FreeFormShape ? ((FreeFormShape)shape).Points : new List<Point>()).ToList();
                if (points.Count == 0)
                {
                    SavePhotoWithShapes(photo);
                    return;
                }
                var minPoint = new Point(points.Min(p => p.X), points.Min(p => p.Y));
                var maxPoint = new Point(points.Max(p => p.X), points.Max(p => p.Y));

                // Stored points are fractions, so they are scaled to pixels of the visible image
                // first.
                var sMinPoint = GetAbsolutePoint(bounds, minPoint);
                var sMaxPoint = GetAbsolutePoint(bounds, maxPoint);

                // Space outside the strokes minus padding on both sides, so the crop is the stroke
                // box plus padding; e.g. strokes from x 100 to 400 in a 1000 px wide image with 30
                // px padding give 100 + 600 - 60 = 640, and cropWidth 360.
                double width = sMinPoint.X + (bounds.Width() - sMaxPoint.X) - padding.X * 2;
                double height = sMinPoint.Y + (bounds.Height() - sMaxPoint.Y) - padding.Y * 2;

                double cropWidth = bounds.Width() - width;
                double cropHeight = bounds.Height() - height;

                // update points
                Rect croppedRect = new Rect(0, 0, (int)cropWidth, (int)cropHeight);

                foreach (var shape in Photo.PhotoShapes)
                {
                    if (shape is FreeFormShape freeFormShape)
                    {
                        // Each point list is copied before any point changes, so finally can
                        // restore it even after an exception.
                        originalPoints[freeFormShape] = freeFormShape.Points.ToList();
                        for (int i = 0; i < freeFormShape.Points.Count; i++)
                        {
                            var realPoint = GetAbsolutePoint(bounds, freeFormShape.Points[i]);
                            // Each point is shifted so the stroke box's corner lands at (padding,
                            // padding), then divided by the crop size; with the numbers above, x
                            // 100 becomes 30 and then 30/360.
                            var realPointDelta = new Point(realPoint.X - sMinPoint.X + padding.X, realPoint.Y - sMinPoint.Y + padding.Y);
                            var newPoint = GetRelativePoint(croppedRect, realPointDelta);
                            freeFormShape.Points[i] = newPoint;
                        }
                    }
                }

                // The new bitmap starts transparent, so the output holds only the shapes, not the
                // photo.
                newBitmap = Bitmap.CreateBitmap(croppedRect.Width(), croppedRect.Height(), Bitmap.Config.Argb8888);
                var newCanvas = new Canvas(newBitmap);

                foreach (var shape in photo.PhotoShapes)
                {
                    // Text size still uses the ratio to the full bitmap, not the crop.
                    var drawer = BaseShapeDrawer.Create(shape.ShapeType, touchSlop, dpSize * ratioW, strokeColor, strokeWidth);
                    drawer.Shape = shape;
                    drawer.GlobalToLocal = (point) => new Point(point.X / newCanvas.Width, point.Y / newCanvas.Height);
                    drawer.LocalToGlobal = (point) => new Point(point.X * newCanvas.Width, point.Y * newCanvas.Height);
                    drawer.OnDraw(newCanvas);
                }

                PhotoUtils.SaveThumbnailImage(newBitmap, photo.ThumbnailImagePathTemp);

                photo.EditedImageBytes = PhotoUtils.SaveResizedImage(newBitmap, photo.EditedImagePathTemp);
                photo.IsEdited = true;

                GC.Collect();
            }
            catch (Exception e)
            {
                CalbedexUtil.ReportError(e);
            }
            finally
            {
                // Puts every rewritten point back, whether or not the save succeeded.
                foreach (var saved in originalPoints)
                {
                    for (int i = 0; i < saved.Value.Count; i++)
                    {
                        saved.Key.Points[i] = saved.Value[i];
                    }
                }

                loadedBitmap?.Dispose();
                bitmap?.Dispose();
                newBitmap?.Dispose();
            }
        }

        private static Point GetAbsolutePoint(Rect canvas, Point point)
        {
            // Scales a fraction point to pixels of the rectangle's size, ignoring its offset;
            // GetRelativePoint below is its inverse.
            return new Point(point.X * canvas.Width(), point.Y * canvas.Height());
        }

        private static Point GetRelativePoint(Rect canvas, Point point)
        {
            return new Point(point.X / canvas.Width(), point.Y / canvas.Height());
        }

        public void SaveImageToAlbum()
        {
            // Copies the edited image into the public Pictures folder under a time-stamped name
            // with the edited file's extension, overwriting any file of that name, then broadcasts
            // a media scan so gallery apps list it.
            File root = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures);
            string rootDiretory = root.AbsolutePath;
            // Milliseconds in the stamp keep names apart for saves made in quick succession.
            string fileName = "Calbedex_" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + Path.GetExtension(Photo.EditedImagePathTemp);
            string filePath = Path.Combine(rootDiretory, fileName);
            try
            {
                System.IO.File.Copy(Photo.EditedImagePathTemp, filePath, true);
                var intent = new Intent(Intent.ActionMediaScannerScanFile);
                intent.SetData(Android.Net.Uri.FromFile(new File(filePath)));
                global::Xamarin.Forms.Forms.Context.SendBroadcast(intent);
                ShowSavedToAlbumToast();
            }
            catch (Exception e)
            {
                // Failures, such as a missing edited file, are reported and no toast is shown.
                CalbedexUtil.ReportError(e);
            }
        }

        private void ShowSavedToAlbumToast()
        {
            // Needs the Forms context to be an Activity, as the cast throws otherwise.
            var context = (Activity)global::Xamarin.Forms.Forms.Context;
            var windowManager = context.WindowManager;
            Android.Graphics.Point size = new Android.Graphics.Point();
            windowManager.DefaultDisplay.GetSize(size);
            int[] viewLocationOnScreen = new int[2];
            this.GetLocationOnScreen(viewLocationOnScreen);

            // The toast is offset from screen centre to this view's centre; e.g. a view centred at
            // (540, 1100) on a 1080x1920 screen gives offset (0, 140).
            var center = new Android.Graphics.Point(viewLocationOnScreen[0] + Width / 2, viewLocationOnScreen[1] + Height / 2);
            var relativeCenter = new Android.Graphics.Point(size.X / 2, size.Y / 2);
            //create the toast
            var toast = Toast.MakeText(context.ApplicationContext, L.T("Saved to album!"), ToastLength.Short);
            toast.SetGravity(GravityFlags.CenterHorizontal | GravityFlags.CenterVertical, center.X - relativeCenter.X, center.Y - relativeCenter.Y);
            toast.Show();
        }
    }
}
