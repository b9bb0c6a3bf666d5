using System;
using System.ComponentModel.Composition;

namespace DevExpress.CodeAnalysis {
	/// <summary>Exports a language feature to the engine's composition under ILanguageFeature.</summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public class ExportLanguageFeatureAttribute : ExportAttribute {
		public ExportLanguageFeatureAttribute()
			: base(typeof(ILanguageFeature)) {
		}
	}
}
