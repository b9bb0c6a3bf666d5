using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DevExpress.CodeRush.Core;
using JalmeVo;
using Xunit;
using Assert = Xunit.Assert;

namespace CoreTests {
	public class SmartTagTests {
		class Provider : SmartTagProviderBase {
			public override bool IsLanguageSupported(string languageID) { return true; }
		}

		[Fact]
		public void ItemPickedFromASmartTagMenu_RunsAndIsOfferedFirstNextTime() {
			Core.Start();
			List<string> executed = new List<string>();
			Provider provider = new Provider();
			provider.GetSmartTagItems += delegate(object sender, GetSmartTagItemsEventArgs ea) {
				foreach (string name in new[] { "Rename", "Extract Method", "Inline Temp" }) {
					SmartTagItem item = new SmartTagItem(name);
					item.Execute += delegate { executed.Add(name); };
					ea.Add(item);
				}
			};
			SmartTagHistory.Instance.Clear();

			ISmartTagItem[] offered = SmartTagUtils.GetItems(provider);
			Assert.Equal(new[] { "Rename", "Extract Method", "Inline Temp" }, offered.Select(i => i.Name).ToArray());
			SmartTagUtils.Execute(offered[2]);
			ISmartTagItem[] offeredAgain = SmartTagUtils.GetItems(provider);

			Assert.Equal(new[] { "Inline Temp" }, executed.ToArray());
			Assert.Equal("Inline Temp", offeredAgain[0].Name);
			Assert.Equal("Inline Temp", SmartTagHistory.Instance.FindLastItem(offeredAgain).Name);
			SmartTagHistory.Instance.Clear();
		}

		[Fact]
		public void SavedSettingsComeBackOnLoad() {
			Core.Start();
			ISmartTagItem[] items = { new SmartTagItem("Rename"), new SmartTagItem("Inline Temp") };
			SmartTagHistory.Instance.Track(items[1]);
			using (DecoupledStorage storage = CodeRush.Options.GetStorage("Editor", "Smart Tag Tests"))
				SmartTagHistory.Instance.SaveHistory(storage);
			SmartTagHistory.Instance.Track(items[0]);
			using (DecoupledStorage storage = CodeRush.Options.GetStorage("Editor", "Smart Tag Tests")) {
				SmartTagHistory.Instance.LoadHistory(storage);
				Assert.Same(items[1], SmartTagHistory.Instance.FindLastItem(items));
				// The colour the user picked wins over one an older release stored under its old name.
				storage.WriteColor("SmartTag", "PictureColor", Color.Red);
				SmartTagOptions options = new SmartTagOptions();
				options.CircleColor = Color.Green;
				options.Save(storage);
				options.Load(storage);
				Assert.Equal(Color.Green.ToArgb(), options.CircleColor.ToArgb());
			}
			SmartTagHistory.Instance.Clear();
		}
	}
}
