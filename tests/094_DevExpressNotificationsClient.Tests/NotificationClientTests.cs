using System;
using System.Linq;
using DevExpress.Notifications;
using DevExpress.Notifications.Client;
using DevExpress.Notifications.Client.VisualStudio;
using Microsoft.Internal.VisualStudio.UserNotifications;
using Xunit;

namespace DevExpressNotificationsClient.Tests
{
    public class NotificationClientTests
    {
        // The IDE side: a service provider that serves the notification hub.
        class Ide : IServiceProvider
        {
            public readonly UserNotificationService Hub = new UserNotificationService();
            public IVsUserNotificationManager Manager { get { return Hub.GetNotificationManagerAsync().Result; } }
            public object GetService(Type serviceType)
            {
                return serviceType == typeof(SVsUserNotificationService) ? Hub : null;
            }
        }

        class DXProvider : NotificationProvider
        {
        }

        static NotificationProvider Register(Ide ide)
        {
            var provider = new DXProvider();
            new NotificationService(ide).RegisterProvider(provider);
            return provider;
        }

        [Fact]
        public void ServerNotificationsReachTheHubOnceEach()
        {
            var ide = new Ide();
            NotificationProvider provider = Register(ide);
            var ui = new VSClientNotificationUIService(provider);
            var fromServer = new IClientNotification[] { new ClientNotification("n1", "New build", "Download it", "http://localhost/") };

            ui.ShowNotifications(fromServer);
            ui.ShowNotifications(fromServer);

            IVsUserNotification shown = ide.Manager.GetNotifications(provider.GetProviderGuid(), Guid.Empty).Single();
            Assert.Equal(NotificationIdentifierUtil.GetGuidIdentifier("n1"), shown.Identifier);
            Assert.Equal("New build", shown.Title);
            Assert.Equal("Download it", shown.Description);
        }

        [Fact]
        public void HubClickReachesTheProvidersHandlers()
        {
            var ide = new Ide();
            NotificationProvider provider = Register(ide);
            provider.AddNotification(new UserNotificationInfo { Identifier = "n2", Title = "t" });
            string clicked = null;
            provider.NotificationClicked += (s, e) => { clicked = e.Notification.Title; e.Result = false; };

            var registered = (System.Collections.Generic.IDictionary<Guid, IVsUserNotificationProvider>)typeof(UserNotificationManager)
                .GetField("_notificationProviders", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .GetValue(ide.Manager);
            IVsUserNotification notification = ide.Manager.GetNotifications(provider.GetProviderGuid(), Guid.Empty).Single();
            bool handled = registered[provider.GetProviderGuid()].OnClickAsync(notification).Result;

            Assert.Equal("t", clicked);
            Assert.False(handled);
        }
    }
}
