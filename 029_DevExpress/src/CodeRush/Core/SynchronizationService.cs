/*
 * Forwards every ISynchronizeInvoke call (BeginInvoke, EndInvoke, Invoke, InvokeRequired) straight
 * to the static SynchronizationManager, so this service holds no state of its own. Initialization
 * registers the instance with ParserServices, and finalization unregisters it, so the parser can
 * reach it only between those two calls.
 */
using System;
using System.ComponentModel;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Threading;
namespace DevExpress.CodeRush.Core
{
	//-----------------------------------------------------------------------------
    public sealed class SynchronizationService : Service, ISynchronizationService, ISynchronizeInvoke
    {
		//-----------------------------------------------------------------------------
        internal SynchronizationService()
        {
        }

		//-----------------------------------------------------------------------------
		protected internal override void InitializeService(InitializeCause cause)
		{
			// Runs on service start-up, handing this instance to the parser layer so parser code
			// can marshal work through the same SynchronizationManager.
			ParserServices.RegisterSynchronizationService(this);
		}

		//-----------------------------------------------------------------------------
		protected internal override void FinalizeService(FinalizeCause cause)
		{
			// Takes no argument, so it clears whatever service is registered rather than checking
			// that it is this instance.
			ParserServices.UnregisterSynchronizationService();
		}

		//-----------------------------------------------------------------------------
		protected internal override string Name { get { return "Synchronization"; } }

		//-----------------------------------------------------------------------------
        public IAsyncResult BeginInvoke(Delegate method, params object[] args)
        {
            return SynchronizationManager.BeginInvoke(method, args);
        }

		//-----------------------------------------------------------------------------
        public IAsyncResult BeginInvoke(Delegate method)
        {
            // The overload without arguments passes null as the argument array instead of an empty
            // one.
            return SynchronizationManager.BeginInvoke(method, null);
        }

		//-----------------------------------------------------------------------------
        public object EndInvoke(IAsyncResult result)
        {
            return SynchronizationManager.EndInvoke(result);
        }

		//-----------------------------------------------------------------------------
        public object Invoke(Delegate method, params object[] args)
        {
            return SynchronizationManager.Invoke(method, args);
        }
		
		//-----------------------------------------------------------------------------
        public object Invoke(Delegate method)
        {
            // Same null-argument forwarding as the BeginInvoke overload without arguments.
            return SynchronizationManager.Invoke(method, null);
        }

		//-----------------------------------------------------------------------------
        public bool InvokeRequired
        {
            // Read live from SynchronizationManager on each access, never cached.
            get { return SynchronizationManager.InvokeRequired; }
        }
    }
}
