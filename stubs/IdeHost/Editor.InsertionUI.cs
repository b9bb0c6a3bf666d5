// Stand-in for the IDE's text editor (the IDE can't run here), continued: the insertion pop-up a view shows for a
// completion set (IVsTextViewEx.InvokeInsertionUI, Surround With's list). It has no window: it lists the set's
// entries on the output, the first one highlighted; Up and Down move the highlight, the commit character the set
// was shown with (or Enter) commits the highlighted entry through the set, Esc dismisses it.
using System;
using DevExpress.CodeRush.Interop.VSIP;
using DevExpress.CodeRush.Interop.VSIP8;

namespace IdeHost
{
	public partial class TextViewStandIn
	{
		InsertionUIStandIn _InsertionUI;

		public int InvokeInsertionUI(IVsCompletionSet pCompSet, string bstrPrefixText, string bstrCompletionChar, out IVsInsertionUI pInsertionUI)
		{
			_InsertionUI = new InsertionUIStandIn(this, pCompSet, bstrPrefixText, bstrCompletionChar);
			pInsertionUI = _InsertionUI;
			return 0;
		}

		/// <summary>A key the open insertion pop-up takes (true), as the IDE gives it the keys while it is shown.</summary>
		public bool InsertionUIKey(int key)
		{
			return _InsertionUI != null && _InsertionUI.Key(key);
		}

		class InsertionUIStandIn : IVsInsertionUI
		{
			readonly TextViewStandIn _View;
			readonly IVsCompletionSet _Set;
			readonly string _Commit;
			int _Selected;

			public InsertionUIStandIn(TextViewStandIn view, IVsCompletionSet set, string prefix, string commit)
			{
				_View = view;
				_Set = set;
				_Commit = string.IsNullOrEmpty(commit) ? "\r" : commit;
				Console.WriteLine(prefix);
				for (int i = 0; i < set.GetCount(); i++)
				{
					string text;
					set.GetDisplayText(i, out text, new int[1]);
					Console.WriteLine("  {0}", text);
				}
			}

			public bool Key(int key)
			{
				switch (key)
				{
					case 0x26: _Selected = Math.Max(0, _Selected - 1); return true;
					case 0x28: _Selected = Math.Min(_Set.GetCount() - 1, _Selected + 1); return true;
					case 0x1B: Hide(); _Set.Dismiss(); return true;
				}
				char ch = key == 0x0D ? '\r' : (char)0;
				if (ch == 0 || _Commit.IndexOf(ch) < 0)
					return false;
				string text;
				_Set.GetDisplayText(_Selected, out text, new int[1]);
				Console.WriteLine("Committed {0}.", text);
				string word;
				_Set.OnCommit(string.Empty, _Selected, true, ch, out word);
				Hide();
				return true;
			}

			public int GetWindowHandle(out nint hwnd) { hwnd = IntPtr.Zero; return 0; }

			public int Hide()
			{
				if (_View._InsertionUI == this)
					_View._InsertionUI = null;
				return 0;
			}
		}
	}
}
