/*
 * Groups switches for how geometry is written, raising PropertyChanged from each setter so bound
 * UI can follow changes. SetDefault clears every optimization flag, and SetOptimizationPercentage
 * rebuilds them from one number using cumulative thresholds; the static presets call it with fixed
 * percentages and return a new instance on each access. Resource key formats and start indexes are
 * set once in the constructor and SetDefault leaves them alone.
 */
using System;
using System.ComponentModel;

namespace DevExpress.XamlTools.Common.ReaderWmf {
	public class GeometrySettings : IResourceXamlWriterSettings, INotifyPropertyChanged {
		private Boolean combineMatchingStyleElementsIntoOneGeometry;
		private Boolean _combineElementWithPenAndBrush;
		private Boolean _combineGeometries;
		private Boolean _convertToStreamGeometry;
		private Boolean _forceCounterClockWisePointsOrder;
		private GeometryTextExportType _geometryTextExport;
		private Boolean _ignoreRootElementSize;
		private Boolean _isFrozen;
		private Int32 _resourcesCountLimit;
		[Bindable(true)]
		public Boolean CombineGeometries {
			get { return _combineGeometries; }
			set {
				_combineGeometries = value;
				OnPropertyChanged("CombineGeometries");
			}
		}
		[Bindable(true)]
		public Boolean CombineElementWithPenAndBrush {
			get { return _combineElementWithPenAndBrush; }
			set {
				_combineElementWithPenAndBrush = value;
				OnPropertyChanged("CombineElementWithPenAndBrush");
			}
		}
		[Bindable(true)]
		public Boolean CombineMatchingStyleElementsIntoOneGeometry {
			get { return combineMatchingStyleElementsIntoOneGeometry; }
			set {
				combineMatchingStyleElementsIntoOneGeometry = value;
				OnPropertyChanged("CombineMatchingStyleElementsIntoOneGeometry");
			}
		}
		[Bindable(true)]
		public Boolean ConvertToStreamGeometry {
			get { return _convertToStreamGeometry; }
			set {
				_convertToStreamGeometry = value;
				OnPropertyChanged("ConvertToStreamGeometry");
			}
		}
		[Bindable(true)]
		public Boolean ForceCounterClockWisePointsOrder {
			get { return _forceCounterClockWisePointsOrder; }
			set {
				_forceCounterClockWisePointsOrder = value;
				OnPropertyChanged("ForceCounterClockWisePointsOrder");
			}
		}
		public GeometryTextExportType GeometryTextExport {
			get { return _geometryTextExport; }
			set {
				_geometryTextExport = value;
				OnPropertyChanged("GeometryTextExport");
			}
		}
		/// <summary>
		/// Unlike most setters here, this one and ResourcesCountLimit skip the event when the value
		/// is unchanged.
		/// </summary>
		public Boolean IgnoreRootElementSize {
			get { return _ignoreRootElementSize; }
			set {
				if(_ignoreRootElementSize == value) {
					return;
				}
				_ignoreRootElementSize = value;
				OnPropertyChanged("IgnoreRootElementSize");
			}
		}
		[Bindable(true)]
		public Boolean IsFrozen {
			get { return _isFrozen; }
			set {
				_isFrozen = value;
				OnPropertyChanged("IsFrozen");
			}
		}
		public ResolveResourceKeyDelegate ResolveResourceKey { get; set; }
		/// <summary>
		/// Key formats and start indexes are assigned before SetDefault, so neither it nor a later
		/// percentage call overwrites them; events raised during construction reach no handler,
		/// since none can be attached yet.
		/// </summary>
		public GeometrySettings() {
			ResourcesBrushStartIndex = 1;
			ResourcesPenStartIndex = 1;
			ResourcesSolidColorBrushKeyFormatString = "Brush{0}";
			ResourcesPenKeyFormatString = "Pen{0}";
			SetDefault();
		}
		/// <summary>
		/// Resets the flags and the text export mode, but not IgnoreRootElementSize or
		/// ResolveResourceKey; ResourcesCountLimit returns to -1, the value kept whenever no
		/// percentage threshold is reached.
		/// </summary>
		public void SetDefault() {
			CombineGeometries = false;
			CombineElementWithPenAndBrush = false;
			CombineMatchingStyleElementsIntoOneGeometry = false;
			ForceCounterClockWisePointsOrder = false;
			IsFrozen = false;
			ConvertToStreamGeometry = false;
			GeometryTextExport = GeometryTextExportType.GlyphRun;
			ResourcesCountLimit = -1;
		}
		/// <summary>
		/// Starts from defaults and turns on more options as the percentage rises, each level
		/// keeping those below it: 20 limits resources to 2, 40 adds stream geometry, 50 freezing,
		/// 60 counter-clockwise order and combined geometries, 80 pen-and-brush merging, 90 style
		/// merging. For example 60 gives limit 2 with stream, frozen, counter-clockwise and
		/// combined set, while 59 lacks the last two; anything below 20, negatives included, leaves
		/// the defaults.
		/// </summary>
		public void SetOptimizationPercentage(Int32 percentage) {
			SetDefault();
			if(percentage >= 20) {
				ResourcesCountLimit = 2;
			}
			if(percentage >= 40) {
				ConvertToStreamGeometry = true;
			}
			if(percentage >= 50) {
				IsFrozen = true;
			}
			if(percentage >= 60) {
				ForceCounterClockWisePointsOrder = true;
				CombineGeometries = true;
			}
			if(percentage >= 80) {
				CombineElementWithPenAndBrush = true;
			}
			if(percentage >= 90) {
				CombineMatchingStyleElementsIntoOneGeometry = true;
			}
		}
		public static GeometrySettings FromOptimizationPercentage(Int32 percentage) {
			GeometrySettings result = new GeometrySettings();
			result.SetOptimizationPercentage(percentage);
			return result;
		}
		/// <summary>
		/// Each preset builds a fresh object, so changing one returned instance never affects the
		/// next; 100 passes every threshold.
		/// </summary>
		public static GeometrySettings AdvancedOptimization { get { return FromOptimizationPercentage(80); } }
		public static GeometrySettings BasicOptimization { get { return FromOptimizationPercentage(60); } }
		public static GeometrySettings FullOptimization { get { return FromOptimizationPercentage(100); } }
		public static GeometrySettings NoOptimization { get { return FromOptimizationPercentage(0); } }
		public Int32 ResourcesBrushStartIndex { get; set; }
		public Int32 ResourcesCountLimit {
			get { return _resourcesCountLimit; }
			set {
				if(_resourcesCountLimit == value) {
					return;
				}
				_resourcesCountLimit = value;
				OnPropertyChanged("ResourcesCountLimit");
			}
		}
		public Int32 ResourcesPenStartIndex { get; set; }
		public string ResourcesPenKeyFormatString { get; set; }
		public string ResourcesSolidColorBrushKeyFormatString { get; set; }
		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(String propertyName) {
			if(PropertyChanged != null) {
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
