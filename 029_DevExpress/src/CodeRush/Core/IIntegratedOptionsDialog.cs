/*
 * Defines lookups of prepared options pages by full name or by Type, plus a check on whether a
 * page has been viewed.
 */
using System;

namespace DevExpress.CodeRush.Core {
	public interface IIntegratedOptionsDialog {
		OptionsPage GetPreparedPage(string fullname);
		OptionsPage GetPreparedPage(Type pageType);
		bool IsViewedPage(string fullname);
	}
}
