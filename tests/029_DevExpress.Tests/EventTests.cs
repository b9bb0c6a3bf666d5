using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DevExpress.CodeRush.Core;
using Xunit;
using Assert = Xunit.Assert;

namespace CoreTests {
	public class EventTests {
		static ColorSettingGroup CreateGroup(out ColorSetting back, out ColorSetting fore) {
			ColorSettingGroup group = new ColorSettingGroup("Test Colors");
			back = new ColorSetting("Back", "Background", Color.White);
			fore = new ColorSetting("Fore", "Foreground", Color.Black);
			group.Items.Add(back);
			group.Items.Add(fore);
			return group;
		}

		[Fact]
		public void ColorChangeReachesEverySubscriber() {
			Core.Start();
			ColorSetting back, fore;
			ColorSettingGroup group = CreateGroup(out back, out fore);
			List<string> received = new List<string>();
			ColorSettingsChangedEventHandler first = ea => received.Add("first " + ea.Group.Name);
			ColorSettingsChangedEventHandler second = ea => received.Add("second " + ea.Group.Name);
			EventNexus.ColorSettingsChanged += first;
			EventNexus.ColorSettingsChanged += second;
			try {
				back.Color = Color.Navy;
				Assert.Equal(new[] { "first Test Colors", "second Test Colors" }, received);

				EventNexus.ColorSettingsChanged -= first;
				received.Clear();
				back.Color = Color.Gray;
				Assert.Equal(new[] { "second Test Colors" }, received);
			}
			finally {
				EventNexus.ColorSettingsChanged -= first;
				EventNexus.ColorSettingsChanged -= second;
			}
		}

		[Fact]
		public void FailingSubscriberStopsNoOtherAndLockedNexusDropsEvents() {
			Core.Start();
			ColorSetting back, fore;
			ColorSettingGroup group = CreateGroup(out back, out fore);
			int calls = 0;
			ColorSettingsChangedEventHandler failing = ea => { throw new InvalidOperationException(); };
			ColorSettingsChangedEventHandler counting = ea => calls++;
			EventNexus.ColorSettingsChanged += failing;
			EventNexus.ColorSettingsChanged += counting;
			try {
				fore.Color = Color.Red;
				Assert.Equal(1, calls);

				EventNexus.Lock();
				try {
					fore.Color = Color.Green;
				}
				finally {
					EventNexus.Unlock();
				}
				// Events fired while locked are dropped, not delivered later.
				Assert.Equal(1, calls);
			}
			finally {
				EventNexus.ColorSettingsChanged -= failing;
				EventNexus.ColorSettingsChanged -= counting;
			}
		}

		[Fact]
		public void ChangesInsideBeginEndChangeArriveAsOneNotice() {
			Core.Start();
			ColorSetting back, fore;
			ColorSettingGroup group = CreateGroup(out back, out fore);
			List<string[]> notices = new List<string[]>();
			ColorSettingsChangedEventHandler handler = ea => notices.Add(ea.Group.ChangedItems.Select(s => s.Name).ToArray());
			EventNexus.ColorSettingsChanged += handler;
			try {
				group.BeginChange();
				back.Color = Color.Yellow;
				fore.Color = Color.Blue;
				back.Color = Color.Orange;
				Assert.Empty(notices);
				group.EndChange();
			}
			finally {
				EventNexus.ColorSettingsChanged -= handler;
			}
			Assert.Single(notices);
			Assert.Equal(new[] { "Back", "Fore" }, notices[0]);
		}

		[Fact]
		public void FirstSubscriptionAndFirstFireAreAnnouncedToTheLoader() {
			// A fresh start, so that no event has been demanded yet.
			if (CodeRush.Initialized)
				Core.Stop(Extensibility.ext_DisconnectMode.ext_dm_HostShutdown);
			Core.Start();
			Core.Loader.Calls.Clear();
			FeatureInvokedEventHandler handler = ea => { };
			EventNexus.FeatureInvoked += handler;
			try {
				EventNexus.OnFeatureInvoked("Navigation", "one");
				EventNexus.OnFeatureInvoked("Navigation", "two");
			}
			finally {
				EventNexus.FeatureInvoked -= handler;
			}
			Assert.Contains("RegisterEvent:FeatureInvoked", Core.Loader.Calls);
			// The loader is asked once to load the plug-ins that listen to the event.
			Assert.Single(Core.Loader.Calls, c => c == "DemandEvent:FeatureInvoked");
		}

		[Fact]
		public void TilePressReachesEveryHandlerOfThePlugInThatOwnsIt() {
			Core.Start();
			ProbePlugIn plugIn = new ProbePlugIn();
			object marker = new object();
			DevExpress.ZenmeRix.Adornments.TileVisual tile = new DevExpress.ZenmeRix.Adornments.TileVisual(null, plugIn, marker);
			List<object> received = new List<object>();
			Assert.False(plugIn.HandlesTileVisualMouseDown);
			plugIn.TileVisualMouseDown += (sender, ea) => received.Add(ea.Tile.Object);
			plugIn.TileVisualMouseDown += (sender, ea) => received.Add(sender);

			tile.OnMouseDown(null);

			Assert.Equal(new[] { marker, plugIn }, received);
		}

		[Fact]
		public void BoundColorFollowsItsBindingAndRefusesALoop() {
			Core.Start();
			ColorSetting back, fore;
			ColorSettingGroup group = CreateGroup(out back, out fore);
			int notices = 0;
			ColorSettingsChangedEventHandler handler = ea => notices++;
			EventNexus.ColorSettingsChanged += handler;
			try {
				fore.Binding = back;
				back.Color = Color.Teal;
				Assert.Equal(Color.Teal, fore.Color);
				// The change of the bound setting is one notice for it and one for the setting bound to it.
				Assert.Equal(3, notices);
				Assert.Throws<ArgumentException>(() => back.Binding = fore);
				fore.Color = Color.Pink;
				Assert.Null(fore.Binding);
				Assert.Equal(Color.Teal, back.Color);
			}
			finally {
				EventNexus.ColorSettingsChanged -= handler;
			}
		}
	}
}
