using System.Drawing;
using System.IO;

namespace FeatureAdvisor.Properties
{
	/// <summary>
	/// The advisor's images: the lamp of an advice and of the
	/// small icon, and its flat look for later Visual Studio versions, each a PNG embedded in the assembly.
	/// </summary>
	internal static class Resources
	{
		static Bitmap _Lamp;
		static Bitmap _LampMetro;

		static Bitmap Load(string name)
		{
			using (Stream stream = typeof(Resources).Assembly.GetManifestResourceStream("FeatureAdvisor.Properties." + name + ".png"))
				return stream == null ? null : new Bitmap(new Bitmap(stream));
		}

		internal static Bitmap lamp
		{
			get { return _Lamp ?? (_Lamp = Load("lamp")); }
		}

		internal static Bitmap lamp_metro
		{
			get { return _LampMetro ?? (_LampMetro = Load("lamp_metro")); }
		}
	}
}
