/*
 * Internal three-value enum: Controller, Action, or None.
 */
using System;
using System.Windows.Forms;
using EnvDTE;

namespace DevExpress.CodeRush.StructuralParser {
	enum MvcCaretPositionCheckType {
		Controller,
		Action,
		None
	}
}
