/*
 * Lazily computes a set of adornments through a subclass and hands recalculation to a manager.
 * Update marks the decorator stale and queues its document with the manager. The next read of
 * Adornments then rebuilds the set through CalculateAdornments and makes this decorator the owner
 * of each adornment. SetManager also drives the lifecycle: attaching runs SetUp and detaching runs
 * TearDown. Close detaches, clears the set and drops the host.
 */
using DevExpress.CodeRush.Core;
namespace DevExpress.ZenmeRix.Adornments {
	public abstract class AdornmentDecorator : IAdornmentOwner {
		bool _IsValid;
		AdornmentSet _Adornments;
		DocumentAdornmentsHost _Host;
		AdornmentDecoratorManager _Manager;
		int _UpdatesCount;
		protected abstract void SetUp();
		protected abstract void TearDown();
		protected abstract AdornmentSet CalculateAdornments();
		public abstract void DecorateView(TextView view);
		public AdornmentDecorator(DocumentAdornmentsHost host) {
			_Host = host;
			_Adornments = null;
		}
		void FillAdornments() {
			_Adornments = CalculateAdornments();
			SetOwner(_Adornments);
			// Setting the flag only after the owners are stamped keeps the next read of Adornments
			// from rebuilding the set again.
			_IsValid = true;
		}
		protected void SetOwner(AdornmentSet adornmentSet) {
			if (adornmentSet == null)
				return;
			foreach (string key in adornmentSet.Holders) {
				AdornmentList holder = adornmentSet[key];
				if (holder != null)
					foreach (AdornmentBase adornment in holder)
						adornment.Owner = this;
			}
		}
		internal void SetManager(AdornmentDecoratorManager manager) {
			_Manager = manager;
			if (_Manager != null)
				SetUp();
			else
				TearDown();
		}
		public virtual void Close() {
			SetManager(null);
			if (_Adornments != null) {
				_Adornments.Clear();
				_Adornments = null;
			}
			_Host = null;
		}
		public void Update() {
			// Without a manager nothing would process the request, so the decorator is left valid.
			if (_Manager == null)
				return;
			_IsValid = false;
			_Manager.Update(this);
		}
		public virtual void Invalidate() {
			// Unlike Update, this removes the host's adornments at once and queues nothing.
			_IsValid = false;
			Host.RemoveAdornments(this);
		}
		public virtual void RemoveDecoratorAdornments() {
		}
		public virtual void UpdateAdornments() {
		}
		public virtual void UpdateAdornments(DevExpress.CodeRush.StructuralParser.SourceRange range) {
		}
		public void BeginUpdate() {
			_UpdatesCount++;
		}
		public void EndUpdate() {
			// The guard keeps the count at zero or above, so an unmatched EndUpdate is ignored.
			if (_UpdatesCount > 0)
				_UpdatesCount--;
		}

		protected bool IsAborted {
			get {
				if (_Manager == null)
					return false;
				return _Manager.UpdatingIsAborted;
			}
		}

		public bool IsValid { get { return _IsValid; } }
		public DocumentAdornmentsHost Host { get { return _Host; } }
		public AdornmentSet Adornments {
			get {
				if (!IsValid)
					FillAdornments();
				return _Adornments;
			}
		}
		public bool IsUpdating { get { return _UpdatesCount > 0; } }
	}
}
