/*
 * Builds the wizard's closing summary. Init walks every SetupOption in the shared script and turns
 * each option's command string, or failing that its Decision, into an Enabled or Disabled style
 * value. It then deals the rows alternately into OddItems and EvenItems. ImageUriConverter turns a
 * bare image file name, such as the ImageUri set here, into a pack URI under this assembly's
 * CodeRushSetup/Images resources.
 */
using DevExpress.CodeRush.Platform.Options;
using DevExpress.Mvvm.POCO;
using System;
using System.Collections.ObjectModel;

namespace DevExpress.CodeRush.SystemPlugins.CodeRushSetup {
	public class FinalSettingsWizardPageViewModel : WizardPageBase {
		public bool CanInit(object o) {
			return true;
		}
		public void Init(object o) {
			int index = 1;
			EvenItems = new ObservableCollection<WizardResultItem>();
			OddItems = new ObservableCollection<WizardResultItem>();
			foreach (SetupOption option in SetupScript.SetupOptions) {
				string str = option.GetCommand();
				if (str != null) {
					int position = str.IndexOf('=');
					string text = str;
					string value = String.Empty;
					// Splits at the first '=' only when something follows it: "Name=True" gives
					// the value "True", which later becomes "Enabled". With no '=' or a trailing
					// one, value stays empty and the Decision decides below.
					if ((position >= 0) && (position < str.Length - 1)) {
						text = str.Substring(0, position + 1);
						value = str.Substring(position + 1);
					}
					if (value == String.Empty) {
						text = option.Title;
						// Any set flag counts as enabled, so Skip alone also reports Enabled.
						value = (option.Decision != Decision.None) ? " = True" : " = False";
					}
					value = value.Replace("True", "Enabled");
					value = value.Replace("False", "Disabled");
					value = value.Replace("=", String.Empty).Trim();
					text = text.Replace("=", String.Empty).Trim();
					if (value != String.Empty) {
						WizardResultItem item = new WizardResultItem() { Name = option.Title, Value = value };
						// index starts at 1 and advances only for kept rows. So the first row goes
						// to OddItems, the second to EvenItems, and so on.
						if (index % 2 == 0)
							EvenItems.Add(item);
						else
							OddItems.Add(item);
						index++;
					}
				}
			}
			ImageUri = "Final.png";
		}
		public override string StepName { get; set; }
		public virtual string ImageUri { get; set; }
		public virtual ObservableCollection<WizardResultItem> EvenItems { get; set; }
		public virtual ObservableCollection<WizardResultItem> OddItems { get; set; }
	}
	public class ImageUriConverter : global::System.Windows.Data.IValueConverter {
		public object Convert(global::System.Object value, global::System.Type targetType, global::System.Object parameter, global::System.Globalization.CultureInfo culture) {
			string n = (string)value;
			// A null or empty name gives a null image source instead of a URI ending in a slash.
			if (string.IsNullOrEmpty(n)) {
				return null;
			}
			return string.Format("pack://application:,,,/DevExpress.CodeRush.SystemPlugins;component/{0}/{1}", @"CodeRushSetup/Images", n);
		}
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			throw new NotSupportedException();
		}
	}
}
