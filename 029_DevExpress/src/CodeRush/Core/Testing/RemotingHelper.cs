using System;
using System.Collections;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Security.AccessControl;
using System.Security.Principal;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Core;

namespace DevExpress.CodeRush.Core.Testing
{
    public class RemotingHelper
    {
        /// <summary>
        /// Returns the channel already registered under name if one exists; otherwise it builds and
        /// registers a new one. On failure, the exception is logged only for the server, and the
        /// returned channel may be null or unregistered.
        /// </summary>
        static IChannel RegisterChannel(string name, bool server)
        {
            IChannel ipcChannel = null;
            try
            {
                ipcChannel = ChannelServices.GetChannel(name);
                if (ipcChannel != null)
                    return ipcChannel;

                IDictionary props = new Hashtable();
                props.Add("name", name);
                // The portName is what client ipc URLs address, so it is set to the channel name.
                props.Add("portName", name);
                props.Add("priority", "100");
                props.Add("exclusiveAddressUse", "false");
                props.Add("typeFilterLevel", "Full");
                props.Add("secure", "false");
                // The server's binary formatter deserializes with Full type filtering. The
                // security descriptor built below limits access to the server channel to the
                // current Windows user.
                if (server)
                    ipcChannel = new IpcServerChannel(props,
                                                      new BinaryServerFormatterSinkProvider(props, null)
                                                          {
                                                              TypeFilterLevel
                                                                  = TypeFilterLevel.Full
                                                          },
                                                      CreateCurrentUserSecurityDescriptor());
                else
                    ipcChannel = new IpcClientChannel(props, new BinaryClientFormatterSinkProvider(props, null));
                ChannelServices.RegisterChannel(ipcChannel, false);
            }
            catch (Exception ex)
            {
                if (server)
                    LogBase<Log>.SendException(ex);
            }
            return ipcChannel;
        }
        static CommonSecurityDescriptor CreateCurrentUserSecurityDescriptor()
        {
            SecurityIdentifier user = WindowsIdentity.GetCurrent().User;
            // Room is made for one ACE. The access mask of -1 sets every bit, which grants the
            // current user full access and gives no entry to anyone else.
            DiscretionaryAcl dacl = new DiscretionaryAcl(false, false, 1);
            dacl.AddAccess(AccessControlType.Allow, user, -1, InheritanceFlags.None, PropagationFlags.None);
            return new CommonSecurityDescriptor(false, false,
                ControlFlags.GroupDefaulted | ControlFlags.OwnerDefaulted | ControlFlags.DiscretionaryAclPresent,
                null, null, null, dacl);
        }
        public static string GetChannelName()
        {
            // The GUID prefix makes each call return a new name, so separate runs get separate
            // channels.
            return Guid.NewGuid().ToString() + "UnitTestRunnerServer";
        }
        public static IChannel RegisterServerChannel(Type type, string name)
        {
            IChannel ipcChannel = RegisterChannel(name, true);
            // SingleCall creates a new server object for every remote call. The URI must match the
            // one GetRemouteObject builds.
            RemotingConfiguration.RegisterWellKnownServiceType(type, "UnitTestRunner", WellKnownObjectMode.SingleCall);
            return ipcChannel;
        }
        public static void UnregisterServerChannel(IChannel channel)
        {
            if (channel == null) return;
            IChannelReceiver receiver = channel as IChannelReceiver;
            // Only receiving channels listen, so a client channel skips StopListening.
            if (receiver != null)
                receiver.StopListening(null);
            ChannelServices.UnregisterChannel(channel);
        }
        public T GetRemouteObject<T>(string serverChannelName)
        {
            // The client channel name is derived from the server name, so a repeat call for the
            // same server reuses that channel through RegisterChannel.
            RegisterChannel("UnitTestRunnerClient" + serverChannelName, false);
            Type type = typeof(T);
            string serverAddress = String.Format("ipc://{0}/UnitTestRunner", serverChannelName);
            // Connect only builds a proxy; the server is first contacted when a member is called
            // through it.
            return (T)RemotingServices.Connect(type, serverAddress);
        }
    }
}
