// Stand-in for the IDE's project properties (see Properties.cs): the TargetFramework property, which the IDE
// answers as a number (major version << 16, third part << 8, second part: 4.5 is 0x40005, 4.5.1 is 0x40105)
// where the project file names it as text (TargetFramework net45, or TargetFrameworkVersion v4.5).
using System;
using System.Text.RegularExpressions;

namespace IdeHost
{
	public partial class DteProject
	{
		static readonly Regex _FrameworkName = new Regex("^(net(?<v>[1-4]\\d{1,2})|v(?<v>\\d(\\.\\d+){1,2}))$");

		/// <summary>Sets the project's TargetFramework as the IDE's number, for a .NET Framework version the project file names.</summary>
		void SetTargetFramework(DteProperties properties)
		{
			string name = Value(ProjectFile.DocumentElement, "TargetFramework") ?? Value(ProjectFile.DocumentElement, "TargetFrameworkVersion");
			Match match = name == null ? Match.Empty : _FrameworkName.Match(name);
			if (!match.Success)
				return;
			string version = match.Groups["v"].Value.Replace(".", string.Empty);
			uint number = (uint)(version[0] - '0') << 16;
			if (version.Length > 1)
				number |= (uint)(version[1] - '0');
			if (version.Length > 2)
				number |= (uint)(version[2] - '0') << 8;
			properties.Set("TargetFramework", number);
		}
	}
}
