using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.TextEditor;
using Xunit;

namespace DevExpress.CodeRush.TextEditor.Tests {
	public class EditorNotificationTests {
		class NotificationBar : IEditorNotificationService {
			public readonly List<IEditorNotificationInfo> Shown = new List<IEditorNotificationInfo>();
			public void ShowNotification(IEditorNotificationInfo info, Guid windowGuid = default(Guid)) {
				Shown.Add(info);
			}
		}
		class CoverageNotification : BaseNotificationManager {
			public bool CanShow = true;
			public readonly List<string> Log = new List<string>();
			public CoverageNotification(IEditorNotificationService service) : base(null, service) {
			}
			protected override bool CanShowNotification() => CanShow;
			protected override EditorNotificationText GetNotificationText() {
				return new EditorNotificationText(new IEditorNotificationTextSpan[] {
					new EditorNotificationTextSpan("Run tests in the ", false),
					new EditorNotificationHyperlinkTextSpan("Test Runner", () => Invoke(() => Log.Add("runner"))),
					new EditorNotificationTextSpan(".", false)
				});
			}
			protected override EditorNotificationAction[] GetNotificationActions() {
				return new[] { new EditorNotificationAction("Later", () => Invoke(() => Log.Add("later"))) };
			}
			protected override void AfterShowNotification() => Log.Add("shown");
			protected override void OnClosed() => Log.Add("closed");
		}

		[Fact]
		public void NotificationShowsItsTextLinksAndButtonsOnlyWhenItMay() {
			NotificationBar bar = new NotificationBar();
			CoverageNotification notification = new CoverageNotification(bar) { CanShow = false };
			Assert.False(notification.ShowNotification(Guid.Empty));
			Assert.Empty(bar.Shown);

			notification.CanShow = true;
			Assert.True(notification.ShowNotification(Guid.Empty));
			IEditorNotificationInfo info = Assert.Single(bar.Shown);
			Assert.Equal("Run tests in the Test Runner.", info.Text.ToString());
			Assert.Equal(new[] { "Later" }, info.Actions.Select(a => a.Text).ToArray());
			info.Text.Spans.OfType<IEditorNotificationAction>().Single().Invoke();
			info.Actions[0].Invoke();
			info.OnClosed();
			Assert.Equal(new[] { "shown", "runner", "later", "closed" }, notification.Log.ToArray());
		}
	}
}
