/*
 * Draws an animated duplicate-code status indicator in the editor's corner margin and reacts to
 * the mouse over it. The constructor loads four frame lists from resources and pairs each image
 * with a registered opacity property. Every render draws all frames of all lists stacked in one
 * spot, so only the opacity values decide which frame shows. The FrameNumber setter writes those
 * opacities for the list picked by the mode. A timer advances the frame on each tick, and Render,
 * the mouse handlers and removal start and stop that animation.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.CodeRush.Common.Timers;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;
using DevExpress.CodeRush.UserControls;
using Image = DevExpress.ZenmeRix.Platform.Drawing.Image;
using Color = DevExpress.ZenmeRix.Platform.Drawing.Color;
using Cursor = DevExpress.ZenmeRix.Platform.Drawing.Cursor;
using Size = System.Drawing.Size;
using Rectangle = System.Drawing.Rectangle;

namespace CR_DuplicateCodeUI
{
	public class DuplicateCodeProgressViewAdornment : VisualObjectAdornment, IMouseSensitive
	{
		public DuplicateCodeProgressViewAdornment(ITextViewHintContainer container, string feature, TextView view, IElementFrame binding, AnimationMode animationMode, bool playAnimationForFoundState)
			: base(feature, binding)
		{
			_Container = container;
			_View = view;
			_Mode = animationMode;
			_PlayAnimationForFoundState = playAnimationForFoundState;
			// Any mode other than Paused, Clean and WaitingToCheck starts out active, and Found
			// does only when playback is requested; the timer is not started here, and the first
			// Render, which stops and restarts an active animation, is what starts it.
			_AnimationIsActive = (_Mode != AnimationMode.Paused && _Mode != AnimationMode.Clean && _Mode != AnimationMode.WaitingToCheck && (_Mode != AnimationMode.Found || playAnimationForFoundState));

			SetupDuplicateSearchingImages();
			SetupDuplicateFoundImages();
			SetupDuplicateCleanImages();
			SetupDuplicateWaitingImages();

			// Must run after all four lists are loaded, because the FrameNumber setter reads the
			// active list's count and writes opacities across every list.
			SetDefaultFrameNumber();

			_AnimationTimer = CodeRush.VSSettings.CreateTimer(100);
			_AnimationTimer.Tick += AnimationTimer_Tick;
		}

		private Bitmap GetResourceBitmap(string name)
		{
			return (Bitmap)Resource.ResourceManager.GetObject(name, Resource.Culture);
		}

		/// <summary>
		/// Pads single-digit frames to two digits: ("NoDuplicatesFound", 0) gives
		/// "NoDuplicatesFound_00", while frame 12 gives "NoDuplicatesFound_12".
		/// </summary>
		private string GetFrameName(string baseName, int frameNumber)
		{
			if (frameNumber >= 10)
				return string.Format("{0}_{1}", baseName, frameNumber);

			return string.Format("{0}_0{1}", baseName, frameNumber);
		}

		private Bitmap GetResourceBitmap(string baseName, int frameNumber)
		{
			string resourceName = GetFrameName(baseName, frameNumber);
			return GetResourceBitmap(resourceName);
		}

		private Bitmap GetDuplicateFoundImage(int frameNumber)
		{
			return GetResourceBitmap("DuplicatesDiscoveredFineMove", frameNumber);
		}

		private Bitmap GetDuplicateSearchingImage(int frameNumber)
		{
			return GetResourceBitmap("DuplicateCodeSearchingFine", frameNumber);
		}

		private Bitmap GetDuplicateCleanImage(int frameNumber)
		{
			return GetResourceBitmap("NoDuplicatesFound", frameNumber);
		}

		private Bitmap GetDuplicateWaitingImage(int frameNumber)
		{
			return GetResourceBitmap("WaitingForChangesSmall", frameNumber);
		}

		/// <summary>
		/// Returns an (image, opacity) pair for one frame, or a pair of nulls when the resource is
		/// missing or when conversion or registration throws; frame 0 of each list is registered
		/// opaque and the others transparent until FrameNumber rewrites them.
		/// </summary>
		private KeyValuePair<Image, DoubleProperty> GetImageInfo(string nameFormat, GetBitmapAction func, int imageIndex)
		{
			Bitmap bmp = func(imageIndex);
			if (bmp == null)
				return new KeyValuePair<Image, DoubleProperty>(null, null);

			try
			{
				// The clone, not the resource bitmap, is converted, since the finally block
				// disposes the resource bitmap on every path out of the try.
				Image image = Image.ConvertFrom(bmp.Clone(new Rectangle(0, 0, bmp.Width, bmp.Height), bmp.PixelFormat));
				// Need a unique name for each Property instance!!! 
				// Otherwise, CR will update the DuplicateCodeFoundOpacity0 every time you hover over the CodeRush icon; see: UpdateContext() method
				DoubleProperty property = RegisterProperty(string.Format(nameFormat, imageIndex), new DoubleProperty(imageIndex == 0 ? 1 : 0)) as DoubleProperty;
				return new KeyValuePair<Image, DoubleProperty>(image, property);
			}
			catch
			{
				return new KeyValuePair<Image, DoubleProperty>(null, null);
			}
			finally
			{
				bmp.Dispose();
			}
		}

		/// <summary>
		/// Frames are fetched by index from 0 to count-1 and appended in order, so a position in
		/// the list equals its frame number.
		/// </summary>
		private void LoadImages(List<KeyValuePair<Image, DoubleProperty>> list, int count, string nameFormat, GetBitmapAction func)
		{
			for (int i = 0; i < count; i++)
			{
				KeyValuePair<Image, DoubleProperty> item = GetImageInfo(nameFormat, func, i);
				list.Add(item);
			}
		}

		private void SetupDuplicateFoundImages()
		{
			_FoundImages = new List<KeyValuePair<Image, DoubleProperty>>();
			LoadImages(_FoundImages, 24, "DuplicateCodeFoundOpacity{0}", GetDuplicateFoundImage);
		}

		private void SetupDuplicateSearchingImages()
		{
			_SearchingImages = new List<KeyValuePair<Image, DoubleProperty>>();
			LoadImages(_SearchingImages, 12, "DuplicateCodeSearchingOpacity{0}", GetDuplicateSearchingImage);
		}

		private void SetupDuplicateCleanImages()
		{
			_CleanImages = new List<KeyValuePair<Image, DoubleProperty>>();
			LoadImages(_CleanImages, 1, "DuplicateCodeCleanOpacity{0}", GetDuplicateCleanImage);
		}

		private void SetupDuplicateWaitingImages()
		{
			_WaitingImages = new List<KeyValuePair<Image, DoubleProperty>>();
			LoadImages(_WaitingImages, 1, "WaitingForChangesSmall{0}", GetDuplicateWaitingImage);
		}

		/// <summary>
		/// Paused, and any mode other than Found, Clean and WaitingToCheck, uses the searching
		/// frames.
		/// </summary>
		private List<KeyValuePair<Image, DoubleProperty>> GetActiveImageList()
		{
			if (_Mode == AnimationMode.Found)
				return _FoundImages;
			if (_Mode == AnimationMode.Clean)
				return _CleanImages;
			if (_Mode == AnimationMode.WaitingToCheck)
				return _WaitingImages;
			return _SearchingImages;
		}

		/// <summary>
		/// Sets every opacity in imagesToCheck to 0, except index activeIndex when imagesToCheck is
		/// the active list itself; a null activeImages blanks the whole list.
		/// </summary>
		private void UpdateContext(List<KeyValuePair<Image, DoubleProperty>> imagesToCheck, List<KeyValuePair<Image, DoubleProperty>> activeImages, int activeIndex, double opacity)
		{
			for (int i = 0; i < imagesToCheck.Count; i++)
				imagesToCheck[i].Value.Value = ((activeImages != null) && (activeImages == imagesToCheck) && (i == activeIndex)) ? opacity : 0;
		}

		/// <summary>
		/// Run over all four lists so at most one frame in the adornment stays visible: active
		/// searching list, index 3, opacity 1.0 leaves searching frame 3 at 1 and every other frame
		/// at 0.
		/// </summary>
		private void UpdateContext(List<KeyValuePair<Image, DoubleProperty>> activeImages, int activeIndex, double opacity)
		{
			UpdateContext(_SearchingImages, activeImages, activeIndex, opacity);
			UpdateContext(_FoundImages, activeImages, activeIndex, opacity);
			UpdateContext(_CleanImages, activeImages, activeIndex, opacity);
			UpdateContext(_WaitingImages, activeImages, activeIndex, opacity);
		}

		/// <summary>
		/// Centres each frame using integer division, e.g. a 16x16 frame in an 18x18 margin lands
		/// at (1,1); without a positive size frames sit at the top-left.
		/// </summary>
		private Size AddImagesOnContext(IDrawingSurface context, Size size, List<KeyValuePair<Image, DoubleProperty>> images)
		{
			for (int i = 0; i < images.Count; i++)
			{
				Image image = images[i].Key;
				DoubleProperty property = images[i].Value;

				Rect destRect = new Rect(0, 0, image.Width, image.Height);
				if ((size.Width > 0) && (size.Height > 0))
					destRect = new Rect((size.Width - image.Width) / 2, (size.Height - image.Height) / 2, image.Width, image.Height);
				context.DrawImage(image, destRect, property);
			}

			return size;
		}

		private void PrepareContext(IDrawingSurface context)
		{
			// Falls back to a 17x17 box when the margin reports no size; otherwise the box is one
			// pixel smaller each way, so 18x18 gives 17x17.
			Size cornerMarginSize = CodeRush.Margins.GetCornerMarginSize(_View);
			Rect destRect = new Rect(0, 0, 17, 17);

			if ((cornerMarginSize.Width > 0) && (cornerMarginSize.Height > 0))
				destRect = new Rect(0, 0, cornerMarginSize.Width - 1, cornerMarginSize.Height - 1);

			System.Drawing.Color color = CodeRush.VSSettings.IndicatorMargin.BackgroundColor;
			System.Drawing.Color backgroundColor =
				color;
			context.DrawRectangle(Color.ConvertFrom(backgroundColor), 1, Colors.Gray, 0.4, 1, destRect);

			// Every frame of every list is drawn, each bound to its opacity property, so the
			// visible frame depends only on those property values.
			AddImagesOnContext(context, cornerMarginSize, _SearchingImages);
			AddImagesOnContext(context, cornerMarginSize, _FoundImages);
			AddImagesOnContext(context, cornerMarginSize, _CleanImages);
			AddImagesOnContext(context, cornerMarginSize, _WaitingImages);
		}

		private void StartPreview()
		{
			// No hint is shown while the IDE is inactive or when no container was given.
			if (!CodeRush.IDE.IsActive)
				return;
			if (_Container != null)
			{
				_Container.HintView = _View;
				CodeRush.Hints.ShowEditorHint(_Container, EditorHintShowOptions.AllowEmptyHint | EditorHintShowOptions.StayOpenWithoutHotZone);
			}
		}

		/// <summary>
		/// Unlike the constructor, this counts Found as still even when its playback was requested.
		/// </summary>
		private bool StateHasNoAnimation(AnimationMode mode)
		{
			return mode == AnimationMode.Found || mode == AnimationMode.Clean || mode == AnimationMode.Paused || mode == AnimationMode.WaitingToCheck;
		}

		private void SetDefaultFrameNumber()
		{
			// Found rests on frame 11 of its 24 frames; every other mode rests on frame 0.
			FrameNumber = (_Mode == AnimationMode.Found) ? 11 : 0;
		}

		private void StartAnimation()
		{
			// Each start begins again at frame 0; calling it while already active changes nothing.
			if (_AnimationIsActive)
				return;
			_AnimationIsActive = true;
			FrameNumber = 0;
			_AnimationTimer.Start();
		}

        #region OnEvent[]

        protected virtual void OnCursorGetter()
        {
            if (CursorGetter != null)
                CursorGetter(new CursorEventArgs());
        }

        protected virtual void OnCursorSetter()
        {
            if (CursorSetter != null)
                CursorSetter(new CursorEventArgs());
        }

        protected virtual void OnMouseDoubleClick()
        {
            if (MouseDoubleClick != null)
                MouseDoubleClick(null);
        }

        protected virtual void OnMouseDown()
        {
            if (MouseDown != null)
                MouseDown(null);
        }

        protected virtual void OnMouseEnter()
        {
            if (MouseEnter != null)
                MouseEnter(null);
        }

        protected virtual void OnMouseLeave()
        {
            if (MouseLeave != null)
                MouseLeave(null);
        }

        protected virtual void OnMouseMove()
        {
            if (MouseMove != null)
                MouseMove(null);
        }

        protected virtual void OnMouseUp()
        {
            if (MouseUp != null)
                MouseUp(null);
        }

        #endregion

        #region Overrides & private methods

		/// <summary>
		/// Detaches and stops the timer so no further tick changes frames once the visual is
		/// removed.
		/// </summary>
		public override void OnRemoveVisual()
		{
			base.OnRemoveVisual();
            if (_AnimationTimer != null)
			{
				_AnimationTimer.Tick -= AnimationTimer_Tick;
				_AnimationTimer.Stop();
			}
		}

		public void StopAnimation()
		{
			// A no-op when inactive; otherwise also restores the mode's default frame, which
			// rewrites all opacities.
			if (!_AnimationIsActive)
				return;
			_AnimationIsActive = false;
			_AnimationTimer.Stop();
			SetDefaultFrameNumber();
		}

		public override void Render(IDrawingSurface context)
		{
			// Animation is halted while the context is prepared and restored even if drawing
			// throws: an active one restarts from frame 0 with its timer running, an inactive one
			// gets its default frame reapplied.
			bool isActive = _AnimationIsActive;
			StopAnimation();
			try
			{
				PrepareContext(context);
			}
			finally
			{
				if (isActive)
					StartAnimation();
				else
					SetDefaultFrameNumber();
			}
		}

        public void OnDoubleClick(EditorMouseEventArgs ea)
        {
        }

        public void OnMouseDown(EditorMouseEventArgs ea)
        {
			CodeRush.Hints.CloseEditorHint();
			CodeRush.ToolWindows.Show<DuplicateCodeToolWindow>();
        }

        public void OnMouseEnter(EditorMouseEventArgs ea)
        {
			// Non-animated modes freeze on their default frame before the preview hint opens.
			if (StateHasNoAnimation(_Mode))
				StopAnimation();
			StartPreview();
        }

        public void OnMouseLeave(EditorMouseEventArgs ea)
        {
			// Clean is not excluded, so leaving restarts it; with its single frame every tick
			// wraps back to frame 0.
			if (_Mode != AnimationMode.Paused && _Mode != AnimationMode.WaitingToCheck && _Mode != AnimationMode.Found)
				StartAnimation();
        }

        public void OnMouseMove(EditorMouseEventArgs ea)
        {
        }

        public void OnMouseUp(EditorMouseEventArgs ea)
        {
        }

		private void AnimationTimer_Tick(object sender, EventArgs e)
		{
			// A Found adornment without requested playback stops on the first tick it receives.
			if (_Mode == AnimationMode.Found && !_PlayAnimationForFoundState)
			{
				StopAnimation();
				return;
			}
			// The setter wraps: searching frame 11 becomes 12, which exceeds 11 and resets to 0.
			FrameNumber++;
		}

        #endregion

        #region MouseSensitive

        public event CursorEventHandler CursorGetter;
        public event CursorEventHandler CursorSetter;
        public event EditorMouseEventHandler MouseDoubleClick;
        public event EditorMouseEventHandler MouseDown;
        public event EditorMouseEventHandler MouseEnter;
        public event EditorMouseEventHandler MouseLeave;
        public event EditorMouseEventHandler MouseMove;
        public event EditorMouseEventHandler MouseUp;

        #endregion MouseSensitive

        #region Properties

        private int FrameNumber
        {
            get { return _FrameNumber; }
			set
			{
				// _Mode is assigned only in the constructor, so an instance always animates the
				// same list.
				List<KeyValuePair<Image, DoubleProperty>> images = GetActiveImageList();
				int imagesCount = images.Count;
				if (value > imagesCount - 1)
					value = 0;

				_FrameNumber = value;

				// Paused shows the searching frames at half opacity.
				double opacity = (_Mode == AnimationMode.Paused) ? 0.5 : 1.0;
				UpdateContext(images, value, opacity);
			}
        }

        public Cursor Cursor
        {
            get { return Cursor.Arrow; }
        }

        #endregion

		/// <summary>
		/// Maps a frame index to its resource bitmap, or null when no resource has that name.
		/// </summary>
		private delegate Bitmap GetBitmapAction(int index);

        #region Fields

		private ITextViewHintContainer _Container;
		private AnimationMode _Mode;
		private ITimer _AnimationTimer;
		private TextView _View;
        private int _FrameNumber;

		private List<KeyValuePair<Image, DoubleProperty>> _SearchingImages;
		private List<KeyValuePair<Image, DoubleProperty>> _FoundImages;
		private List<KeyValuePair<Image, DoubleProperty>> _CleanImages;
		private List<KeyValuePair<Image, DoubleProperty>> _WaitingImages;

		/// <summary>
		/// True while the animation counts as running, including before the first Render has
		/// started the timer.
		/// </summary>
		private bool _AnimationIsActive;

		private bool _PlayAnimationForFoundState;

        #endregion
    }
}
