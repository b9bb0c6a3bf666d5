/*
 * Wraps COM connection points and interface probes. GetConnectionPoint looks up the connection
 * point for an interface id on an object that implements IConnectionPointContainer and wraps it in
 * a private class that keeps the Advise cookie, so callers hook and unhook a sink without handling
 * cookies; any lookup failure yields null. The HasInterface overloads reduce a type or object to
 * an IID and a raw IUnknown pointer, test it with QueryInterface and release the references they
 * take. SupportsConnectionPoint turns the lookup into a yes-or-no answer.
 */
namespace DevExpress.CodeRush.Win32
{
    using System;
    using System.Security.Permissions;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

	public static class ComUtilities
	{
        /// <summary>
        /// Holds one connection point with at most one hooked sink; m_Hooked and m_Cookie record
        /// that sink so Unadvise can disconnect it.
        /// </summary>
        [SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
        private class ComConnectionPoint : IComConnectionPoint
        {
            private IConnectionPoint m_ConnectionPoint;
            private int m_Cookie;
            private bool m_Hooked;
            public ComConnectionPoint(IConnectionPoint connectionPoint)
            {
                if (connectionPoint == null)
                {
                    throw new ArgumentNullException("connectionPoint");
                }
                this.m_ConnectionPoint = connectionPoint;
            }

            public void Advise(object sink)
            {
                if (sink == null)
                {
                    throw new ArgumentNullException("sink");
                }
                // The lock keeps concurrent Advise and Unadvise calls from hooking twice or
                // unhooking with a stale cookie.
                lock (this)
                {
                    // A second Advise while hooked is ignored, so the new sink is not connected
                    // and the first one stays hooked.
                    if (this.m_Hooked)
                    {
                        return;
                    }
                    try
                    {
                        this.m_ConnectionPoint.Advise(sink, out this.m_Cookie);
                        this.m_Hooked = true;
                    }
                    catch (Exception exception)
                    {
                        // The state stays unhooked after a failed Advise, so a later call can try
                        // again.
                        this.m_Hooked = false;
                        throw exception;
                    }
                }
            }

            /// <summary>
            /// Does nothing when not hooked, so repeated calls are harmless; otherwise it returns
            /// the cookie stored by Advise.
            /// </summary>
            public void Unadvise()
            {
                lock (this)
                {
                    if (this.m_Hooked)
                    {
                        this.m_ConnectionPoint.Unadvise(this.m_Cookie);
                        this.m_Hooked = false;
                    }
                }
            }
        }

		public static IComConnectionPoint GetConnectionPoint(object comObj, Type interfaceType)
		{
            // A null type gives null rather than throwing; otherwise the type's GUID is used as
            // the IID.
            if (interfaceType == null)
            {
                return null;
            }
            return GetConnectionPoint(comObj, interfaceType.GUID);
		}

		public static IComConnectionPoint GetConnectionPoint<TInterface>(object comObj) where TInterface : class
		{
            return GetConnectionPoint(comObj, typeof(TInterface));
		}

        public static IComConnectionPoint GetConnectionPoint(object comObj, Guid iid)
        {
            // Null is returned when the object is not a connection point container or when
            // FindConnectionPoint throws, e.g. for an IID the object has no point for.
            IConnectionPointContainer container = comObj as IConnectionPointContainer;
            if (container == null)
            {
                return null;
            }
            try
            {
                IConnectionPoint point;
                container.FindConnectionPoint(ref iid, out point);
                return new ComConnectionPoint(point);
            }
            catch
            {
                return null;
            }
        }

        [SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
        public static bool HasInterface(IntPtr punk, Type interfaceType)
        {
            if (interfaceType == null)
            {
                return false;
            }
            return HasInterface(punk, interfaceType.GUID);
        }

        [SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
        public static bool HasInterface<TInterface>(IntPtr pUnk) where TInterface : class
        {
            return HasInterface(pUnk, typeof(TInterface));
        }

        [SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
        public static bool HasInterface(IntPtr punk, Guid iid)
        {
            // A zero pointer is reported as lacking every interface without calling into COM.
            if (punk == IntPtr.Zero)
                return false;
            IntPtr pUnk = IntPtr.Zero;
            // QueryInterface adds a reference on success, so the returned pointer is released at
            // once and only the HRESULT decides the answer.
            int hr = Marshal.QueryInterface(punk, ref iid, out pUnk);
            if (pUnk != IntPtr.Zero)
            {
                Marshal.Release(pUnk);
            }
            return HResult.Succeeded(hr);
        }

        [SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
        public static bool HasInterface(object comObj, Type interfaceType)
        {
            if (interfaceType == null)
            {
                return false;
            }
            return HasInterface(comObj, interfaceType.GUID);
        }

        [SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
        public static bool HasInterface<TInterface>(object comObj) where TInterface : class
        {
            return HasInterface(comObj, typeof(TInterface));
        }

        [SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
        public static bool HasInterface(object comObj, Guid iid)
        {
            // Null objects are reported as lacking the interface instead of throwing.
            if (comObj == null)
            {
                return false;
            }
            // GetIUnknownForObject adds a reference, which is released after the probe.
            IntPtr punk = Marshal.GetIUnknownForObject(comObj);
            bool hasInterface = HasInterface(punk, iid);
            Marshal.Release(punk);
            return hasInterface;
        }

        public static bool SupportsConnectionPoint<TInterface>(object comObj) where TInterface : class
        {
            // True exactly when GetConnectionPoint finds and wraps a point; no sink is advised.
            return GetConnectionPoint<TInterface>(comObj) != null;
        }
	}
}
