using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Notifications;
using Xunit;

namespace DevExpressNotifications.Tests
{
    public class ClientNotificationServiceTests
    {
        class MemoryStorage : IClientNotificationStorage
        {
            public readonly Dictionary<string, string> Values = new Dictionary<string, string>();
            public void SetValue(string key, string value) { Values[key] = value; }
            public string GetValue(string key) { string v; return Values.TryGetValue(key, out v) ? v : null; }
        }

        class Server : IClientNotificationWebService, IClientInfoProvider, IClientNotificationUIService, IServiceProvider
        {
            public IClientNotificationStorage Storage = new MemoryStorage();
            public int Calls;
            public List<IClientNotification> Shown = new List<IClientNotification>();
            public void CheckForNotificationsAsync(ClientInfo client, Action<IClientNotification[]> callback)
            {
                Calls++;
                callback(new IClientNotification[] { new ClientNotification("id1", "New build", "text", "http://localhost/") });
            }
            public ClientInfo GetCurrentClient() { return new ClientInfo("u", 1); }
            public void ShowNotifications(IEnumerable<IClientNotification> notifications) { Shown.AddRange(notifications); }
            public object GetService(Type serviceType)
            {
                if (serviceType == typeof(IClientNotificationStorage)) return Storage;
                return this;
            }
        }

        [Fact]
        public void CheckForNotificationsShowsWhatTheServerSentAtMostOnceADay()
        {
            var host = new Server();
            var service = new ClientNotificationService(host);
            var now = new DateTime(2024, 3, 1, 12, 0, 0, DateTimeKind.Utc);

            service.CheckForNotifications(now);
            Assert.Equal(1, host.Calls);
            Assert.Equal("New build", host.Shown.Single().Title);
            Assert.Equal(now, service.GetLastCheckTime());

            service.CheckForNotifications(now.AddHours(23));
            Assert.Equal(1, host.Calls);

            service.CheckForNotifications(now.AddHours(25));
            Assert.Equal(2, host.Calls);
        }

        [Fact]
        public void DisabledNotificationsAreNotFetched()
        {
            var host = new Server();
            ClientNotificationService.DisableNotifications(host.Storage);
            new ClientNotificationService(host).CheckForNotifications(DateTime.UtcNow);
            Assert.Equal(0, host.Calls);

            ClientNotificationService.EnableNotifications(host.Storage);
            new ClientNotificationService(host).CheckForNotifications(DateTime.UtcNow);
            Assert.Equal(1, host.Calls);
        }

        [Fact]
        public void RegistryStorageKeepsTheOptOut()
        {
            var storage = new RegistryClientNotificationStorage();
            try
            {
                ClientNotificationService.DisableNotifications(storage);
                Assert.True(ClientNotificationService.CheckNotificationsAreDisabled(new RegistryClientNotificationStorage()));
            }
            finally
            {
                ClientNotificationService.EnableNotifications(storage);
            }
            Assert.False(ClientNotificationService.CheckNotificationsAreDisabled(storage));
        }
    }

    public class DXProductsTests
    {
        class Registry : IRegistryService
        {
            public readonly Dictionary<string, string[]> SubKeys = new Dictionary<string, string[]>();
            public readonly Dictionary<string, object> Values = new Dictionary<string, object>();
            public string[] GetLocalMachineSubKeyNames(string key) { string[] r; return SubKeys.TryGetValue(key, out r) ? r : null; }
            public bool TryGetLocalMachineStringValue(string key, string name, out string result)
            {
                object v; result = null;
                if (!Values.TryGetValue(key + "|" + name, out v)) return false;
                result = (string)v; return true;
            }
            public bool TryGetLocalMachineIntValue(string key, string name, out int result)
            {
                object v; result = 0;
                if (!Values.TryGetValue(key + "|" + name, out v)) return false;
                result = (int)v; return true;
            }
        }

        [Fact]
        public void InstalledProductsAreReadPerVersionWithTheirKinds()
        {
            var registry = new Registry();
            registry.SubKeys[DXProducts.ComponentsKey] = new[] { "v13.1", "v12.2" };
            registry.Values[DXProducts.ComponentsKey + @"\v13.1|Build"] = 5;
            registry.Values[DXProducts.ComponentsKey + @"\v12.2|Build"] = 7;
            registry.SubKeys[DXProducts.ComponentsKey + @"\v13.1"] = new[] { "Windows Forms", "WPF Components", "Unknown" };
            registry.SubKeys[DXProducts.ComponentsKey + @"\v12.2"] = new[] { "ASP.NET" };
            var products = new DXProducts(registry);

            DXInstalledProductInfo[] installed = products.GetInstalledProductsByVersion();

            Assert.Equal(new[] { "12.2.7", "13.1.5" }, installed.Select(p => p.Version).ToArray());
            Assert.Equal(DXProductKind.DXperienceASP, installed[0].GetProductKindMask());
            Assert.Equal(DXProductKind.DXperienceWin | DXProductKind.DXperienceWPF, installed[1].GetProductKindMask());
            Assert.Equal(new Version(13, 1, 5, 0), products.GetLatestInstalledVersion());
            Assert.True(products.CanShowNotificationsForInstalledVersion());
        }

        [Fact]
        public void TheLatestVersionIsTheGreatestNumerically()
        {
            var registry = new Registry();
            registry.SubKeys[DXProducts.ComponentsKey] = new[] { "v13.1", "v9.3" };
            registry.Values[DXProducts.ComponentsKey + @"\v13.1|Build"] = 5;
            registry.Values[DXProducts.ComponentsKey + @"\v9.3|Build"] = 8;
            Assert.Equal(new Version(13, 1, 5, 0), new DXProducts(registry).GetLatestInstalledVersion());
        }

        [Fact]
        public void VersionsBefore131DoNotShowNotifications()
        {
            var registry = new Registry();
            registry.SubKeys[DXProducts.DevExtremeKey] = new[] { "v12.2" };
            registry.Values[DXProducts.DevExtremeKey + @"\v12.2|Build"] = 7;
            Assert.False(new DXProducts(registry).CanShowNotificationsForInstalledVersion());
            Assert.False(new DXProducts(new Registry()).CanShowNotificationsForInstalledVersion());
        }
    }
}
