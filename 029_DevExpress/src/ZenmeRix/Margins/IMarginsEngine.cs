/*
 * Defines how editor margins on each side of a text view are added, removed and checked for. Each
 * add returns the margin part to fill, and only the top margin takes an explicit size.
 */
using DevExpress.CodeRush.Core;

namespace DevExpress.ZenmeRix.Margins {
	public interface IMarginsEngine {
		IComplexMarginPart AddLeftMargin(TextView view);
		IComplexMarginPart AddRightMargin(TextView view);
		IComplexMarginPart AddBottomMargin(TextView view);
		IComplexMarginPart AddTopMargin(TextView view, int size);
		void RemoveLeftMargin(TextView view);
		void RemoveRightMargin(TextView view);
		void RemoveBottomMargin(TextView view);
		void RemoveTopMargin(TextView view);
		bool HasLeftMargin(TextView view);
		bool HasRightMargin(TextView view);
		bool HasBottomMargin(TextView view);
		bool HasTopMargin(TextView view);
	}
}
