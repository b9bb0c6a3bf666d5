/*
 * Wraps a single ArgsRemoteObject: Args reads and writes pass through to it, and its
 * PropertyChanged events are re-raised from the wrapper through the static Instance. Create allows
 * only one wrapper per process, and a RemotingException while subscribing leaves the wrapper with
 * no remote object, so Args then reads as null and ignores writes.
 */
using System;
using System.ComponentModel;
using System.Runtime.Remoting;

namespace DevExpress.CodeRush.Decompiler.ViewModel {
    class ArgsRemoteObjectWrapper : ArgsRemoteObject {
        public static ArgsRemoteObjectWrapper Instance;

        ArgsRemoteObject remoteObject;

        /// <summary>
        /// Instance is set before subscribing, so the static handler has a target as soon as events
        /// can arrive.
        /// </summary>
        ArgsRemoteObjectWrapper(ArgsRemoteObject obj) {
            try {
                remoteObject = obj;
                Instance = this;
                if(remoteObject != null) remoteObject.PropertyChanged += RemoteObject_PropertyChanged;
            }
            catch(RemotingException) {
                remoteObject = null;
            }
        }

        public override string[] Args {
            get { return remoteObject?.Args; }
            set { if(remoteObject != null) remoteObject.Args = value; }
        }

        /// <summary>
        /// Static so the subscription does not hold the wrapper itself; it relies on Instance being
        /// set.
        /// </summary>
        static void RemoteObject_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            Instance.OnPropertyChanged(e);
        }

        public static ArgsRemoteObjectWrapper Create(ArgsRemoteObject obj) {
            // A second call throws once an instance exists.
            if(Instance != null) throw new Exception();
            Instance = new ArgsRemoteObjectWrapper(obj);
            return Instance;
        }

        public static void Cleanup() {
        }
    }
}
