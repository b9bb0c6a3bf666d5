/*
 * Declares the node kinds project, file, namespace, type, member and reference, plus Unknown.
 */
using System;
using System.Windows.Forms;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_References
{
	public enum NodeType
	{
		Project,
		File,
		Namespace,
		Type,
		Member,
		Reference,
    Unknown
	}
}
