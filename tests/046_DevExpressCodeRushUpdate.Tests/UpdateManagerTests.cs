using System;
using System.Linq;
using System.Threading;
using DevExpress.CodeRush.Update;
using DevExpress.CodeRush.Update.ServiceReference1;
using Xunit;

namespace DevExpressCodeRushUpdate.Tests
{
    public class UpdateManagerTests
    {
        // An update server that offers these versions.
        class Server : VSNotificationsSoap
        {
            public UpdateCheckResultCode Code = UpdateCheckResultCode.Ok;
            public UpdateVersionInfo[] Versions;
            public CheckUpdateResponse CheckUpdate(CheckUpdateRequest request)
            {
                Assert.Equal("DevExpress.ZenmeRix.MefComponents", request.Body.extensionId);
                return new CheckUpdateResponse(new CheckUpdateResponseBody { CheckUpdateResult = Code, Versions = Versions });
            }
            public GetNotificationsResponse GetNotifications(GetNotificationsRequest request) { throw new NotImplementedException(); }
            public DismissResponse Dismiss(DismissRequest request) { throw new NotImplementedException(); }
        }

        static void Fetch(VSNotificationsSoap server)
        {
            UpdateManager.Service = server;
            using (var done = new ManualResetEvent(false))
            {
                UpdateManager.WebRequest(() => done.Set());
                Assert.True(done.WaitOne(10000));
            }
        }

        [Fact]
        public void ThePickerOffersTheServersNewerVersionsWithTheirLicences()
        {
            Fetch(new Server { Versions = new[] {
                new UpdateVersionInfo { Version = "14.1.5", Url = "u5", IsLicensed = true, LicensedText = "covered" },
                new UpdateVersionInfo { Version = "14.2.1", Url = "u21", IsLicensed = false, LicensedText = "not covered" },
                new UpdateVersionInfo { Version = "13.2.9", Url = "old" } } });
            var installed = new Version(14, 1, 2);
            var main = new UpdateMainRepository(new Version(14, 1, 5), "gallery");

            Assert.True(UpdateManager.HasWebData);
            Assert.True(main.IsLicensed);
            Assert.False(UpdateManager.HasOnlyMainVersion(main, installed));
            var picker = new VersionsSelectorViewModel();
            UpdateRepository picked = null;
            picker.SelectionChanged = rep => picked = rep;
            picker.InitVersionsFromServer(main, installed);
            Assert.Equal(new[] { "gallery", "u21" }, picker.Versions.Select(v => v.Url).ToArray());
            picker.SelectedVersion = picker.Versions[1];
            Assert.Equal("not covered", picked.LicensedText);
            Assert.False(picked.IsLicensed);

            // a server with nothing new leaves the gallery's version alone, and unlicensed
            Fetch(new Server { Code = UpdateCheckResultCode.NotFound });
            Assert.False(UpdateManager.HasWebData);
            main = new UpdateMainRepository(new Version(14, 1, 5), "gallery");
            Assert.True(UpdateManager.HasOnlyMainVersion(main, installed));
            Assert.False(main.IsLicensed);
        }
    }
}
