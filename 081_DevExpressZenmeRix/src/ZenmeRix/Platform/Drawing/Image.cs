using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace DevExpress.ZenmeRix.Platform.Drawing {
	/// <summary>
	/// A platform-neutral image: it keeps the platform images it was made from or converted to (a
	/// System.Drawing.Image, a WPF ImageSource), one per type, and converts to another platform's
	/// image through the converter that platform registered.
	/// </summary>
	public class Image {
		readonly List<object> _SpecificImages = new List<object>();

		public Image(object specificImage) {
			if (specificImage == null)
				throw new ArgumentNullException("specificImage");
			AddSpecificImage(specificImage);
		}

		/// <summary>
		/// The size of the image, as its first platform form reports it (every platform image has
		/// a Width and a Height).
		/// </summary>
		public double Width {
			get { return GetDimension("Width"); }
		}
		public double Height {
			get { return GetDimension("Height"); }
		}
		double GetDimension(string name) {
			object image = _SpecificImages[0];
			PropertyInfo property = image.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
			if (property == null)
				return 0d;
			return Convert.ToDouble(property.GetValue(image, null), CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// The kept platform image that is a T, or null.
		/// </summary>
		public object GetSpecificImage<T>() {
			foreach (object image in _SpecificImages)
				if (image is T)
					return image;
			return null;
		}

		/// <summary>
		/// Keeps one more platform form of this image, replacing the kept one of the same type.
		/// </summary>
		public void AddSpecificImage(object image) {
			if (image == null)
				return;
			_SpecificImages.RemoveAll(kept => kept.GetType() == image.GetType());
			_SpecificImages.Add(image);
		}

		/// <summary>
		/// The platform image of type T: the kept one, else one converted by the platform's
		/// converter; null when neither gives a T.
		/// </summary>
		public T ConvertTo<T>() where T : class {
			T image = GetSpecificImage<T>() as T;
			if (image != null)
				return image;
			return PlatformEngine.ConvertBack<T>(this);
		}

		/// <summary>The image's platform image of type T (null for a null image).</summary>
		public static T ConvertTo<T>(Image image) where T : class {
			return image == null ? null : image.ConvertTo<T>();
		}

		public static Image ConvertFrom(object platformImage) {
			if (platformImage == null)
				return null;
			return PlatformEngine.ConvertFromPlatform(platformImage) as Image ?? new Image(platformImage);
		}
	}
}
