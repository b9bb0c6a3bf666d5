using System;
using System.Windows.Forms;
using CR_Templates;
using Xunit;
using Assert = Xunit.Assert;

namespace FeatureAdvisorTests
{
	/// <summary>The template engine's one-name dialog (CR_Templates.CtxParamForm).</summary>
	public class CtxParamFormTests
	{
		[Fact]
		public void AskFor_WithEmptyAllowed_EnablesOkForAnEmptyName()
		{
			bool okEnabled = false;
			EventHandler idle = null;
			idle = (sender, e) =>
			{
				foreach (Form form in Application.OpenForms)
					if (form is CtxParamForm)
					{
						Application.Idle -= idle;
						okEnabled = ((Control)form.AcceptButton).Enabled;
						form.DialogResult = DialogResult.Cancel;
						return;
					}
			};
			Application.Idle += idle;
			string result = "";

			CtxParamForm.AskFor("category", null, ref result, true);

			Assert.True(okEnabled);
		}
	}
}
