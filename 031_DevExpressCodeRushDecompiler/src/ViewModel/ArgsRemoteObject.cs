/*
 * Shares one ArgsRemoteObject between processes over .NET Remoting IPC. The serving process calls
 * CreateRemoteObject, which opens a named IPC server channel and publishes one instance under the
 * name Args. Another process calls GetRemoteObject to get a proxy to it at URI. Setting Args
 * through that proxy runs the setter inside the serving process, so PropertyChanged subscribers
 * there see the new value. CloseChannel unregisters whichever channels this process registered.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Security.Principal;

namespace DevExpress.CodeRush.Decompiler.ViewModel {

    [Serializable]
    public class ArgsRemoteObject : MarshalByRefObject, INotifyPropertyChanged {
        /// <summary>
        /// Set only by CreateRemoteObject, so in the serving process both factory methods return
        /// this local object instead of a proxy.
        /// </summary>
        static ArgsRemoteObject Instance;

        static IChannel serverChannel;
        static IChannel clientChannel;
        public static readonly string PREFIX = "DecompilerAPP";
        public static readonly string CHANNEL = String.Format("{0}Channel", PREFIX);
        public static readonly string CLIENT = String.Format("{0}Client", PREFIX);

        public static readonly string ARGS = "Args";

        public static readonly string URI = String.Format("ipc://{0}/{1}", CHANNEL, ARGS);

        string[] args;
        public virtual string[] Args {
            get { return args; }
            set {
                args = value;
                OnPropertyChanged("Args");
            }
        }

        protected virtual void OnPropertyChanged(string name) {
            OnPropertyChanged(new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Kept out of any serialized copy, so subscribers stay with the object in its own process.
        /// </summary>
        [NonSerialized]
        PropertyChangedEventHandler propertyChanged;
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e) {
            if(propertyChanged != null)
                propertyChanged(this, e);
        }

        public virtual event PropertyChangedEventHandler PropertyChanged {
            add { propertyChanged += value; }
            remove { propertyChanged -= value; }
        }

        public static ArgsRemoteObject GetRemoteObject()
        {
            if(Instance != null) return Instance;

            clientChannel = new IpcClientChannel(CLIENT, null);
            ChannelServices.RegisterChannel(clientChannel, true);
            // Activator.GetObject builds the proxy without contacting the server, so a missing
            // server shows up only when a member is first used.
            return Activator.GetObject(typeof(ArgsRemoteObject), URI) as ArgsRemoteObject;
        }
        public static ArgsRemoteObject CreateRemoteObject()
        {
            if(Instance != null) {
                return Instance;
            }
            IDictionary properties = new Hashtable();
            properties["portName"] = CHANNEL;
            using(WindowsIdentity identity = WindowsIdentity.GetCurrent()) {
                // Grants access to the channel by the current user's account name.
                properties["authorizedGroup"] = identity.Name;
            }
            serverChannel = new IpcServerChannel(properties, null);
            ChannelServices.RegisterChannel(serverChannel, true);
            Instance = new ArgsRemoteObject();
            RemotingServices.Marshal(Instance, ARGS, typeof(ArgsRemoteObject));

            return Instance;
        }

        public static void CloseChannel()
        {
            if(serverChannel != null)
                ChannelServices.UnregisterChannel(serverChannel);

            if(clientChannel != null)
                ChannelServices.UnregisterChannel(clientChannel);

            // Clearing both fields makes a second call do nothing.
            serverChannel = null;
            clientChannel = null;
        }
    }
}
