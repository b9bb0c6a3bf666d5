// Stand-in for the IDE's status bar service (SVsStatusbar, IVsStatusbar; the IDE can't run here): its text is the DTE
// status bar's (StatusBar.cs), and its animation is on or off.
using System;
using Microsoft.VisualStudio.Shell.Interop;

namespace IdeHost
{
	public class VsStatusbar
	{
		readonly DteStatusBar _Bar;

		public VsStatusbar(DteStatusBar bar) { _Bar = bar; }

		/// <summary>The animation icon shown (null while none runs).</summary>
		public object AnimationIcon { get; private set; }

		public int Animation(int fOnOff, ref object pvIcon)
		{
			AnimationIcon = fOnOff != 0 ? pvIcon : null;
			return 0;
		}

		public int SetText(string pszText)
		{
			_Bar.set_Text(pszText);
			return 0;
		}

		public int GetText(out string pszText)
		{
			pszText = _Bar.get_Text();
			return 0;
		}

		public int Clear()
		{
			_Bar.Clear();
			return 0;
		}
	}

	public partial class Dte
	{
		public DteStatusBar StatusBarObject { get { return _StatusBar; } }
	}

	public partial class Ide
	{
		void AddStatusbar()
		{
			_Services.Add<SVsStatusbar>(ComStandIn.Create<IVsStatusbar>(new VsStatusbar(_Dte.StatusBarObject), typeof(DevExpress.CodeRush.Interop.VSIP.IVsStatusbar)));
		}
	}
}
