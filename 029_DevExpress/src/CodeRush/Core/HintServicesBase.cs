/*
 * Decides whether each hint may be shown by keeping per-feature groups of per-hint statistics,
 * loaded lazily from option storage and saved back when the service finalizes. The HintManager
 * getter loads the manager on first access from the "Hinting" storage section named by the
 * subclass's GetStatsSectionName. GetFeatureGroup and GetHintStats then find or create the group
 * and stats entry for a hint. HintIsEnabled checks the group, then the hint, counts the call, and
 * only then consults the service-wide Enabled flag and the display limit. The two Disable methods
 * clear the same flags HintIsEnabled reads.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.CodeRush.Core {
	public abstract class HintServicesBase : Service {
		/// <summary>
		/// Starts false, so HintIsEnabled answers false until Enabled is set, although execution
		/// counts still grow.
		/// </summary>
		bool _Enabled = false;
		FeatureHintManager _HintManager;

		public abstract string GetStatsSectionName();

		internal HintServicesBase(){}
		protected internal override void InitializeService(InitializeCause cause){}
		protected internal override void FinalizeService(FinalizeCause cause) {
			// Reading HintManager loads the manager if it was never loaded, so settings are saved
			// even when no hint was queried; the save is skipped only when loading itself leaves
			// the manager null.
			if(HintManager != null)
				this.SaveHintManagerSettings();
		}
		#region Backend Methods

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void InitializeHintManager(){
			// The storage is disposed as soon as Load returns.
			using(DecoupledStorage storage = CodeRush.Options.GetStorage("Hinting", this.GetStatsSectionName())) 
				this._HintManager = FeatureHintManager.Load(storage);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SaveHintManagerSettings() {
			// Reads the field rather than the property, so calling this before anything loaded the
			// manager does nothing instead of loading it.
			if(this._HintManager == null)
				return;
			using (DecoupledStorage storage = CodeRush.Options.GetStorage("Hinting", this.GetStatsSectionName()))
				this._HintManager.Save(storage);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public HintStats GetHintStats(FeatureGroup featureGroup, HintBase hint){
			// Stats are keyed by hint ID within the group; the first lookup seeds the display
			// limit and per-session flag from the hint, and later changes to those hint values do
			// not reach existing stats.
			HintStats stats = featureGroup.Find(hint.ID);
			if(stats == null){
				stats = new HintStats(hint.ID);
				stats.DisplayLimit = hint.DisplayLimit;
				stats.PerSessionDisplayLimits = hint.ResetDisplayCountOnStartup;
				featureGroup.Add(stats);
			}
			return stats;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public FeatureGroup GetFeatureGroup(HintBase hint){
			string featureName = hint.Feature;
			// Hints with no feature share one "Uncategorized" group.
			if(featureName == null)
				featureName = "Uncategorized";
			FeatureGroup featureGroup = HintManager.Find(featureName);
			if(featureGroup == null){
				// The group takes its color from whichever hint creates it; colors on later hints
				// in the same group are ignored.
				featureGroup = new FeatureGroup(featureName);  
				featureGroup.Color = hint.Color;
				HintManager.Add(featureGroup);
			}
			return featureGroup;
		}
		#endregion

		#region Public Members
		public bool HintIsEnabled(HintBase hint){
			if(hint == null)
				return false;
			FeatureGroup featureGroup = this.GetFeatureGroup(hint);
			if(!featureGroup.Enabled)
				return false;
			HintStats stats = this.GetHintStats(featureGroup, hint); 
			if(!stats.Enabled)
				return false;
			// The count is raised before the service-wide flag is checked, so executions are
			// recorded while the service is disabled, but not while the group or hint is disabled.
			++stats.ExecutionCount;
			if(!_Enabled)
				return false;
			return stats.DisplayWithinLimits();
		}
		public void DisableHint(HintBase hint) {
			if(hint == null)
				return;
			FeatureGroup featureGroup = this.GetFeatureGroup(hint);
			// Disabling a hint inside an already disabled group changes nothing; otherwise the
			// lookups above create the group and stats if missing, so disabling an unseen hint
			// registers it.
			if(!featureGroup.Enabled)
				return;
			HintStats stats = this.GetHintStats(featureGroup, hint); 
			if(stats.Enabled) 
				stats.Enabled = false;
		}
		public void DisableHintFeatureGroup(HintBase hint) {
			if(hint == null)
				return;
			FeatureGroup featureGroup = this.GetFeatureGroup(hint);
			if(!featureGroup.Enabled)
				return;
			// Clears the group flag and the flag of every stats entry currently in the group.
			featureGroup.Enabled = false;
			for (int i = 0; i < featureGroup.Count; i++) {
				HintStats stats = featureGroup[i];
				if(stats.Enabled)
					stats.Enabled = false;
			}
		}
		#endregion

		#region Properties
		public bool Enabled {
			get {
				return this._Enabled; 
			}
			set {
				this._Enabled = value; 
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public FeatureHintManager HintManager {
			get{
				if(this._HintManager == null)
					this.InitializeHintManager();
				return this._HintManager;
			}
		}
		#endregion
	}
}
