// Stand-in for the IDE's Miscellaneous Files project (the IDE can't run here): a file opened in a view while no
// solution is open joins it, in the temporary solution (no file of its own) that the IDE opens around it. The core
// loads that project with its base loader; its source model loads the core library, so a lone file's types resolve.
using System;
using EnvDTE;

namespace IdeHost
{
	public partial class DteSolution
	{
		bool _Temporary;

		/// <summary>
		/// Puts a file that no project holds into the Miscellaneous Files project while no solution file is open;
		/// true when that opened the temporary solution.
		/// </summary>
		public bool AddMiscFile(string fullName)
		{
			if (_FullName.Length > 0 || FindProject(fullName) != null)
				return false;
			DteProject misc = _Projects.Find(project => project.IsMisc);
			if (misc == null)
				_Projects.Add(misc = new DteProject(_Dte));
			misc.Items.Add(new DteProjectItem(misc, fullName, true));
			if (_Temporary)
				return false;
			return _Temporary = true;
		}
	}

	public partial class DteProject
	{
		const string MiscFilesKind = "{66A2671D-8FB5-11D2-AA7E-00C04F688DDE}";

		/// <summary>The Miscellaneous Files project: no project file, properties, configurations or language project.</summary>
		internal DteProject(Dte dte)
		{
			_Dte = dte;
			_Name = "Miscellaneous Files";
			_FullName = string.Empty;
			_Kind = MiscFilesKind;
		}

		public bool IsMisc { get { return _Kind == MiscFilesKind; } }

		/// <summary>The Miscellaneous Files project has no code model.</summary>
		public CodeModel get_CodeModel()
		{
			if (!IsMisc)
				throw new NotImplementedException("The IDE stand-in has no Project.CodeModel.");
			return null;
		}
	}
}
