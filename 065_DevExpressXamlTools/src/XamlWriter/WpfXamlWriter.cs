/*
 * Turns a WPF object tree into indented XAML text by walking each object's markup view. Simple
 * property values become attributes, while composite values and the content property become nested
 * property elements through WriteChildren and WriteInnerElement, which call back into
 * WriteObjectWithKey. Save resets per-call state and switches the thread culture to invariant for
 * the whole run. It can also wrap the object in the elements named in RootObject. Images, bitmaps
 * and meshes skip the general path and go to their own renderers. Brushes and pens used often
 * enough become StaticResource references, so SetResources must supply usage counts before Save,
 * and WriteResources assigns the keys that WriteBrush and the pen lookup later read.
 */
using DevExpress.XamlTools.Common.ReaderWmf;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Markup.Primitives;
using System.Windows.Media;

namespace DevExpress.XamlTools.XamlWriter {
	internal partial class WpfXamlWriter : IXamlWriter {
		/// <summary>
		/// Cache of the content-property name for each type, taken from its
		/// ContentPropertyAttribute. It is filled on first sight and kept across Save calls.
		/// </summary>
		readonly Dictionary<Type, string> contentProperties = new Dictionary<Type, string>();
		protected WpfXamlWriterSettings _settings;
		/// <summary>
		/// Current indentation in spaces. It starts at settings.StartIndent and changes only
		/// through IncreaseIndent and DecreaseIndent, so every increase must be paired with a
		/// decrease or later lines drift.
		/// </summary>
		int _indent = 0;
		/// <summary>
		/// Next numeric id for an automatically keyed brush. WriteResources sets it from
		/// ResourcesBrushStartIndex when it creates the key map, and ResetResources zeroes it.
		/// </summary>
		int _lastBrushAutoId = 0;
		int _lastPenAutoId = 0;
		/// <summary>
		/// True while at least one of the custom width or height values is non-null. The two
		/// setters below keep it in step.
		/// </summary>
		bool _isCustomRootElementSizeSet = false;
		string _rootElementCustomWidth;
		string _rootElementCustomHeight;
		/// <summary>
		/// Counter for generated image names. Save resets it to 0, and each use of
		/// DefaultImageUriFormatString increments it, so unnamed images in one Save get distinct
		/// names.
		/// </summary>
		int imageIndex;
		/// <summary>
		/// Number of elements, in write order, whose Width and Height are replaced by the custom
		/// strings. Save copies it into the current counter, and WriteObjectWithKey counts that
		/// down once per element. With a value of 1, only the first written element, the root, is
		/// changed.
		/// </summary>
		int _rootElementsForCustomSizeCount = 0;
		int _currentRootElementsForCustomSizeCount = 0;
		/// <summary>
		/// Subclasses set this to suppress the PresentationOptions:Freeze attribute completely.
		/// </summary>
		protected bool skipFrozenAttribute = false;
		/// <summary>
		/// Set by SetResources. When it is false, WriteResources still assigns keys but writes no
		/// resource elements.
		/// </summary>
		bool _writeResources;
		/// <summary>
		/// True until the first element of a Save is opened. It makes sure only that element can
		/// receive the root x:Key.
		/// </summary>
		bool _isFirstObject;
		/// <summary>
		/// Set once a Freeze attribute has been written. Only the first frozen Freezable in each
		/// Save gets the attribute and the namespace declaration.
		/// </summary>
		bool _isFrozenHandled = false;
		IResourceXamlWriterSettings _resourceXamlWriterSettings;
		/// <summary>
		/// Cached reflection handles for the non-public ConvertToString methods of the geometry
		/// types. They are looked up lazily on first use.
		/// </summary>
		MethodInfo _pathGeometryConvertToStringMethod;
		MethodInfo _streamGeometryConvertToStringMethod;
		const string PresentationOptionsNamespace = "xmlns:PresentationOptions=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation/options\"";
		/// <summary>
		/// Map from object to its registered name, built by Save from settings.NamedObjects. It is
		/// null when element names are not written, so every reader must check it for null first.
		/// </summary>
		protected Dictionary<object, string> _namedObjectValues;
		/// <summary>
		/// Usage counts per pen and per brush color, supplied by SetResources. These are compared
		/// against ResourcesCountLimit to decide which values become shared resources.
		/// </summary>
		Dictionary<Pen, int> _usedPans;
		Dictionary<Color, int> _usedSolidColorBrushes;
		/// <summary>
		/// Resource keys already assigned by WriteResources. They persist across Save calls until
		/// ResetResources clears them.
		/// </summary>
		Dictionary<Color, string> _solidColorBrushKeys;
		Dictionary<Pen, string> _penKeys;
		public int RootElementsForCustomSizeCount {
			get { return _rootElementsForCustomSizeCount; }
			set { _rootElementsForCustomSizeCount = value; }
		}
		/// <summary>
		/// Setting one dimension to null clears the custom-size flag only if the other dimension is
		/// also null.
		/// </summary>
		public string RootElementCustomWidth {
			get { return _rootElementCustomWidth; }
			set {
				if(value != null)
					_isCustomRootElementSizeSet = true;
				else if(_rootElementCustomHeight == null)
					_isCustomRootElementSizeSet = false;
				_rootElementCustomWidth = value;
			}
		}
		public string RootElementCustomHeight {
			get { return _rootElementCustomHeight; }
			set {
				if(value != null)
					_isCustomRootElementSizeSet = true;
				else if(_rootElementCustomWidth == null)
					_isCustomRootElementSizeSet = false;
				_rootElementCustomHeight = value;
			}
		}
		public IResourceXamlWriterSettings ResourceXamlWriterSettings {
			get { return _resourceXamlWriterSettings; }
			set { _resourceXamlWriterSettings = value; }
		}
		public WpfXamlWriterSettings Settings {
			get { return _settings; }
		}
		/// <summary>
		/// Indentation starts from the configured base indent, so output can be nested into
		/// surrounding text.
		/// </summary>
		public WpfXamlWriter(WpfXamlWriterSettings settings) {
			_indent = settings.StartIndent;
			_settings = settings;
		}
		public WpfXamlWriter(WpfXamlWriterSettings settings, IResourceXamlWriterSettings resourceXamlWriterSettings)
			: this(settings) {
			_resourceXamlWriterSettings = resourceXamlWriterSettings;
		}
		/// <summary>
		/// Only the first ContentPropertyAttribute found is cached. A type that has none is not
		/// cached and is scanned again each time it is written.
		/// </summary>
		void AddContentPropertyAttributeIfFound(MarkupObject markupObj, Type objectType) {
			if(contentProperties.ContainsKey(objectType))
				return;
			foreach(Attribute attribute in markupObj.Attributes) {
				ContentPropertyAttribute contentPropertyAttribute = attribute as ContentPropertyAttribute;
				if(contentPropertyAttribute != null) {
					contentProperties.Add(objectType, contentPropertyAttribute.Name);
					return;
				}
			}
		}
		/// <summary>
		/// The transform element is written one level deeper than the owning element's tag, inside
		/// its body.
		/// </summary>
		void AddIndentedTransformElement(string markupObjectName, Transform elementTransfrom, StringBuilder innerElementsText) {
			if(elementTransfrom == null)
				return;
			IncreaseIndent();
			AddTransformElement(elementTransfrom, markupObjectName, innerElementsText);
			DecreaseIndent();
		}
		void AddPresentationOptionsFreezable(object obj, StringBuilder sb) {
			Freezable f = (Freezable)obj;
			if(f.IsFrozen) {
				// The PresentationOptions namespace is declared inline unless XamlNamespace is
				// empty or already contains that declaration.
				if(_settings.XamlNamespace != "" && _settings.XamlNamespace.IndexOf(PresentationOptionsNamespace) == -1) {
					sb.Append(' ').Append(PresentationOptionsNamespace);
				}
				sb.Append(" PresentationOptions:Freeze=\"True\"");
				_isFrozenHandled = true;
			}
		}
		/// <summary>
		/// Identity transforms produce nothing. Any other transform is written as its full matrix
		/// (M11 M12 M21 M22 OffsetX OffsetY), so the transform's original type is not kept.
		/// </summary>
		void AddTransformElement(Transform transfrom, string rootElement, StringBuilder sb) {
			if(transfrom == null || transfrom.Value.IsIdentity)
				return;
			Matrix m = transfrom.Value;
			// The numbers are formatted with the current culture, which Save has set to invariant,
			// so decimals use '.'.
			sb.Append(string.Format("{0}<{1}.RenderTransform>{2}", IndentString, rootElement, Environment.NewLine));
			IncreaseIndent();
			sb.Append(string.Format("{0}<MatrixTransform Matrix=\"{1} {2} {3} {4} {5} {6}\"/>{7}", IndentString, m.M11, m.M12, m.M21, m.M22, m.OffsetX, m.OffsetY, Environment.NewLine));
			DecreaseIndent();
			sb.Append(string.Format("{0}</{1}.RenderTransform>{2}", IndentString, rootElement, Environment.NewLine));
		}
		/// <summary>
		/// Flattens a geometry group into one path-data string. The fill-rule prefix is written
		/// only while the builder is empty: "F1" for Nonzero and "F0" otherwise. Nested groups
		/// therefore add no prefix of their own, and their own fill rule is ignored.
		/// </summary>
		void AppendGeometryGroupXaml(StringBuilder pathData, GeometryGroup pathGeometryGroup) {
			if(pathData.Length == 0) {
				pathData.Append(pathGeometryGroup.FillRule == FillRule.Nonzero ? "F1" : "F0");
			}
			foreach(Geometry g in pathGeometryGroup.Children) {
				string str = "";
				// Geometry types other than groups, PathGeometry and StreamGeometry leave the
				// string empty and contribute nothing.
				if(g is GeometryGroup) AppendGeometryGroupXaml(pathData, g as GeometryGroup);
				else if(g is PathGeometry) str = GetPathGeometryXaml(g as PathGeometry);
				else if(g is StreamGeometry) str = GetStreamGeometryXaml(g as StreamGeometry);
				if(str != "") {
					// Each child's own two-character fill-rule prefix is removed, so the combined
					// data has only the single prefix written at the start.
					if(str[0] == 'F') str = str.Substring(2);
					pathData.Append(str);
					// A space follows every child. GetGeometryXaml removes the final one.
					pathData.Append(" ");
				}
			}
		}
		string GetColorText(Color color) {
			string str;
			if(_settings.UseColorNames) {
				// Packs the color as 0xAARRGGBB to look up a named color. Opaque red (A=255,
				// R=255, G=0, B=0) gives the key 0xFFFF0000. If there is no match, it falls back
				// to Color.ToString, which gives "#AARRGGBB".
				if(!KnownColors.TryGetValue((uint)color.A << 24 | (uint)color.R << 16 | (uint)color.G << 8 | (uint)color.B, out str))
					str = color.ToString();
			} else
				str = color.ToString();
			return str;
		}
		/// <summary>
		/// Values that are not double or float are returned through ToString. Floats are widened to
		/// double only for the tests below, and the original boxed value is what gets formatted.
		/// </summary>
		string GetDoubleText(object propertyValue) {
			if(!(propertyValue is double || propertyValue is float))
				return propertyValue.ToString();
			string val;
			double number;
			if(propertyValue is float)
				number = Convert.ToDouble((float)propertyValue);
			else
				number = (double)propertyValue;
			// Whole numbers are written without decimals, so 3.0 becomes "3".
			if(number % 1 == 0)
				val = string.Format("{0:0}", propertyValue);
			else if(_settings.NumberFormatString == "0" && number < 1 && number > -1)
				val = string.Format(CultureInfo.InvariantCulture, "{0:0.0}", propertyValue);
			else {
				val = string.Format(CultureInfo.InvariantCulture, _settings.FullNumberFormatString, propertyValue);
				// Trims trailing zeros only when the text has a decimal point, so "100" is left
				// alone. With a result of "1.500", the loop backs up to '5' and gives "1.5".
				if(val.Contains(".") && val.Length > 1 && val.EndsWith("0")) {
					int lastCharIndex = val.Length - 1;
					char lastChar = val[lastCharIndex];
					// The scan always stops at or before the '.', because the text is known to
					// contain one.
					while(lastChar == '0' && lastCharIndex >= 0) {
						lastCharIndex--;
						lastChar = val[lastCharIndex];
					}
					val = val.Substring(0, lastCharIndex + 1);
					// If every fractional digit was zero, the bare decimal point is dropped too,
					// so "2." becomes "2".
					if(val.EndsWith(".")) {
						val = val.Substring(0, val.Length - 1);
					}
				}
			}
			return val;
		}
		/// <summary>
		/// Returns "" for geometry types it does not handle. Callers treat "" as "write no Data,
		/// Geometry or Figures attribute".
		/// </summary>
		string GetGeometryXaml(Geometry geometryData) {
			string geometryStr = "";
			if(geometryData is PathGeometry || geometryData is StreamGeometry) {
				if(geometryData is PathGeometry)
					geometryStr = GetPathGeometryXaml(geometryData as PathGeometry);
				else
					geometryStr = GetStreamGeometryXaml(geometryData as StreamGeometry);
			} else if(geometryData is GeometryGroup) {
				GeometryGroup gr = geometryData as GeometryGroup;
				StringBuilder pathData = new StringBuilder();
				AppendGeometryGroupXaml(pathData, gr);
				// Removes the trailing space left by AppendGeometryGroupXaml.
				if(pathData.Length > 0) pathData.Remove(pathData.Length - 1, 1);
				geometryStr = pathData.ToString();
			}
			// A positive MaxDataTextLength cuts long path data and appends "..."; zero or a
			// negative value means no limit.
			if(_settings.MaxDataTextLength > 0 && geometryStr.Length > _settings.MaxDataTextLength)
				geometryStr = geometryStr.Substring(0, _settings.MaxDataTextLength) + "...";
			return geometryStr;
		}
		/// <summary>
		/// Returns null when the color has no name. WriteResources then falls back to a numeric
		/// key.
		/// </summary>
		string GetKnownColorText(Color color) {
			int colorValue = color.A << 24 | color.R << 16 | color.G << 8 | color.B;
			string colorString = null;
			KnownColors.TryGetValue((uint)colorValue, out colorString);
			return colorString;
		}
		/// <summary>
		/// Requires _namedObjectValues to be non-null, which every caller checks. An unregistered
		/// object yields "". A registered name is passed through NameFormatString as argument {0},
		/// then through XamlHelper.CheckXamlName.
		/// </summary>
		string GetObjectName(object namedObject) {
			string nameValue = null;
			if(_namedObjectValues.TryGetValue(namedObject, out nameValue)) {
				if(!string.IsNullOrEmpty(_settings.NameFormatString))
					nameValue = string.Format(_settings.NameFormatString, nameValue);
				nameValue = DevExpress.XamlTools.Utilities.XamlHelper.CheckXamlName(ref nameValue);
			} else {
				nameValue = string.Empty;
			}
			return nameValue;
		}
		string GetPathGeometryXaml(PathGeometry pathGeometry) {
			if(pathGeometry == null)
				return "";
			try {
				// The non-public ConvertToString overload is used so that NumberFormatString
				// controls the precision of the coordinates. If the format is empty or the method
				// is not found, invariant ToString is used instead.
				if(_pathGeometryConvertToStringMethod == null) _pathGeometryConvertToStringMethod = typeof(PathGeometry).GetMethod("ConvertToString", BindingFlags.NonPublic | BindingFlags.Instance);
				if(string.IsNullOrEmpty(_settings.NumberFormatString) || _pathGeometryConvertToStringMethod == null)
					return pathGeometry.ToString(CultureInfo.InvariantCulture);
				else
					return (string)_pathGeometryConvertToStringMethod.Invoke(pathGeometry, new object[] { _settings.NumberFormatString, CultureInfo.InvariantCulture });
			} catch {
				return pathGeometry.ToString();
			}
		}
		/// <summary>
		/// A NaN offset means "not set", which is what Canvas.GetLeft and Canvas.GetTop return for
		/// unset positions. A zero total produces no attribute. With value 10 and offset 5, the
		/// result is the format string filled with "15".
		/// </summary>
		string GetPropertyAssignment(double value, double offset, string assignmentStr) {
			double num = value;
			if(!double.IsNaN(offset))
				num += offset;
			if(num != 0)
				return string.Format(CultureInfo.InvariantCulture, assignmentStr, GetDoubleText(num));
			return "";
		}
		string GetStreamGeometryXaml(StreamGeometry streamGeometry) {
			if(streamGeometry == null)
				return "";
			try {
				// Same reflection and fallback strategy as GetPathGeometryXaml, applied to
				// StreamGeometry.
				if(_streamGeometryConvertToStringMethod == null) _streamGeometryConvertToStringMethod = typeof(StreamGeometry).GetMethod("ConvertToString", BindingFlags.NonPublic | BindingFlags.Instance);
				if(string.IsNullOrEmpty(_settings.NumberFormatString) || _streamGeometryConvertToStringMethod == null)
					return streamGeometry.ToString(CultureInfo.InvariantCulture);
				else
					return (string)_streamGeometryConvertToStringMethod.Invoke(streamGeometry, new object[] { _settings.NumberFormatString, CultureInfo.InvariantCulture });
			} catch {
				return streamGeometry.ToString();
			}
		}
		/// <summary>
		/// Decides between "Name" and "x:Name". Only framework elements have a Name property; other
		/// objects need the XAML-language x:Name.
		/// </summary>
		bool HasNameProperty(object obj) {
			return obj is System.Windows.FrameworkElement || obj is System.Windows.FrameworkContentElement;
		}
		/// <summary>
		/// Escapes XML special characters and drops control characters. Both '\n' and '\r' are
		/// written as numeric character references. If any brace is present, the text gets a "{}"
		/// prefix so XAML does not read it as a markup extension.
		/// </summary>
		static string HtmlEncode(string text) {
			string value;
			if(text.Length > 0) {
				value = "";
				bool hasFormatParameter = false;
				for(int i = 0; i < text.Length; i++) {
					char ch = text[i];
					switch(ch) {
						case '&':
							value = value + "&amp;";
							break;
						case '\'':
							value = value + "&apos;";
							break;
						case '\"':
							value = value + "&quot;";
							break;
						case '<':
							value = value + "&lt;";
							break;
						case '>':
							value = value + "&gt;";
							break;
						case '\n':
							value = value + "&#10;";
							break;
						case '\r':
							value = value + "&#13;";
							break;
						default:
							if(ch == '{' || ch == '}') hasFormatParameter = true;
							// Tab and the other control characters below 32 are dropped entirely,
							// apart from '\n' and '\r', which are handled above.
							if(ch < 32) {
								if(value == null)
									value = "";
								break;
							}
							value += ch.ToString();
							break;
					}
				}
				if(hasFormatParameter) value = "{}" + value;
			} else
				value = text;
			return value;
		}
		/// <summary>
		/// Objects matching this test never go through general markup serialization;
		/// SmartRenderImage handles them.
		/// </summary>
		static bool IsImage(object obj) {
			return ObjectIsImageWithoutDrawingImageSource(obj) || obj is ImageDrawing || obj is System.Windows.Media.Imaging.BitmapImage || obj is System.Windows.Media.Media3D.MeshGeometry3D;
		}
		/// <summary>
		/// True only for a pure translation: an identity 2x2 part with a non-zero offset. For
		/// example (1,0,0,1,10,0) is a translation, while identity and any scale or rotation are
		/// not.
		/// </summary>
		bool IsTranslateTransform(Transform transfrom) {
			Matrix transfromMatrix = transfrom.Value;
			return !transfromMatrix.IsIdentity && transfromMatrix.M11 == 1 && transfromMatrix.M12 == 0 && transfromMatrix.M21 == 0 && transfromMatrix.M22 == 1;
		}
		/// <summary>
		/// A null value counts as already added, so Save skips null entries in NamedObjects. For a
		/// duplicate object, the first name enumerated wins.
		/// </summary>
		bool ObjectAlreadyAdded(object oneObject) {
			return oneObject == null || _namedObjectValues.ContainsKey(oneObject);
		}
		/// <summary>
		/// An Image whose Source is a DrawingImage goes through the general path, so that its
		/// drawing is serialized as markup and not as a bitmap reference.
		/// </summary>
		static bool ObjectIsImageWithoutDrawingImageSource(object obj) {
			return obj is System.Windows.Controls.Image && ((System.Windows.Controls.Image)obj).Source is System.Windows.Media.DrawingImage == false;
		}
		void RenderMeshGeometry3D(System.Windows.Media.Media3D.MeshGeometry3D meshGeometry3D, StringBuilder sb) {
			sb.Append(IndentString);
			sb.Append("<MeshGeometry3D ");
			// Continuation lines line up under the first attribute. With _indent 4 and the
			// 16-character tag prefix, later attributes start at column 20.
			int indent = _indent + "<MeshGeometry3D ".Length;
			var positions = meshGeometry3D.Positions;
			var triangleIndices = meshGeometry3D.TriangleIndices;
			var normals = meshGeometry3D.Normals;
			var textureCoordinates = meshGeometry3D.TextureCoordinates;
			// Empty or null collections are left out. Each later attribute starts on a new line
			// only if an earlier one was written, which avoids a blank first line.
			bool writePositions = (positions != null && positions.Count > 0);
			bool writeTriangleIndices = (triangleIndices != null && triangleIndices.Count > 0);
			bool writeNormals = (normals != null && normals.Count > 0);
			bool writeTextureCoordinates = (textureCoordinates != null && textureCoordinates.Count > 0);
			if(writePositions) {
				sb.Append("Positions=\"");
				WriteCollection(positions, sb);
				sb.Append("\"");
				if(writeTriangleIndices || writeNormals || writeTextureCoordinates) sb.AppendLine();
			}
			if(writeTriangleIndices) {
				if(writePositions) sb.Append(GetIndentString(indent));
				sb.Append("TriangleIndices=\"");
				WriteCollection(triangleIndices, sb);
				sb.Append('\"');
				if(writeNormals || writeTextureCoordinates) sb.AppendLine();
			}
			if(writeNormals) {
				if(writePositions || writeTriangleIndices) sb.Append(GetIndentString(indent));
				sb.Append("Normals=\"");
				WriteCollection(normals, sb);
				sb.Append("\"");
				if(writeTextureCoordinates) sb.AppendLine();
			}
			if(writeTextureCoordinates) {
				if(writePositions | writeTriangleIndices | writeNormals) sb.Append(GetIndentString(indent));
				sb.Append("TextureCoordinates=\"");
				WriteCollection(textureCoordinates, sb);
				sb.Append("\"");
			}
			// Ends with a literal CRLF, unlike the other writers, which use Environment.NewLine.
			sb.Append("/>\r\n");
		}
		/// <summary>
		/// Checks types in the same order as IsImage, so each object IsImage accepts matches
		/// exactly one branch.
		/// </summary>
		void SmartRenderImage(object obj, StringBuilder sb) {
			if(ObjectIsImageWithoutDrawingImageSource(obj))
				RenderImage(obj as System.Windows.Controls.Image, sb);
			else if(obj is ImageDrawing)
				RenderImageDrawing(obj as ImageDrawing, sb);
			else if(obj is System.Windows.Media.Imaging.BitmapImage)
				RenderBitmapImage(obj as System.Windows.Media.Imaging.BitmapImage, null, sb);
			else if(obj is System.Windows.Media.Media3D.MeshGeometry3D)
				RenderMeshGeometry3D((System.Windows.Media.Media3D.MeshGeometry3D)obj, sb);
		}
		/// <summary>
		/// Emits a StaticResource reference only when resources are enabled, keys exist and this
		/// color's usage count reaches the limit. Example: with a limit of 3 and a color used 5
		/// times, the attribute points at the key WriteResources assigned. Otherwise it returns
		/// false and the caller writes the color inline.
		/// </summary>
		bool WriteBrush(StringBuilder sb, string propetryName, object propertyValue) {
			if(_resourceXamlWriterSettings == null || _resourceXamlWriterSettings.ResourcesCountLimit <= 0 || !(propertyValue is SolidColorBrush) || _solidColorBrushKeys == null) return false;
			int brushWeight;
			SolidColorBrush brush = (SolidColorBrush)propertyValue;
			if(!_usedSolidColorBrushes.TryGetValue(brush.Color, out brushWeight)) return false;
			if(brushWeight < _resourceXamlWriterSettings.ResourcesCountLimit) return false;
			// The doubled braces in the format string produce a literal "{StaticResource key}".
			sb.AppendFormat(" {0}=\"{{StaticResource {1}}}\"", propetryName, _solidColorBrushKeys[brush.Color]);
			return true;
		}
		void WriteCanvasPosition(System.Windows.UIElement uiElement, StringBuilder sb, Transform transform) {
			if(uiElement == null) return;
			// Folds the translation into any existing Canvas.Left or Canvas.Top. With OffsetX 10
			// and Canvas.Left 5, the attribute is Canvas.Left="15". A zero total is omitted.
			string offsetX = GetPropertyAssignment(transform.Value.OffsetX, Canvas.GetLeft(uiElement), " Canvas.Left=\"{0}\"");
			string offsetY = GetPropertyAssignment(transform.Value.OffsetY, Canvas.GetTop(uiElement), " Canvas.Top=\"{0}\"");
			sb.Append(offsetX).Append(offsetY);
		}
		/// <summary>
		/// Lists write each item in order. Dictionaries pass each key along, and only non-empty
		/// string keys become x:Key. Any other composite value is written as a single object.
		/// </summary>
		void WriteChildren(StringBuilder sb, MarkupProperty markupProp) {
			if(!markupProp.IsComposite) {
				WriteObject(markupProp.Value, sb);
				return;
			}
			IList children = markupProp.Value as IList;
			IDictionary dictionary = markupProp.Value as IDictionary;
			if(children != null) {
				foreach(object child in children) {
					WriteObject(child, sb);
				}
			} else if(dictionary != null) {
				foreach(object key in dictionary.Keys) {
					WriteObjectWithKey(key, dictionary[key], sb);
				}
			} else
				WriteObject(markupProp.Value, sb);
		}
		void WriteCollection<T>(T collection, StringBuilder sb) where T : IList {
			if(collection == null || collection.Count == 0)
				return;
			int count = collection.Count;
			int lastItemIndex = count - 1;
			// The type of the first element decides the format for the whole collection. Integral
			// items are joined with ToString, and anything else goes through
			// FullNumberFormatString in the invariant culture, separated by single spaces.
			if(collection[0] is int || collection[0] is long || collection[0] is byte) {
				for(int i = 0; i < count; i++) {
					sb.Append(collection[i].ToString());
					if(i < lastItemIndex) {
						sb.Append(' ');
					}
				}
			} else {
				string formatStr = _settings.FullNumberFormatString;
				for(int i = 0; i < count; i++) {
					sb.AppendFormat(CultureInfo.InvariantCulture, formatStr, collection[i]);
					if(i < lastItemIndex) {
						sb.Append(' ');
					}
				}
			}
		}
		void WriteCollectionWithPropertyName<T>(T collection, StringBuilder sb, string propertyName) where T : IList {
			sb.Append(' ').Append(propertyName).Append("=\"");
			WriteCollection(collection, sb);
			sb.Append('\"');
		}
		void WriteObject(object obj, StringBuilder sb, bool isRoot) {
			WriteObjectWithKey(null, obj, sb, isRoot);
		}
		void WriteObject(object obj, StringBuilder sb) {
			WriteObjectWithKey(null, obj, sb, false);
		}
		void WriteObjectWithKey(object key, object obj, StringBuilder sb) {
			WriteObjectWithKey(key, obj, sb, false);
		}
		/// <summary>
		/// Only the root element receives the resource block, one level inside its tag.
		/// </summary>
		void WriteIndentedRootResources(bool isRoot, string markupObjectName, StringBuilder innerElementsText) {
			if(!isRoot)
				return;
			IncreaseIndent();
			WriteResources(markupObjectName, innerElementsText);
			DecreaseIndent();
		}
		/// <summary>
		/// Names registered through NamedObjects take priority over an element's own Name.
		/// Returning true tells the caller to skip the "Name" markup property, so the name is not
		/// written twice.
		/// </summary>
		bool WriteNameProperty(object obj, StringBuilder sb) {
			if(!_settings.WriteElementNames)
				return false;
			bool hasNameProperty = HasNameProperty(obj);
			if(_namedObjectValues != null) {
				string namedObjectValue = GetObjectName(obj);
				if(!string.IsNullOrEmpty(namedObjectValue)) {
					// Objects that are not framework elements get "x:Name", because they have no
					// Name property.
					sb.AppendFormat(" {0}Name=\"{1}\"", hasNameProperty ? "" : "x:", namedObjectValue);
					return true;
				}
			}
			if(obj is FrameworkElement) {
				string name = ((FrameworkElement)obj).Name;
				if(!string.IsNullOrEmpty(name)) {
					if(!string.IsNullOrEmpty(_settings.NameFormatString))
						name = string.Format(_settings.NameFormatString, name);
					sb.AppendFormat(" Name=\"{0}\"", name);
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Without a configured key, the key is the type name plus "1", for example
		/// "DrawingImage1". The ResolveResourceKey callback, if set, may replace it.
		/// </summary>
		void WriteResourceKey(object obj, StringBuilder sb, string markupObjectName) {
			string resouceKeyStr;
			if(!string.IsNullOrEmpty(_settings.RootElementKeyValue))
				resouceKeyStr = _settings.RootElementKeyValue;
			else
				resouceKeyStr = markupObjectName + "1";
			if(_resourceXamlWriterSettings != null && _resourceXamlWriterSettings.ResolveResourceKey != null)
				resouceKeyStr = _resourceXamlWriterSettings.ResolveResourceKey(obj, resouceKeyStr);
			sb.AppendFormat(" x:Key=\"{0}\"", resouceKeyStr);
		}
		/// <summary>
		/// Clears only the assigned keys and id counters, not the usage counts. The next
		/// WriteResources assigns keys again from the start indices.
		/// </summary>
		public void ResetResources() {
			_solidColorBrushKeys = null;
			_penKeys = null;
			_lastBrushAutoId = 0;
			_lastPenAutoId = 0;
		}
		public string Save(object obj) {
			// Numbers and colors are formatted through ToString and string.Format in many places,
			// so the invariant culture is forced for the whole run. The finally block below
			// restores the caller's culture even if writing throws.
			CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
			imageIndex = 0;
			_isFirstObject = true;
			_isFrozenHandled = false;
			// The custom root size countdown is armed only when a custom size is set and the
			// runtime type is not named "SilverlightXamlWriter".
			if(_isCustomRootElementSizeSet && this.GetType().Name != "SilverlightXamlWriter")
				_currentRootElementsForCustomSizeCount = RootElementsForCustomSizeCount;
			StringBuilder sb = new StringBuilder();
			try {
				#region Named elements
				// Inverts the name-to-object settings map into the object-to-name lookup that
				// GetObjectName uses.
				if(_settings.WriteElementNames && _settings.NamedObjects != null) {
					_namedObjectValues = new Dictionary<object, string>();
					Dictionary<string, object> namedObjectsDictionary = _settings.NamedObjects;
					foreach(string namedObjectName in namedObjectsDictionary.Keys) {
						var namedObjectValue = namedObjectsDictionary[namedObjectName];
						if(ObjectAlreadyAdded(namedObjectValue))
							continue;
						_namedObjectValues.Add(namedObjectValue, namedObjectName);
					}
				} else
					_namedObjectValues = null;
				#endregion Named elements
				if(_settings.StartComment != "") {
					string startCommentStr;
					// A comment that already starts with "<!--" is written as given; any other
					// text is wrapped in comment delimiters.
					if(_settings.StartComment.StartsWith("<!--"))
						startCommentStr = _settings.StartComment;
					else
						startCommentStr = string.Format("<!-- {0} -->", _settings.StartComment);
					sb.Append(startCommentStr);
					sb.Append(Environment.NewLine);
				}
				// An empty RootObject, or one equal to the object's own type name, makes the
				// object itself the root, so it receives the namespace and the resources.
				if(string.IsNullOrEmpty(_settings.RootObject) || _settings.RootObject == obj.GetType().Name) {
					WriteObject(obj, sb, true);

				} else {
					// Otherwise RootObject is a ';'-separated list of wrapper elements.
					// "Viewbox;Canvas" nests the object inside Canvas inside Viewbox. Only the
					// first wrapper gets the namespace and the resource block, and empty segments
					// are skipped both when opening and when closing.
					string[] objectNames = _settings.RootObject.Split(';');
					string currentName;
					for(int i = 0; i < objectNames.Length; i++) {
						currentName = objectNames[i].Trim();
						if(currentName == "")
							continue;
						sb.AppendFormat("{0}<{1}", IndentString, currentName);
						if(i == 0 && !string.IsNullOrEmpty(_settings.XamlNamespace))
						{
							sb.Append(' ').Append(_settings.XamlNamespace);
						}
						sb.Append('>');
						sb.Append(Environment.NewLine);
						IncreaseIndent();
						if(i == 0)
							WriteResources(currentName, sb);
					}
					WriteObject(obj, sb, false);
					// Closes the wrappers in reverse order, reducing the indent before each
					// closing tag so it lines up with its opening tag.
					for(int i = objectNames.Length - 1; i >= 0; i--) {
						currentName = objectNames[i].Trim();
						if(currentName == "")
							continue;
						DecreaseIndent();
						sb.AppendFormat("{0}</{1}>", IndentString, currentName);
						if(i < objectNames.Length)
							sb.Append(Environment.NewLine);
					}
				}
			} finally {
				Thread.CurrentThread.CurrentCulture = currentCulture;
			}
			return sb.ToString();
		}
		/// <summary>
		/// Must be called before Save for resource output. The counts decide which brush colors and
		/// pens reach ResourcesCountLimit and become shared resources.
		/// </summary>
		public void SetResources(Dictionary<Color, int> usedSolidColorBrushes, Dictionary<Pen, int> usedPans, bool writeResources) {
			_usedPans = usedPans;
			_usedSolidColorBrushes = usedSolidColorBrushes;
			_writeResources = writeResources;
		}
		/// <summary>
		/// Writes one element: opening tag and attributes, then special cases, then property
		/// elements and content into a separate builder, and finally closes the tag. It calls
		/// itself recursively through WriteChildren and WriteInnerElement.
		/// </summary>
		protected virtual void WriteObjectWithKey(object key, object obj, StringBuilder sb, bool isRoot) {
			#region Image
			// Images are written completely by the dedicated renderers. The key, Freeze and root
			// namespace handling below do not apply to them.
			if(IsImage(obj)) {
				SmartRenderImage(obj, sb);
				return;
			}
			#endregion Image
			bool isNamePropertyWritten;
			List<MarkupProperty> AttachedProperties = new List<MarkupProperty>();
			string objAsString = obj as string;
			// Strings are appended as they are, without escaping.
			if(objAsString != null) {
				sb.Append(objAsString);
				return;
			}
			MarkupProperty contentProperty = null;
			string contentPropertyName = null;
			// The markup view supplies the property list iterated below, and its ObjectType name
			// becomes the element tag.
			MarkupObject markupObj = MarkupWriter.GetMarkupObjectFor(obj);
			Type objectType = obj.GetType();
			string markupObjectName = markupObj.ObjectType.Name;

			sb.Append(IndentString + "<" + markupObjectName);
			// Only the first element of a Save can get the root x:Key, and only when writing a
			// resource dictionary or when that is asked for.
			if(_isFirstObject) {
				if(_settings.IsResourceDictionary || _settings.WriteRootObjectResourceKey)
					WriteResourceKey(obj, sb, markupObjectName);
				_isFirstObject = false;
			}
			if(key is string && !string.IsNullOrEmpty((string)key))
				sb.AppendFormat(" x:Key=\"{0}\"", key);
			if(!skipFrozenAttribute && !_isFrozenHandled && obj is Freezable)
				AddPresentationOptionsFreezable(obj, sb);
			if(isRoot && !string.IsNullOrEmpty(_settings.XamlNamespace))
			{
				sb.Append(' ').Append(_settings.XamlNamespace);
			}
			// The name goes before the other attributes, and the result lets the loop skip the
			// "Name" markup property.
			isNamePropertyWritten = WriteNameProperty(obj, sb);
			AddContentPropertyAttributeIfFound(markupObj, objectType);
			contentProperties.TryGetValue(objectType, out contentPropertyName);
			string contentPropertyValueAsString = string.Empty;
			Transform renderTransformInOwnElement = null;
			bool canvasLeftPropertyWritten = false, canvasTopPropertyWritten = false;
			foreach(MarkupProperty markupProp in markupObj.Properties) {
				string propName = markupProp.Name;
				// The content property is held back and written as children after all the
				// attributes.
				if(propName == contentPropertyName) {
					contentProperty = markupProp;
					continue;
				}
				object propValue = markupProp.Value;
				// Canvas.Left is skipped if a translate transform has already produced it, or if
				// it is 0 or NaN. Canvas.Top is handled the same way below.
				if(propName == "Canvas.Left") {
					if(canvasLeftPropertyWritten)
						continue;
					double left = (double)markupProp.Value;
					if(left == 0.0 || double.IsNaN(left))
						continue;
				}
				if(propName == "Canvas.Top") {
					if(canvasTopPropertyWritten)
						continue;
					double top = (double)markupProp.Value;
					if(top == 0.0 || double.IsNaN(top))
						continue;
				}
				// A value-as-string property becomes the element's text content. It is written
				// between the tags at the end.
				if(markupProp.IsValueAsString) {
					contentPropertyValueAsString = propValue as string;
					continue;
				}
				if(!markupProp.IsComposite) {
					if((propName == "Brush" || propName == "Fill") && WriteBrush(sb, propName, propValue))
						continue;
					// Path Data and GeometryDrawing Geometry are written after the loop in path
					// mini-language.
					if(obj is System.Windows.Shapes.Path && propName == "Data") continue;
					// Clip always becomes a property element, even when its value is not
					// composite.
					if(propName == "Clip") {
						AttachedProperties.Add(markupProp);
						continue;
					}
					if(obj is GeometryDrawing && propName == "Geometry") continue;
					if(propName == "LayoutTransform" || propName == "RenderTransform") {
						Transform transform = propValue as Transform;
						// A pure translation becomes Canvas.Left and Canvas.Top, but only if
						// neither has been written yet and the element has no canvas position of
						// its own. For example, a translation of (10,5) gives Canvas.Left="10"
						// Canvas.Top="5". The outcome depends on the order in which properties are
						// enumerated.
						if(!canvasLeftPropertyWritten && !canvasTopPropertyWritten && _settings.UseCanvasPositionForTranslateTransform && IsTranslateTransform(transform) && !DevExpress.XamlTools.Utilities.CanvasUtils.IsCanvasPositionSet(obj as FrameworkElement)) {
							WriteCanvasPosition(obj as System.Windows.UIElement, sb, transform);
							canvasLeftPropertyWritten = true;
							canvasTopPropertyWritten = true;
							continue;
						}
						// Otherwise the transform is either saved for a MatrixTransform property
						// element or written inline as a matrix attribute, with identity
						// transforms dropped.
						if(_settings.WriteTransformationsAsElement)
							renderTransformInOwnElement = propValue as Transform;
						else {
							if(!transform.Value.IsIdentity)
								sb.Append(string.Format(CultureInfo.InvariantCulture, " RenderTransform=\"{0}\"", transform.Value));
						}
						continue;
					}
					if(propName == "Name" && (!_settings.WriteElementNames || isNamePropertyWritten))
						continue;
					string propValueStr;
					if(propValue is double || propValue is float) {
						// Numbers on transform types are written with full invariant formatting,
						// with no rounding and no custom size substitution.
						if(markupObjectName.IndexOf("Transform") != -1)
							propValueStr = string.Format(CultureInfo.InvariantCulture, "{0}", propValue);
						else {
							if(propName == "Range" && double.IsInfinity((double)propValue)) continue;
							// While the custom size countdown is running, Width and Height are
							// replaced by the configured strings. A dimension that was never set
							// comes through as null.
							if(_isCustomRootElementSizeSet && _currentRootElementsForCustomSizeCount > 0) {
								if(propName == "Width")
									propValueStr = _rootElementCustomWidth;
								else if(propName == "Height")
									propValueStr = _rootElementCustomHeight;
								else
									propValueStr = GetDoubleText(propValue);
							} else
								propValueStr = GetDoubleText(propValue);
						}
					} else if(propValue is PointCollection) {
						WriteCollectionWithPropertyName((PointCollection)propValue, sb, propName);
						continue;
					} else if(propValue is System.Windows.Media.Media3D.Point3DCollection) {
						WriteCollectionWithPropertyName((System.Windows.Media.Media3D.Point3DCollection)propValue, sb, propName);
						continue;
					} else if(propValue is Point) {
						// Points are written as "x,y", and 3D points and vectors as "x,y,z", with
						// each component passed through GetDoubleText.
						propValueStr = string.Format("{0},{1}", GetDoubleText(((Point)propValue).X), GetDoubleText(((Point)propValue).Y));
					} else if(propValue is System.Windows.Media.Media3D.Point3D) {
						System.Windows.Media.Media3D.Point3D point = (System.Windows.Media.Media3D.Point3D)propValue;
						propValueStr = string.Format("{0},{1},{2}", GetDoubleText(point.X), GetDoubleText(point.Y), GetDoubleText(point.Z));
					} else if(markupProp.Value is System.Windows.Media.Media3D.Vector3D) {
						System.Windows.Media.Media3D.Vector3D vector = (System.Windows.Media.Media3D.Vector3D)propValue;
						propValueStr = string.Format("{0},{1},{2}", GetDoubleText(vector.X), GetDoubleText(vector.Y), GetDoubleText(vector.Z));
					} else if(propValue is Rect) {
						propValueStr = string.Format(CultureInfo.InvariantCulture, _settings.FullNumberFormatString, propValue);
					} else if(obj is System.Windows.Controls.TextBlock && markupProp.Name == "Text") {
						propValueStr = HtmlEncode(markupProp.Value.ToString());
					} else if(obj is GlyphRun && propValue is System.Collections.IEnumerable) {
						bool moreThanOneToAppend = false;
						StringBuilder characters = new StringBuilder();
						// In GlyphRun collections, bools become 1 or 0 and other non-char items
						// are separated by spaces, while chars are joined directly. For example,
						// [true, false] gives "1 0" and ['a','b'] gives "ab".
						foreach(object item in (System.Collections.IEnumerable)propValue) {
							if(item is bool)
								characters.Append((bool)item ? "1" : "0");
							else
								characters.Append(item.ToString());
							if(!(item is char)) {
								moreThanOneToAppend = true;
								characters.Append(" ");
							}
						}
						if(moreThanOneToAppend) characters.Remove(characters.Length - 1, 1);
						propValueStr = characters.ToString();
						if(markupProp.Name == "Characters") propValueStr = HtmlEncode(propValueStr);
					} else if(propValue is SolidColorBrush)
						propValueStr = GetColorText(((SolidColorBrush)propValue).Color);
					else if(propValue is Color)
						propValueStr = GetColorText((Color)propValue);
					else if(propValue is System.Windows.Media.Imaging.BitmapSource) {
						System.Windows.Media.Imaging.BitmapSource bitmapSource = (System.Windows.Media.Imaging.BitmapSource)propValue;
						if(_settings.ResolveImagePath != null)
							propValueStr = _settings.ResolveImagePath(bitmapSource);
						else
							propValueStr = null;
						if(string.IsNullOrEmpty(propValueStr)) {
							propValueStr = bitmapSource.ToString();
							if(propValueStr.StartsWith("file:///"))
								propValueStr = propValueStr.Substring("file:///".Length);
						}
					} else
						propValueStr = propValue.ToString();
					sb.Append(string.Format(CultureInfo.InvariantCulture, " {0}=\"{1}\"", propName, propValueStr));
				} else {
					// A composite NullExtension value writes nothing. Any other composite value is
					// queued to become a property element.
					if(propValue.GetType() == typeof(System.Windows.Markup.NullExtension))
						sb.Append("");
					else
						AttachedProperties.Add(markupProp);
				}
				// Records that the canvas position has been written, so a later translate
				// transform is not also turned into Canvas.Left or Canvas.Top.
				if(propName == "Canvas.Left")
					canvasLeftPropertyWritten = true;
				if(propName == "Canvas.Top")
					canvasTopPropertyWritten = true;
			}
			// Counts down once per element, after its attributes, so exactly
			// RootElementsForCustomSizeCount elements get the custom size.
			if(_isCustomRootElementSizeSet && _currentRootElementsForCustomSizeCount > 0)
				_currentRootElementsForCustomSizeCount -= 1;
			bool pathDataOutputted = false;
			bool pathPenOutputted = false;
			bool pathBrushOutputted = false;
			if(obj is System.Windows.Shapes.Path) {
				string geometryStr = GetGeometryXaml(((System.Windows.Shapes.Path)obj).Data);
				if(geometryStr != "")
					sb.Append(string.Format(" Data=\"{0}\"", geometryStr));
			} else if(obj is GeometryDrawing) {
				GeometryDrawing gd = obj as GeometryDrawing;
				string geometryDataStr = "";
				string penResourceKeyString;
				// The pen becomes a StaticResource only if WriteResources assigned it a key. The
				// flag then keeps the Pen property element from being written as well.
				if(_penKeys != null && gd.Pen != null && _penKeys.TryGetValue(gd.Pen, out penResourceKeyString)) {
					sb.AppendFormat(" Pen=\"{{StaticResource {0}}}\"", penResourceKeyString);
					pathPenOutputted = true;
				}
				geometryDataStr = GetGeometryXaml(gd.Geometry);
				if(geometryDataStr != "") {
					sb.Append(string.Format(" Geometry=\"{0}\"", geometryDataStr));
					pathDataOutputted = true;
				}
			} else if(obj is PathGeometry) {
				PathGeometry path;
				string geometryDataStr = "";
				path = (PathGeometry)obj;
				geometryDataStr = GetGeometryXaml(path);
				if(geometryDataStr != "") {
					sb.Append(string.Format(" Figures=\"{0}\"", geometryDataStr));
					pathDataOutputted = true;
					contentProperty = null;
				}
			} else if(obj is System.Windows.Controls.TextBox) {
				if(((System.Windows.Controls.TextBox)obj).TextDecorations == System.Windows.TextDecorations.Underline)
					sb.Append(" TextDecorations=\"Underline\"");
				sb.Append(string.Format(" Text=\"{0}\"", HtmlEncode(((System.Windows.Controls.TextBox)obj).Text)));
				contentProperty = null;
			} else if(obj is System.Windows.Controls.TextBlock && ((System.Windows.Controls.TextBlock)obj).TextDecorations == System.Windows.TextDecorations.Underline) {
				sb.Append(" TextDecorations=\"Underline\"");
			} else if(obj is System.Windows.Controls.ComboBoxItem && (((System.Windows.Controls.ComboBoxItem)obj).Content is string)) {
				contentPropertyValueAsString = ((System.Windows.Controls.ComboBoxItem)obj).Content as string;
				contentProperty = null;
			} else if(obj is System.Windows.Media.Media3D.Model3D || obj is System.Windows.Media.Media3D.Visual3D) {
				// 3D objects are not framework elements, so their name is read from the
				// NameProperty value and written as x:Name.
				string name = ((DependencyObject)obj).GetValue(FrameworkElement.NameProperty) as string;
				if(!string.IsNullOrEmpty(name)) {
					sb.AppendFormat(" x:Name=\"{0}\"", name);
				}
			}
			// Property elements are collected separately so that, once everything is known, the
			// tag can be closed as self-closing or as an open element.
			StringBuilder innerElementsText = new StringBuilder();
			WriteIndentedRootResources(isRoot, markupObjectName, innerElementsText);
			AddIndentedTransformElement(markupObjectName, renderTransformInOwnElement, innerElementsText);
			if(contentProperty != null || AttachedProperties.Count > 0) {
				IncreaseIndent();
				// The Resources property element is written before all the other property
				// elements.
				foreach(MarkupProperty markupProp in AttachedProperties) {
					if(markupProp.Name == "Resources") {
						WriteInnerElement(markupObjectName, innerElementsText, markupProp);
						break;
					}
				}
				foreach(MarkupProperty markupProp in AttachedProperties) {
					if(obj is System.Windows.Shapes.Path && markupProp.Name == "Data")
						continue;
					if(pathDataOutputted && obj is GeometryDrawing && markupProp.Name == "Geometry")
						continue;
					if(markupProp.Name == "Resources")
						continue;
					if(pathPenOutputted && markupProp.Name == "Pen")
						continue;
					if(pathBrushOutputted && markupProp.Name == "Brush")
						continue;
					// Underline text decorations were already written as an attribute above, so
					// the property element is skipped.
					if(markupProp.Name == "TextDecorations" && markupProp.Value == TextDecorations.Underline)
						continue;
					if(markupProp.Name == "Clip")
						WriteClipProperty(markupObjectName, innerElementsText, markupProp);
					else if(markupProp.Name == "RenderTransform") {
						if(_settings.WriteTransformationsAsElement)
							WriteInnerElement(markupObjectName, innerElementsText, markupProp);
						else {
							Transform transform = markupProp.Value as Transform;
							if(!transform.Value.IsIdentity)
								sb.Append(string.Format(CultureInfo.InvariantCulture, " RenderTransform=\"{0}\"", transform.Value));
						}
					} else
						WriteInnerElement(markupObjectName, innerElementsText, markupProp);

				}
				// The content children come after all the property elements, at the same indent.
				if(contentProperty != null) {
					WriteChildren(innerElementsText, contentProperty);
				}
				DecreaseIndent();
			}
			// When the element has text content, it is escaped and written between the tags, and
			// any collected property elements are dropped.
			if(contentPropertyValueAsString != "") {
				sb.AppendFormat(">{0}</{1}>{2}", System.Security.SecurityElement.Escape(contentPropertyValueAsString), markupObjectName, Environment.NewLine);
				return;
			}
			// Otherwise the element is closed as self-closing if there are no property elements or
			// children, or as an open element whose closing tag is indented to match its opening
			// tag.
			if(innerElementsText.Length == 0) {
				// self-closing element
				sb.Append("/>" + Environment.NewLine);
			} else
				sb.AppendFormat(">{3}{0}{1}</{2}>{3}", innerElementsText, IndentString, markupObjectName, Environment.NewLine);
		}
		/// <summary>
		/// Assigns resource keys and, when _writeResources is set, writes the resource elements.
		/// For a ResourceDictionary the entries are written straight inside it, with no
		/// ".Resources" wrapper.
		/// </summary>
		public void WriteResources(string elementName, StringBuilder sb) {
			if(_resourceXamlWriterSettings == null || _resourceXamlWriterSettings.ResourcesCountLimit <= 0) return;
			if(_writeResources && elementName != "ResourceDictionary") {
				sb.AppendFormat("{0}<{1}.Resources>{2}", IndentString, elementName, Environment.NewLine);
				IncreaseIndent();
			}
			string key;
			object value;
			if(_usedSolidColorBrushes != null && _usedSolidColorBrushes.Count > 0) {
				if(_solidColorBrushKeys == null) {
					_solidColorBrushKeys = new Dictionary<Color, string>();
					_lastBrushAutoId = _resourceXamlWriterSettings.ResourcesBrushStartIndex;
				}
				foreach(Color brushColor in _usedSolidColorBrushes.Keys) {
					// Only colors at or above the limit that have no key yet are keyed, so
					// repeated calls keep the existing keys.
					if(!_solidColorBrushKeys.ContainsKey(brushColor) && _usedSolidColorBrushes[brushColor] >= _resourceXamlWriterSettings.ResourcesCountLimit) {
						string keyStr;
						if(_settings.UseColorNames)
							keyStr = GetKnownColorText(brushColor);
						else
							keyStr = null;
						// Without a color name, keys are numbered from ResourcesBrushStartIndex.
						// The key format fills in {0}, so with start 1, two unnamed colors give
						// the ids "1" and "2".
						if(keyStr == null) {
							keyStr = _lastBrushAutoId.ToString();
							_lastBrushAutoId++;
						}
						key = string.Format(_resourceXamlWriterSettings.ResourcesSolidColorBrushKeyFormatString, keyStr);
						if(_resourceXamlWriterSettings.ResolveResourceKey != null)
							key = _resourceXamlWriterSettings.ResolveResourceKey(new SolidColorBrush(brushColor), key);
						_solidColorBrushKeys.Add(brushColor, key);
					}
				}
			}
			if(_writeResources && _solidColorBrushKeys != null) {
				// Entries are written in key string order, not numeric order, so a key ending in
				// "10" sorts before one ending in "2".
				foreach(KeyValuePair<Color, string> pairKeyValue in _solidColorBrushKeys.OrderBy(d => d.Value)) {
					string keyValue = pairKeyValue.Value;
					Color colorValue = pairKeyValue.Key;
					sb.AppendFormat("{0}<SolidColorBrush x:Key=\"{1}\" Color=\"{2}\"/>{3}", IndentString, keyValue, GetColorText(colorValue), Environment.NewLine);
				}
			}
			if(_usedPans != null && _usedPans.Count > 0) {
				if(_penKeys == null) {
					_penKeys = new Dictionary<Pen, string>();
					_lastPenAutoId = _resourceXamlWriterSettings.ResourcesPenStartIndex;
				}
				foreach(Pen pen in _usedPans.Keys) {
					if(!_penKeys.ContainsKey(pen) && _usedPans[pen] >= _resourceXamlWriterSettings.ResourcesCountLimit) {
						// Pen keys are always numeric, starting at ResourcesPenStartIndex, and
						// pass through the optional ResolveResourceKey callback like brush keys.
						key = string.Format(_resourceXamlWriterSettings.ResourcesPenKeyFormatString, _lastPenAutoId);
						if(_resourceXamlWriterSettings.ResolveResourceKey != null)
							key = _resourceXamlWriterSettings.ResolveResourceKey(pen, key);
						_penKeys.Add(pen, key);
						_lastPenAutoId++;
					}
				}
				if(_writeResources && _penKeys != null) {
					foreach(KeyValuePair<Pen, string> sourcePenToResource in _penKeys.OrderBy(d => d.Value)) {
						string keyValue = sourcePenToResource.Value;
						Pen pen = sourcePenToResource.Key;
						sb.AppendFormat("{0}<Pen x:Key=\"{1}\" ", IndentString, keyValue);
						// Each pen property becomes an attribute. The brush becomes a
						// StaticResource when its color meets the limit and an inline color
						// otherwise.
						foreach(MarkupProperty markupProp in MarkupWriter.GetMarkupObjectFor(pen).Properties) {
							string propertyName = markupProp.Name;
							value = markupProp.Value;
							string svValueStr = null;
							if(propertyName == "Brush") {
								if(value is SolidColorBrush) {
									Color colorValue = ((SolidColorBrush)value).Color;
									if(_usedSolidColorBrushes != null && _usedSolidColorBrushes[colorValue] >= _resourceXamlWriterSettings.ResourcesCountLimit) {
										key = _solidColorBrushKeys[colorValue];
										svValueStr = string.Format("{{StaticResource {0}}}", key);
									} else
										svValueStr = GetColorText(colorValue);
								}
							} else if(value is double || value is float) {
								// Whole-number widths and other numbers are written without
								// decimals; fractions use FullNumberFormatString.
								if((value is double && (double)value % 1 == 0) || (value is float && (float)value % 1 == 0))
									svValueStr = string.Format("{0:0}", value);
								else
									svValueStr = string.Format(CultureInfo.InvariantCulture, _settings.FullNumberFormatString, value);
							}
							// Any property that needs no special handling falls back to its
							// ToString text.
							if(svValueStr == null)
								svValueStr = value.ToString();
							sb.Append(string.Format(CultureInfo.InvariantCulture, " {0}=\"{1}\"", markupProp.Name, svValueStr));
						}
						sb.AppendFormat("/>{0}", Environment.NewLine);
					}
				}
			}
			if(_writeResources && elementName != "ResourceDictionary") {
				DecreaseIndent();
				sb.AppendFormat("{0}</{1}.Resources>{2}", IndentString, elementName, Environment.NewLine);
			}
		}
		protected virtual void RenderBitmapImage(System.Windows.Media.Imaging.BitmapImage bitmapImage, string imagePath, StringBuilder sb) {
			if(bitmapImage != null) {
				if(string.IsNullOrEmpty(imagePath)) {
					if(_settings.ResolveImagePath != null)
						imagePath = _settings.ResolveImagePath(bitmapImage);
					else if(bitmapImage.UriSource != null) {
						imagePath = bitmapImage.UriSource.ToString();
						if(imagePath.StartsWith("file:///"))
							imagePath = imagePath.Substring("file:///".Length);
					} else {
						imagePath = string.Format(_settings.DefaultImageUriFormatString, imageIndex, "png");
						imageIndex++;
					}
				}
				string pixedWidthHeightAttributes = "";
				// Decode dimensions are written only when both are positive, and never just one of
				// them.
				if(!double.IsNaN(bitmapImage.DecodePixelWidth) && bitmapImage.DecodePixelWidth > 0 &&
					!double.IsNaN(bitmapImage.DecodePixelHeight) && bitmapImage.DecodePixelHeight > 0) {
					pixedWidthHeightAttributes = string.Format(" DecodePixelWidth=\"{0:0}\" DecodePixelHeight=\"{1:0}\"", bitmapImage.DecodePixelWidth, bitmapImage.DecodePixelHeight);
				}
				sb.Append(string.Format("{0}<BitmapImage{1} UriSource=\"{2}\"/>{3}", IndentString, pixedWidthHeightAttributes, imagePath, Environment.NewLine));
			}
		}
		/// <summary>
		/// Writes an Image with an explicit Width and Height. Properties at their defaults (Uniform
		/// stretch, Both direction, Stretch alignment) are omitted. The element's own name comes
		/// first, then a registered name.
		/// </summary>
		protected virtual void RenderImage(System.Windows.Controls.Image imageObj, StringBuilder sb) {
			string imagePath = null;
			System.Windows.Media.Imaging.BitmapImage bitmapImage = imageObj.Source as System.Windows.Media.Imaging.BitmapImage;
			double canvasLeft, canvasTop;
			string canvasLeftTopStr;
			if(DevExpress.XamlTools.Utilities.CanvasUtils.GetCanvasPosition(imageObj, out canvasLeft, out canvasTop))
				canvasLeftTopStr = string.Format(" Canvas.Left=\"{0}\" Canvas.Top=\"{1}\"", WriteNumber(canvasLeft), WriteNumber(canvasTop));
			else
				canvasLeftTopStr = "";
			string imageName = imageObj.Name;
			if(string.IsNullOrEmpty(imageName) && _namedObjectValues != null)
				imageName = GetObjectName(imageObj);
			if(!string.IsNullOrEmpty(imageName))
				imageName = string.Format(" Name=\"{0}\"", imageName);
			string extensionAttributes;
			if(imageObj.Stretch == Stretch.Uniform)
				extensionAttributes = "";
			else
				extensionAttributes = string.Format(" Stretch=\"{0}\"", imageObj.Stretch);
			if(imageObj.StretchDirection != System.Windows.Controls.StretchDirection.Both)
				extensionAttributes += string.Format(" StretchDirection=\"{0}\"", imageObj.StretchDirection);
			if(imageObj.HorizontalAlignment != System.Windows.HorizontalAlignment.Stretch)
				extensionAttributes += string.Format(" HorizontalAlignment=\"{0}\"", imageObj.HorizontalAlignment);
			if(imageObj.VerticalAlignment != System.Windows.VerticalAlignment.Stretch)
				extensionAttributes += string.Format(" VerticalAlignment=\"{0}\"", imageObj.VerticalAlignment);
			Transform renderTransformInOwnElement;
			string renderTransformStr = "";
			if(imageObj.RenderTransform == null || imageObj.RenderTransform.Value.IsIdentity) {
				renderTransformInOwnElement = null;
			} else if(_settings.UseCanvasPositionForTranslateTransform && IsTranslateTransform(imageObj.RenderTransform) && canvasLeftTopStr == "") {
				string leftStr, topStr;
				double offsetX = imageObj.RenderTransform.Value.OffsetX;
				if(offsetX != 0) {
					if(!double.IsNaN(Canvas.GetLeft(imageObj))) offsetX += Canvas.GetLeft(imageObj);
					leftStr = string.Format(CultureInfo.InvariantCulture, " Canvas.Left=\"{0}\"", GetDoubleText(offsetX));
				} else
					leftStr = "";
				double offsetY = imageObj.RenderTransform.Value.OffsetY;
				if(offsetY != 0) {
					if(!double.IsNaN(Canvas.GetTop(imageObj))) offsetY += Canvas.GetTop(imageObj);
					topStr = string.Format(CultureInfo.InvariantCulture, " Canvas.Top=\"{0}\"", GetDoubleText(offsetY));
				} else
					topStr = "";
				renderTransformStr = leftStr + topStr;
				renderTransformInOwnElement = null;
			} else if(_settings.WriteTransformationsAsElement)
				renderTransformInOwnElement = imageObj.RenderTransform;
			else {
				renderTransformStr = string.Format(CultureInfo.InvariantCulture, " RenderTransform=\"{0}\"", imageObj.RenderTransform.Value);
				renderTransformInOwnElement = null;
			}
			sb.Append(string.Format("{0}<Image{1}{2} Width=\"{3}\" Height=\"{4}\"{5}{6}>{7}", IndentString, imageName, canvasLeftTopStr, WriteNumber(imageObj.Width), WriteNumber(imageObj.Height), extensionAttributes, renderTransformStr, Environment.NewLine));
			IncreaseIndent();
			if(bitmapImage != null) {
				// Unlike RenderBitmapImage, an empty callback result here falls through to
				// UriSource and then to a generated name.
				if(_settings.ResolveImagePath != null)
					imagePath = _settings.ResolveImagePath(bitmapImage);
				if(string.IsNullOrEmpty(imagePath)) {
					if(bitmapImage.UriSource != null) {
						imagePath = bitmapImage.UriSource.ToString();
						if(imagePath.StartsWith("file:///"))
							imagePath = imagePath.Substring("file:///".Length);
					} else {
						imagePath = string.Format(_settings.DefaultImageUriFormatString, imageIndex, "png");
						imageIndex++;
					}
				}
				if(!string.IsNullOrEmpty(imagePath)) {
					sb.Append(string.Format("{0}<Image.Source>{1}", IndentString, Environment.NewLine));
					IncreaseIndent();
					RenderBitmapImage(bitmapImage, imagePath, sb);
					DecreaseIndent();
					sb.Append(string.Format("{0}</Image.Source>{1}", IndentString, Environment.NewLine));
				}
			}
			if(renderTransformInOwnElement != null) {
				AddTransformElement(renderTransformInOwnElement, "Image", sb);
			}
			DecreaseIndent();
			sb.Append(string.Format("{0}</Image>{1}", IndentString, Environment.NewLine));
		}
		/// <summary>
		/// Writes the drawing's Rect as four numbers. A bitmap source is nested under
		/// ImageDrawing.ImageSource. Here the ResolveImagePath callback's result is final, so an
		/// empty result writes no source at all.
		/// </summary>
		protected virtual void RenderImageDrawing(ImageDrawing imageDrawing, StringBuilder sb) {
			string imagePath;
			System.Windows.Media.Imaging.BitmapImage bitmapImage = imageDrawing.ImageSource as System.Windows.Media.Imaging.BitmapImage;
			string imageName = "";
			if(_namedObjectValues != null) {
				imageName = GetObjectName(imageDrawing);
				if(!string.IsNullOrEmpty(imageName))
					imageName = string.Format(" x:Name=\"{0}\"", imageName);
			}
			sb.Append(string.Format("{0}<ImageDrawing{1} Rect=\"{2} {3} {4} {5}\">{6}", IndentString, imageName, WriteNumber(imageDrawing.Rect.X), WriteNumber(imageDrawing.Rect.Y), WriteNumber(imageDrawing.Rect.Width), WriteNumber(imageDrawing.Rect.Height), Environment.NewLine));
			IncreaseIndent();
			if(bitmapImage != null) {
				if(_settings.ResolveImagePath != null)
					imagePath = _settings.ResolveImagePath(bitmapImage);
				else if(bitmapImage.UriSource != null) {
					imagePath = bitmapImage.UriSource.ToString();
					if(imagePath.StartsWith("file:///"))
						imagePath = imagePath.Substring("file:///".Length);
				} else {
					imagePath = string.Format(_settings.DefaultImageUriFormatString, imageIndex, "png");
					imageIndex++;
				}
				if(!string.IsNullOrEmpty(imagePath)) {
					sb.Append(string.Format("{0}<ImageDrawing.ImageSource>{1}", IndentString, Environment.NewLine));
					IncreaseIndent();
					RenderBitmapImage(bitmapImage, imagePath, sb);
					DecreaseIndent();
					sb.Append(string.Format("{0}</ImageDrawing.ImageSource>{1}", IndentString, Environment.NewLine));
				}
			}
			DecreaseIndent();
			sb.Append(string.Format("{0}</ImageDrawing>{1}", IndentString, Environment.NewLine));
		}
		/// <summary>
		/// Subclasses can override this to change how Clip is written. By default it becomes an
		/// ordinary property element.
		/// </summary>
		protected virtual void WriteClipProperty(string markupObjectName, StringBuilder innerElementsText, MarkupProperty markupProp) {
			WriteInnerElement(markupObjectName, innerElementsText, markupProp);
		}
		/// <summary>
		/// Clamps at zero, so an extra decrease cannot produce a negative indent.
		/// </summary>
		protected void DecreaseIndent() {
			_indent -= _settings.IndentStep;
			if(_indent < 0) _indent = 0;
		}
		protected static string GetIndentString(int indent) {
			if(indent == 0)
				return string.Empty;
			return new string(' ', indent);
		}
		protected void IncreaseIndent() {
			_indent += _settings.IndentStep;
		}
		/// <summary>
		/// Unlike RenderBitmapImage, this ignores UriSource: the path comes from the argument, the
		/// callback or a generated name.
		/// </summary>
		protected void RenderBitmapImageWithResolvedPath(System.Windows.Media.Imaging.BitmapImage bitmapImage, string imagePath, StringBuilder sb) {
			if(bitmapImage == null) return;
			if(string.IsNullOrEmpty(imagePath)) {
				if(_settings.ResolveImagePath != null)
					imagePath = _settings.ResolveImagePath(bitmapImage);
				else {
					imagePath = string.Format(_settings.DefaultImageUriFormatString, imageIndex, "png");
					imageIndex++;
				}
			}
			sb.Append(string.Format("{0}<BitmapImage UriSource=\"{1}\"/>{2}", IndentString, imagePath, Environment.NewLine));
		}
		/// <summary>
		/// Writes property-element syntax named Owner.Property, for example "Canvas.Resources",
		/// with the value written one level deeper.
		/// </summary>
		protected void WriteInnerElement(string markupObjectName, StringBuilder innerElementsText, MarkupProperty markupProp) {
			string elementName = markupObjectName + "." + markupProp.Name;
			innerElementsText.Append(IndentString + "<" + elementName + ">");
			innerElementsText.Append(Environment.NewLine);
			IncreaseIndent();
			WriteChildren(innerElementsText, markupProp);
			DecreaseIndent();
			innerElementsText.Append(IndentString + "</" + elementName + ">" + Environment.NewLine);
		}
		/// <summary>
		/// Uses the current culture, which is invariant only while Save is running.
		/// </summary>
		protected string WriteNumber(double num) {
			return string.Format(_settings.FullNumberFormatString, num);
		}
		/// <summary>
		/// Built fresh on every access from the current indent.
		/// </summary>
		protected string IndentString { get { return GetIndentString(_indent); } }
	}
}
