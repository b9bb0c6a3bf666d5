using System.Collections.Generic;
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
	}
}
