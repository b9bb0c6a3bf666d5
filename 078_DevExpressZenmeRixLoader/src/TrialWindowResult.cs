/*
 * Defines the three outcomes a trial window reports to its caller.
 */
using System.Windows.Forms;

namespace DevExpress.ZenmeRix.Loader {
	public enum TrialWindowResult { Cancel, ContinueTrial, Register }
}
