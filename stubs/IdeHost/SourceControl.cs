// Stand-in for the IDE's source-control manager (SVsSccManager, IVsSccManager2; the IDE can't run here): no
// source-control provider is installed, so every file is under none (SCC_STATUS_NOTCONTROLLED, no glyph).
using Microsoft.VisualStudio.Shell.Interop;

namespace IdeHost
{
	public class VsSccManager
	{
		public int GetSccGlyph(int cFiles, string[] rgpszFullPaths, VsStateIcon[] rgsiGlyphs, uint[] rgdwSccStatus)
		{
			for (int i = 0; i < cFiles; i++)
			{
				if (rgsiGlyphs != null && i < rgsiGlyphs.Length)
					rgsiGlyphs[i] = VsStateIcon.STATEICON_NOSTATEICON;
				if (rgdwSccStatus != null && i < rgdwSccStatus.Length)
					rgdwSccStatus[i] = (uint)__SccStatus.SCC_STATUS_NOTCONTROLLED;
			}
			return 0;
		}
	}

	public partial class Ide
	{
		void AddSourceControl()
		{
			_Services.Add<SVsSccManager>(ComStandIn.Create<IVsSccManager2>(new VsSccManager()));
		}
	}
}
