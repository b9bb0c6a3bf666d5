// Stand-in for the Windows Forms control suite that can't be had (no registry serves it): the filter
// control, which edits a criteria string over the columns it is given, with only the members the
// parts call (Organize Members' group editor). The criteria is read with the criteria stand-in's
// parser (Data/Filtering.cs) into groups (all of / any of) and clauses ([Field] op 'value'),
// shown a row each, and written back as the same language; a clause with no value yet is left out.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.Data.Filtering;
using DevExpress.ZenmeRix.Controls.Data.Filtering.Helpers;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;

namespace DevExpress.ZenmeRix.Controls.Data.Filtering.Helpers {
	/// <summary>The comparison of a clause.</summary>
	public enum ClauseType { Equals, DoesNotEqual, Greater, GreaterOrEqual, Less, LessOrEqual }
}

namespace DevExpress.ZenmeRix.Controls.XtraEditors.Filtering {
	public enum FilterColumnClauseClass { Generic, String, DateTime, Lookup, Blob }

	public enum FilterChangedAction { RebuildWholeTree, AddNode, RemoveNode, UpdateProperty, UpdateOperator, ValueChanged, GroupTypeChanged }

	/// <summary>A column a clause can filter on: its name, caption, value editor and the comparisons it allows.</summary>
	public abstract class FilterColumn {
		public abstract string ColumnCaption { get; }
		public abstract RepositoryItem ColumnEditor { get; }
		public abstract Type ColumnType { get; }
		public abstract string FieldName { get; }
		public abstract Image Image { get; }
		public abstract FilterColumnClauseClass ClauseClass { get; }
		public virtual bool IsValidClause(ClauseType clause) { return true; }
	}

	public class FilterColumnCollection : List<FilterColumn> {
		/// <summary>The column of the property's field name; null when none has it.</summary>
		public FilterColumn this[OperandProperty property] {
			get {
				if(property == null) return null;
				foreach(FilterColumn column in this)
					if(column.FieldName == property.PropertyName) return column;
				return null;
			}
		}
	}

	/// <summary>A node of the edited criteria.</summary>
	public abstract class Node {
		public GroupNode ParentNode { get; internal set; }
		internal abstract void Write(StringBuilder text, bool nested);
	}

	/// <summary>A group: its nodes joined by AND (all of) or OR (any of).</summary>
	public class GroupNode : Node {
		public GroupNode() { SubNodes = new List<Node>(); }
		public GroupOperatorType NodeType { get; set; }
		public List<Node> SubNodes { get; private set; }
		internal void Add(Node node) { node.ParentNode = this; SubNodes.Add(node); }
		internal override void Write(StringBuilder text, bool nested) {
			List<string> parts = new List<string>();
			foreach(Node node in SubNodes) {
				StringBuilder part = new StringBuilder();
				node.Write(part, true);
				if(part.Length > 0) parts.Add(part.ToString());
			}
			if(parts.Count == 0) return;
			string joined = string.Join(NodeType == GroupOperatorType.And ? " And " : " Or ", parts);
			text.Append(nested && parts.Count > 1 ? "(" + joined + ")" : joined);
		}
	}

	/// <summary>A clause: a property compared with a value.</summary>
	public class ClauseNode : Node {
		internal FilterControl Owner;
		public ClauseNode(OperandProperty property, ClauseType operation, object value) {
			FirstOperand = property;
			Operation = operation;
			AdditionalOperands = new List<CriteriaOperator> { new OperandValue(value) };
		}
		public OperandProperty FirstOperand { get; set; }
		public ClauseType Operation { get; set; }
		public List<CriteriaOperator> AdditionalOperands { get; private set; }
		/// <summary>Sets the value of an operand and shows it.</summary>
		public void ChangeValue(int index, object value) {
			OperandValue operand = AdditionalOperands[index] as OperandValue;
			if(operand == null) AdditionalOperands[index] = operand = new OperandValue(value);
			operand.Value = value;
			if(Owner != null) Owner.ShowValue(this);
		}
		internal override void Write(StringBuilder text, bool nested) {
			OperandValue value = AdditionalOperands.Count > 0 ? AdditionalOperands[0] as OperandValue : null;
			if(FirstOperand == null || value == null || value.Value == null) return;
			text.Append(FirstOperand).Append(' ').Append(FilterControl.OperatorText(Operation)).Append(' ').Append(ValueText(value.Value));
		}
		/// <summary>A number or a truth value as it is; anything else (a name, an enum's value) as a quoted string.</summary>
		static string ValueText(object value) {
			IConvertible convertible = value as IConvertible;
			TypeCode code = value is Enum || convertible == null ? TypeCode.String : convertible.GetTypeCode();
			if(code == TypeCode.Boolean || code >= TypeCode.SByte && code <= TypeCode.Decimal) return new OperandValue(value).ToString();
			return new OperandValue(Convert.ToString(value, CultureInfo.InvariantCulture)).ToString();
		}
	}

	public class FilterChangedEventArgs : EventArgs {
		public FilterChangedEventArgs(FilterChangedAction action, Node currentNode) { Action = action; CurrentNode = currentNode; }
		public FilterChangedAction Action { get; private set; }
		public Node CurrentNode { get; private set; }
	}
	public delegate void FilterChangedEventHandler(object sender, FilterChangedEventArgs e);

	/// <summary>
	/// Edits a criteria: a row a node, a group with its operator and buttons to add a clause or a group,
	/// a clause with its column, its comparison and an editor of its value (the column's editor).
	/// </summary>
	public class FilterControl : Panel {
		static readonly string[] OperatorNames = { "Equals", "Does not equal", "Is greater than", "Is greater than or equal to", "Is less than", "Is less than or equal to" };
		readonly Dictionary<ClauseNode, BaseEdit> valueEditors = new Dictionary<ClauseNode, BaseEdit>();
		GroupNode root = new GroupNode();
		bool rebuilding;

		public FilterControl() {
			FilterColumns = new FilterColumnCollection();
			AutoScroll = true;
			BackColor = SystemColors.Window;
			RebuildRows();
		}
		public FilterColumnCollection FilterColumns { get; private set; }
		public GroupNode RootNode { get { return root; } }
		public event FilterChangedEventHandler FilterChanged;

		/// <summary>The criteria as text; an empty string when no clause is complete. Text that can't be read shows an empty group.</summary>
		public string FilterString {
			get {
				StringBuilder text = new StringBuilder();
				root.Write(text, false);
				return text.ToString();
			}
			set {
				CriteriaOperator criteria = null;
				try { criteria = CriteriaOperator.Parse(value); } catch(FormatException) { }
				root = new GroupNode();
				GroupOperator group = criteria as GroupOperator;
				if(group != null) {
					root.NodeType = group.OperatorType;
					foreach(CriteriaOperator operand in group.Operands) AddNode(root, operand);
				} else if(criteria != null)
					AddNode(root, criteria);
				RebuildRows();
				OnFilterChanged(FilterChangedAction.RebuildWholeTree, root);
			}
		}
		void AddNode(GroupNode parent, CriteriaOperator criteria) {
			GroupOperator group = criteria as GroupOperator;
			if(group != null) {
				GroupNode node = new GroupNode { NodeType = group.OperatorType };
				foreach(CriteriaOperator operand in group.Operands) AddNode(node, operand);
				parent.Add(node);
				return;
			}
			BinaryOperator binary = criteria as BinaryOperator;
			if(binary == null) return;
			OperandProperty property = binary.LeftOperand as OperandProperty;
			OperandValue value = binary.RightOperand as OperandValue;
			if(property == null || value == null) return;
			ClauseNode clause = new ClauseNode(property, ToClauseType(binary.OperatorType), value.Value) { Owner = this };
			parent.Add(clause);
		}
		static ClauseType ToClauseType(BinaryOperatorType type) {
			switch(type) {
				case BinaryOperatorType.NotEqual: return ClauseType.DoesNotEqual;
				case BinaryOperatorType.Greater: return ClauseType.Greater;
				case BinaryOperatorType.GreaterOrEqual: return ClauseType.GreaterOrEqual;
				case BinaryOperatorType.Less: return ClauseType.Less;
				case BinaryOperatorType.LessOrEqual: return ClauseType.LessOrEqual;
				default: return ClauseType.Equals;
			}
		}
		internal static string OperatorText(ClauseType type) {
			switch(type) {
				case ClauseType.DoesNotEqual: return "<>";
				case ClauseType.Greater: return ">";
				case ClauseType.GreaterOrEqual: return ">=";
				case ClauseType.Less: return "<";
				case ClauseType.LessOrEqual: return "<=";
				default: return "=";
			}
		}

		/// <summary>Sets the settings of a value editor the control makes for a clause (a derived control's say).</summary>
		protected virtual void InitRepositoryProperties(RepositoryItem ri) {
		}
		protected virtual void OnFilterChanged(FilterChangedAction action, Node node) {
			FilterChanged?.Invoke(this, new FilterChangedEventArgs(action, node));
		}

		/// <summary>Adds a clause on the first column (its default comparison, no value yet) to the group.</summary>
		public ClauseNode AddClause(GroupNode group) {
			FilterColumn column = FilterColumns.Count > 0 ? FilterColumns[0] : null;
			ClauseType operation = ClauseType.Equals;
			if(column != null)
				foreach(ClauseType type in Enum.GetValues(typeof(ClauseType)))
					if(column.IsValidClause(type)) { operation = type; break; }
			ClauseNode clause = new ClauseNode(column == null ? null : new OperandProperty(column.FieldName), operation, null) { Owner = this };
			group.Add(clause);
			RebuildRows();
			OnFilterChanged(FilterChangedAction.AddNode, clause);
			OnFilterChanged(FilterChangedAction.UpdateProperty, clause);
			return clause;
		}
		void AddGroup(GroupNode group) {
			GroupNode node = new GroupNode();
			group.Add(node);
			RebuildRows();
			OnFilterChanged(FilterChangedAction.AddNode, node);
		}
		void RemoveNode(Node node) {
			node.ParentNode.SubNodes.Remove(node);
			RebuildRows();
			OnFilterChanged(FilterChangedAction.RemoveNode, node);
		}
		/// <summary>Changes the column of a clause.</summary>
		public void ChangeProperty(ClauseNode clause, FilterColumn column) {
			clause.FirstOperand = new OperandProperty(column.FieldName);
			if(!column.IsValidClause(clause.Operation)) clause.Operation = ClauseType.Equals;
			RebuildRows();
			OnFilterChanged(FilterChangedAction.UpdateProperty, clause);
		}
		/// <summary>Changes the comparison of a clause.</summary>
		public void ChangeOperator(ClauseNode clause, ClauseType operation) {
			clause.Operation = operation;
			OnFilterChanged(FilterChangedAction.UpdateOperator, clause);
		}

		internal void ShowValue(ClauseNode clause) {
			BaseEdit editor;
			if(!valueEditors.TryGetValue(clause, out editor)) return;
			OperandValue value = clause.AdditionalOperands[0] as OperandValue;
			rebuilding = true;
			try { editor.EditValue = value == null ? null : value.Value; } finally { rebuilding = false; }
		}

		void RebuildRows() {
			rebuilding = true;
			SuspendLayout();
			try {
				Controls.Clear();
				valueEditors.Clear();
				int y = 2;
				AddRows(root, 0, ref y);
			} finally {
				ResumeLayout();
				rebuilding = false;
			}
		}
		void AddRows(GroupNode group, int indent, ref int y) {
			int x = 2 + indent * 16;
			ComboBox type = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(x, y), Width = 70 };
			type.Items.AddRange(new object[] { "And", "Or" });
			type.SelectedIndex = group.NodeType == GroupOperatorType.And ? 0 : 1;
			type.SelectedIndexChanged += delegate {
				if(rebuilding) return;
				group.NodeType = type.SelectedIndex == 0 ? GroupOperatorType.And : GroupOperatorType.Or;
				OnFilterChanged(FilterChangedAction.GroupTypeChanged, group);
			};
			Button addClause = new Button { Text = "+", Location = new Point(x + 74, y), Size = new Size(24, type.Height) };
			addClause.Click += delegate { AddClause(group); };
			Button addGroup = new Button { Text = "( )", Location = new Point(x + 100, y), Size = new Size(30, type.Height) };
			addGroup.Click += delegate { AddGroup(group); };
			Controls.AddRange(new Control[] { type, addClause, addGroup });
			if(group != root) {
				Button remove = new Button { Text = "x", Location = new Point(x + 132, y), Size = new Size(24, type.Height) };
				remove.Click += delegate { RemoveNode(group); };
				Controls.Add(remove);
			}
			y += type.Height + 2;
			foreach(Node node in group.SubNodes) {
				GroupNode sub = node as GroupNode;
				if(sub != null) AddRows(sub, indent + 1, ref y);
				else AddClauseRow((ClauseNode)node, indent + 1, ref y);
			}
		}
		void AddClauseRow(ClauseNode clause, int indent, ref int y) {
			int x = 2 + indent * 16;
			FilterColumn column = FilterColumns[clause.FirstOperand];
			ComboBox property = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(x, y), Width = 130 };
			foreach(FilterColumn c in FilterColumns) property.Items.Add(c.ColumnCaption);
			property.SelectedIndex = column == null ? -1 : FilterColumns.IndexOf(column);
			property.SelectedIndexChanged += delegate { if(!rebuilding && property.SelectedIndex >= 0) ChangeProperty(clause, FilterColumns[property.SelectedIndex]); };
			ComboBox operation = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(x + 134, y), Width = 110 };
			List<ClauseType> operations = new List<ClauseType>();
			foreach(ClauseType type in Enum.GetValues(typeof(ClauseType)))
				if(column == null || column.IsValidClause(type)) { operations.Add(type); operation.Items.Add(OperatorNames[(int)type]); }
			operation.SelectedIndex = operations.IndexOf(clause.Operation);
			operation.SelectedIndexChanged += delegate { if(!rebuilding && operation.SelectedIndex >= 0) ChangeOperator(clause, operations[operation.SelectedIndex]); };
			Button remove = new Button { Text = "x", Location = new Point(x + 248 + 124, y), Size = new Size(24, property.Height) };
			remove.Click += delegate { RemoveNode(clause); };
			Controls.AddRange(new Control[] { property, operation, remove });
			if(column != null && column.ColumnEditor != null) {
				BaseEdit editor = column.ColumnEditor.CreateEditor();
				editor.Location = new Point(x + 248, y);
				editor.Width = 120;
				Controls.Add(editor);
				valueEditors[clause] = editor;
				InitRepositoryProperties(editor.Properties);
				OperandValue value = clause.AdditionalOperands[0] as OperandValue;
				RepositoryItemComboBox combo = editor.Properties as RepositoryItemComboBox;
				// A value read from the text is the name of one of the editor's items: that item.
				if(value != null && value.Value is string && combo != null)
					foreach(object item in combo.Items)
						if(Convert.ToString(item, CultureInfo.InvariantCulture) == (string)value.Value) { value.Value = item; break; }
				if(value != null && value.Value != null) editor.EditValue = value.Value;
				editor.EditValueChanged += delegate {
					if(rebuilding) return;
					((OperandValue)clause.AdditionalOperands[0]).Value = editor.EditValue;
					OnFilterChanged(FilterChangedAction.ValueChanged, clause);
				};
			}
			y += property.Height + 2;
		}
	}
}
