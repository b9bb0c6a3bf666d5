using System;
using DevExpress.CodeRush.VSCore;
using VSLangProj;
using VSLangProj80;
using EnvDTE;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// Wraps a VSLangProj.Reference, and most properties read straight through to it. A null
	/// reference is rejected when the wrapper is built.
	/// </summary>
	public class VSReference : Reference {
		private VSLangProj.Reference _ReferenceObject;
		protected internal VSReference(Project project, VSLangProj.Reference vsReference) : base(project) {
			if (vsReference == null)
				throw new ArgumentNullException("vsReference");
			_ReferenceObject = vsReference;
		}
		#region Internal Properties
		internal VSLangProj.Reference ReferenceObject { get { return _ReferenceObject; } }

		#endregion

		/// <summary>
		/// Looks the reference up again by project name and reference name and casts it to
		/// Reference3. The result is null when there is no solution, the project is not found, or
		/// the reference is not a Reference3.
		/// </summary>
		private Reference3 GetReference3() {
			Reference3 retVal = null;
			if (CodeRush.Solution == null) return null;
			EnvDTE.Project project = CodeRush.Solution.FindEnvDTEProject(this.Project.Name);
			if (project != null) {
				VSLangProj.VSProject vsProject = project.Object as VSLangProj.VSProject;
				retVal = vsProject.References.Find(Name) as Reference3;
			}
			return retVal;
		}


		#region Member Overrides
		/// <summary>
		/// Removes the reference from it's containing Project.
		/// </summary>
		public override void Remove() {
			_ReferenceObject.Remove();
		}
		#endregion
		#region Public Properties
		/// <summary>
		/// The name of the reference. For managed references, the assembly name (no extension). For unmanaged references, the name of the file (with extension).
		/// </summary>
		public override string Name {
			get {
				return _ReferenceObject.Name;
			}
		}
		/// <summary>
		/// The build number of the reference.
		/// </summary>
		public override int BuildNumber {
			get {
				return _ReferenceObject.BuildNumber;
			}
		}
		/// <summary>
		/// Indicates whether the reference is automatically copied to the project output directory during a build.
		/// </summary>
		public override bool CopyLocal {
			get {
				return _ReferenceObject.CopyLocal;
			}
			set {
				_ReferenceObject.CopyLocal = value;
			}
		}

		/// <summary>
		/// The culture of the reference.
		/// </summary>
		public override string Culture {
			get {
				return _ReferenceObject.Culture;
			}
		}

		/// <summary>
		/// The description of the reference; for example, "Microsoft Data Access – Core Interface Library".
		/// </summary>
		public override string Description {
			get {
				return _ReferenceObject.Description;
			}
		}

		/// <summary>
		/// The identity of the reference.
		/// </summary>
		public override string Identity {
			get {
				return _ReferenceObject.Identity;
			}
		}

		/// <summary>
		/// The major version number of the reference.
		/// </summary>
		public override int MajorVersion {
			get {
				return _ReferenceObject.MajorVersion;
			}
		}

		/// <summary>
		/// The minor version number of the reference.
		/// </summary>
		public override int MinorVersion {
			get {
				return _ReferenceObject.MinorVersion;
			}
		}

		/// <summary>
		/// The full path and file name of the reference.
		/// </summary>
		public override string Path {
			get {
				return _ReferenceObject.Path;
			}
		}

		/// <summary>
		/// The public key for the reference.
		/// </summary>
		public override string PublicKeyToken {
			get {
				return _ReferenceObject.PublicKeyToken;
			}
		}

		/// <summary>
		/// The revision number of the reference.
		/// </summary>
		public override int RevisionNumber {
			get {
				return _ReferenceObject.RevisionNumber;
			}
		}


		/// <summary>
		/// Indicates whether the reference is strongly named.
		/// </summary>
		public override bool StrongName {
			get {
				return _ReferenceObject.StrongName;
			}
		}


		/// <summary>
		/// Read-only. Indicates the type of reference.
		/// </summary>
		public override ReferenceType Type {
			get {
				return (ReferenceType)_ReferenceObject.Type;
			}
		}

		/// <summary>
		/// The version of the reference.
		/// </summary>
		public override string Version {
			get {
				return _ReferenceObject.Version;
			}
		}

		/// <summary>
		/// Read-only. Indicates whether the reference is an Assembly Reference or a Project reference.
		/// </summary>
		public override bool SupportsSpecificVersion {
			// True whenever the re-lookup yields a Reference3; the kind of reference is not
			// checked.
			get {
				return GetReference3() != null;
			}
		}

		/// <summary>
		/// Indicates whether the CLR should load the correct version of an assembly based on the version.
		/// </summary>
		public override bool SpecificVersion {
			// Where Reference3 is unavailable, reading gives false and setting is silently
			// ignored.
			get {
				Reference3 reference3 = GetReference3();
				if (reference3 == null) return false;
				return reference3.SpecificVersion;
			}
			set {
				Reference3 reference3 = GetReference3();
				if (reference3 == null) return;
				reference3.SpecificVersion = value;
			}
		}
		#endregion
	}
}
