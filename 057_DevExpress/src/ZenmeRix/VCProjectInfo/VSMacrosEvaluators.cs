using Microsoft.VisualStudio.VCProjectEngine;
namespace DevExpress.ZenmeRix.VCProjectInfo {
	/// <summary>
	/// Expands macros in the context of a whole project configuration, such as the linker output
	/// path.
	/// </summary>
	public class VSConfigurationMacrosEvaluator80 : VSMacrosEvaluator {
		VCConfiguration _Configuration;
		public VSConfigurationMacrosEvaluator80(VCConfiguration configuration) {
			_Configuration = configuration;
		}
		/// <summary>
		/// The configuration must be non-null; no check is made here.
		/// </summary>
		public override string Evaluate(string s) {
			return _Configuration.Evaluate(s);
		}
	}
	/// <summary>
	/// A class that provides macro expanding operations for the VC++ 2010 File Configuration.
	/// </summary>
	public class VSFileMacrosEvaluator80 : VSMacrosEvaluator {
		VCFileConfiguration _FileConfiguration;
		/// <summary>
		/// Initializes a new instance of the VSFileMacrosEvaluator80 class with the specified file configuration.
		/// </summary>
		/// <param name="conf">The VC++ 2010 file configuration.</param>
		public VSFileMacrosEvaluator80 (VCFileConfiguration conf) {
			_FileConfiguration = conf;
		}
		/// <summary>
		/// Returns the result of the file configuration specific macro expanding process.
		/// </summary>
		/// <param name="s">A string to process.</param>
		/// <returns>The result of the expanding process.</returns>
		public override string Evaluate(string s) {
			return _FileConfiguration.Evaluate(s);
		}
	}
}
