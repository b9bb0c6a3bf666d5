/*
 * Turns parsed structural elements (event accessors, bit fields, fields, enum members, constants
 * and statements) into their Lite counterparts. Every public method returns null for a null input.
 * It then converts the element's own parts, such as type references, initializers, conditions and
 * arguments, through ConvertExpression, ConvertElement or a Convert overload, and builds the Lite
 * object from them. After that it applies shared helpers: ConvertLocation and ConvertFakeFlag in
 * nearly every case, ConvertHasBlock and ConvertElementNodes for statements with bodies, and
 * member or local-declaration flag helpers for members and locals. Child nodes are handed back to
 * these conversion entry points, so a nested tree is converted recursively.
 */
using System;

namespace DevExpress.CodeRush.StructuralParser {
	public partial class LiteConverter {
        /// <summary>
        /// Builds the add accessor of an event as a procedure named after its parent event; for
        /// example, an event Changed gives add_Changed. An accessor whose Parent is not an Event
        /// yields null instead of a method with no usable name.
        /// </summary>
        public IMethodElement Convert(EventAdd adder) {
            if (adder == null)
                return null;
            Event ev = adder.Parent as Event;
            if (ev == null)
                return null;
            string name = string.Format("add_{0}", ev.Name);

            LiteMethodElement lm = new LiteProcedureElement(name);

            ConvertLocation(lm, adder);
            ConvertFakeFlag(lm, adder);
            // The implicit variable is converted only when the accessor reports one, so otherwise
            // lm.ImplicitVariable keeps whatever the new procedure starts with.
            if (adder.HasImplicitVariable)
                lm.ImplicitVariable = ConvertBaseVariable(adder.ImplicitVariable);

            // parameters
            LanguageElementCollection col = GetEventAccessorParameters(adder);
            // SetParameters is skipped for a null or empty collection, so an accessor with no
            // parameters keeps the parameter set the procedure was constructed with.
            if (col != null && col.Count > 0) {
                LiteParameterElementCollection pc = ConvertParameters(col);
                lm.SetParameters(pc);
            }

            // Member flags come after parameters, and body nodes and attributes come last; the
            // raise and remove converters below use the same order.
            ConvertMemberFlags(lm, adder);

            ConvertElementNodes(lm, adder, adder.Nodes);
            ConvertElementAttributes(lm, adder);

            return lm;
        }
        /// <summary>
        /// Same steps as the add converter, with the prefix raise_ (event Changed gives
        /// raise_Changed). It is null when Parent is not an Event.
        /// </summary>
        public IMethodElement Convert(EventRaise raise) {
            if (raise == null)
                return null;

            Event ev = raise.Parent as Event;
            if (ev == null)
                return null;
            string name = string.Format("raise_{0}", ev.Name);

            LiteMethodElement lm = new LiteProcedureElement(name);

            ConvertLocation(lm, raise);
            ConvertFakeFlag(lm, raise);
            if (raise.HasImplicitVariable)
                lm.ImplicitVariable = ConvertBaseVariable(raise.ImplicitVariable);

            // parameters
            LanguageElementCollection col = GetEventAccessorParameters(raise);
            if (col != null && col.Count > 0) {
                LiteParameterElementCollection pc = ConvertParameters(col);
                lm.SetParameters(pc);
            }

            ConvertMemberFlags(lm, raise);

            ConvertElementNodes(lm, raise, raise.Nodes);
            ConvertElementAttributes(lm, raise);

            return lm;
        }
        /// <summary>
        /// Same steps again for the remove accessor; an event Changed gives remove_Changed.
        /// </summary>
        public IMethodElement Convert(EventRemove remover) {
            if (remover == null)
                return null;

            Event ev = remover.Parent as Event;
            if (ev == null)
                return null;

            string name = string.Format("remove_{0}", ev.Name);

            LiteMethodElement lm = new LiteProcedureElement(name);

            ConvertLocation(lm, remover);
            ConvertFakeFlag(lm, remover);
            if (remover.HasImplicitVariable)
                lm.ImplicitVariable = ConvertBaseVariable(remover.ImplicitVariable);

            // parameters
            LanguageElementCollection col = GetEventAccessorParameters(remover);
            if (col != null && col.Count > 0) {
                LiteParameterElementCollection pc = ConvertParameters(col);
                lm.SetParameters(pc);
            }

            ConvertMemberFlags(lm, remover);

            ConvertElementNodes(lm, remover, remover.Nodes);
            ConvertElementAttributes(lm, remover);

            return lm;
        }
        /// <summary>
        /// Converts a bit-field variable. The width expression and the type reference are both
        /// optional: each stays null when the source lacks it, and the constructor receives the
        /// nulls unchanged.
        /// </summary>
        public IElement Convert(BitFieldVariable bitField) {
            if (bitField == null)
                return null;

            LiteExpression bitWidth = null;
            if (bitField.BitFieldSize != null)
                bitWidth = ConvertExpression(bitField.BitFieldSize);

            LiteTypeReferenceExpression tr = null;
            if (bitField.MemberTypeReference != null)
                tr = (LiteTypeReferenceExpression)(object)Convert(bitField.MemberTypeReference);

            LiteBitFieldVariable v = new LiteBitFieldVariable(bitField.Name, tr, bitWidth);
            ConvertLocation(v, bitField);
            ConvertFakeFlag(v, bitField);

            return v;
        }
        /// <summary>
        /// Identical to the bit-field variable converter except that it produces a
        /// LiteBitFieldVolatile.
        /// </summary>
        public IElement Convert(BitFieldVolatile bitField) {
            if (bitField == null)
                return null;

            LiteExpression bitWidth = null;
            if (bitField.BitFieldSize != null)
                bitWidth = ConvertExpression(bitField.BitFieldSize);

            LiteTypeReferenceExpression tr = null;
            if (bitField.MemberTypeReference != null)
                tr = (LiteTypeReferenceExpression)(object)Convert(bitField.MemberTypeReference);

            LiteBitFieldVolatile v = new LiteBitFieldVolatile(bitField.Name, tr, bitWidth);
            ConvertLocation(v, bitField);
            ConvertFakeFlag(v, bitField);

            return v;
        }
        /// <summary>
        /// Like the other bit-field converters, plus an optional value expression passed to
        /// LiteBitFieldConst ahead of the width. None of the three bit-field converters apply
        /// member flags, attributes or qualifiers.
        /// </summary>
        public IElement Convert(BitFieldConst bitField) {
            if (bitField == null)
                return null;

            LiteExpression bitWidth = null;
            if (bitField.BitFieldSize != null)
                bitWidth = ConvertExpression(bitField.BitFieldSize);

            LiteTypeReferenceExpression tr = null;
            if (bitField.MemberTypeReference != null)
                tr = (LiteTypeReferenceExpression)(object)Convert(bitField.MemberTypeReference);

            LiteExpression expr = null;
            if (bitField.Expression != null)
                expr = ConvertExpression(bitField.Expression);

            LiteBitFieldConst b = new LiteBitFieldConst(bitField.Name, tr, expr, bitWidth);
            ConvertLocation(b, bitField);
            ConvertFakeFlag(b, bitField);
            return b;
        }
        /// <summary>
        /// Converts a field declaration; the type reference is converted without a null check. An
        /// ASPX tag becomes a LiteAspxFieldElement that links back to its source node and carries
        /// its child nodes. Any other variable becomes a const, initialized or plain field,
        /// depending on its initializer.
        /// </summary>
        public IFieldElement Convert(Variable variable) {
            if (variable == null)
                return null;
            LiteTypeReferenceExpression tr = (LiteTypeReferenceExpression)(object)Convert(variable.MemberTypeReference);
            LiteFieldElement field = null;
            // The ASPX path never reads an initializer, even when the variable is an
            // InitializedVariable.
            if (variable.IsAspxTag) {
                LiteAspxFieldElement aspx = new LiteAspxFieldElement(variable.Name, tr);
                aspx.NodeLink = variable;
                aspx.IsRunAtServer = variable.IsRunAtServer;
                ConvertElementNodes(aspx, variable, variable.Nodes);
                field = aspx;
            }
            else {
                LiteExpression init = null;
                // A runtime type test, because this overload also receives InitializedVariable
                // instances whose static type is Variable; their initializer is taken here.
                if (variable is InitializedVariable)
                    init = ConvertExpression(((InitializedVariable)variable).Expression);
                // Const needs an initializer: a variable with IsConst true but no initializer
                // falls through to a plain LiteFieldElement, so its Lite type does not reflect the
                // const flag.
                if (variable.IsConst && init != null) {
                    field = new LiteConstFieldElement(variable.Name, tr, init);
                }
                else if (init != null) {
                    field = new LiteInitializedFieldElement(variable.Name, tr, init);
                }
                else {
                    field = new LiteFieldElement(variable.Name, tr);
                }
            }
            // Every branch above assigns field, so it is non-null for the modifier and flag copies
            // that follow.
            ConvertModifiers(field, variable);
            field.IsTypeDef = variable.IsTypeDef;
            field.IsObjectCreationInit = variable.IsObjectCreationInit;
            field.IsFixedSizeBuffer = variable.IsFixedSizeBuffer;
            field.IsVolatile = variable.IsVolatile;
            field.IsWithEvents = variable.IsWithEvents;
            ConvertLocation(field, variable);
            ConvertFakeFlag(field, variable);

            ConvertMemberFlags(field, variable);

            ConvertMemberQualifier(field, variable);
            ConvertElementAttributes(field, variable);

            return field;
        }
        /// <summary>
        /// Chosen when the static type is InitializedVariable. The initializer is always converted,
        /// and IsConst alone picks LiteConstFieldElement over LiteInitializedFieldElement; the
        /// assignment shows the const class is assignable to the initialized one.
        /// </summary>
        public IFieldElement Convert(InitializedVariable variable) {
            if (variable == null)
                return null;
            LiteTypeReferenceExpression tr = (LiteTypeReferenceExpression)(object)Convert(variable.MemberTypeReference);
            LiteExpression init = ConvertExpression(variable.Expression);

            LiteInitializedFieldElement field = null;
            if (variable.IsConst) {
                field = new LiteConstFieldElement(variable.Name, tr, init);
            }
            else {
                field = new LiteInitializedFieldElement(variable.Name, tr, init);
            }
            field.IsTypeDef = variable.IsTypeDef;
            field.IsObjectCreationInit = variable.IsObjectCreationInit;
            field.IsFixedSizeBuffer = variable.IsFixedSizeBuffer;
            ConvertModifiers(field, variable);

            ConvertLocation(field, variable);
            ConvertFakeFlag(field, variable);

            ConvertMemberFlags(field, variable);

            ConvertMemberQualifier(field, variable);
            ConvertElementAttributes(field, variable);

            return field;
        }
        /// <summary>
        /// Copies a variable's array-name modifiers onto a field-like element. It returns without
        /// touching element when either argument is null or the converted list is null or empty, so
        /// SetModifiers only ever receives a non-empty collection.
        /// </summary>
        private void ConvertModifiers(LiteFieldElement element, BaseVariable var) {
            if (var == null || element == null)
                return;

            IElementCollection mcol = ConvertElementList(var.ArrayNameModifiers);
            if (mcol == null || mcol.Count == 0)
                return;

            element.SetModifiers(mcol);
        }
		/// <summary>
		/// Converts an enum member. The one-argument constructor is used when there is no value
		/// expression or its conversion returned null; otherwise the converted value is passed
		/// along.
		/// </summary>
		public IEnumElement Convert(EnumElement element) {
			if (element == null)
				return null;

			LiteExpression init = null;
			if (element.ValueExpression != null)
				init = ConvertExpression(element.ValueExpression);

			LiteEnumElement enumElement = null;
			if (init == null)
				enumElement = new LiteEnumElement(element.Name);
			else
				enumElement = new LiteEnumElement(element.Name, init);

			ConvertMemberFlags(enumElement, element);

			ConvertLocation(enumElement, element);
			ConvertFakeFlag(enumElement, element);
			ConvertElementAttributes(enumElement, element);

			return enumElement;
		}
		/// <summary>
		/// Converts a constant member. The Lite type is always LiteConstFieldElement, the value is
		/// converted without a null check, and array-name modifiers are not copied here.
		/// </summary>
		public IFieldElement Convert(Const @const) {
			if (@const == null)
				return null;
			LiteTypeReferenceExpression tr = (LiteTypeReferenceExpression)(object)Convert(@const.MemberTypeReference);
			LiteExpression init = ConvertExpression(@const.Value);

			LiteConstFieldElement lc = new LiteConstFieldElement(@const.Name, tr, init);
			ConvertLocation(lc, @const);
			ConvertFakeFlag(lc, @const);

			ConvertMemberFlags(lc, @const);

			ConvertMemberQualifier(lc, @const);
			ConvertElementAttributes(lc, @const);

			return lc;
		}
        /// <summary>
        /// Turns a query identifier into a LiteQueryIdent declaration. The type and the initializer
        /// are each optional and stay null when absent. The statement receives name-qualifier and
        /// local-declaration flags instead of member flags.
        /// </summary>
        public IVariableDeclarationStatement ConvertToStatement(QueryIdent ident) {
            if (ident == null)
                return null;

            LiteTypeReferenceExpression type = null;
            if (ident.MemberTypeReference != null)
                type = (LiteTypeReferenceExpression)(object)Convert(ident.MemberTypeReference);

            LiteExpression init = null;
            if (ident.Expression != null)
                init = ConvertExpression(ident.Expression);

            LiteVariableDeclarationStatement lvs = new LiteQueryIdent(type, ident.Name, init);

            ConvertLocation(lvs, ident);
            ConvertFakeFlag(lvs, ident);
            ConvertNameQualifier(lvs, ident);
            ConvertLocalDeclarationFlags(lvs, ident);

            return lvs;
        }
        /// <summary>
        /// Copies the option's state and type into a LiteOptionStatement; there is no body or child
        /// node to convert.
        /// </summary>
        public IStatement ConvertToStatement(OptionStatement optionStatement) {
            if (optionStatement == null)
                return null;

            OptionState state = optionStatement.State;
            OptionType type = optionStatement.Type;

            LiteOptionStatement lo = new LiteOptionStatement(state, type);

            ConvertLocation(lo, optionStatement);
            ConvertFakeFlag(lo, optionStatement);

            return lo;
        }
        /// <summary>
        /// Routes an implicitly declared variable by whether it has an expression: without one it
        /// goes to the Variable overload, with one to the InitializedVariable overload. Both
        /// overloads test for ImplicitVariable; the first yields LiteImplicitVariableStatement with
        /// a null initializer, and the second does the same unless IsConst takes precedence.
        /// </summary>
        public IVariableDeclarationStatement ConvertToStatement(ImplicitVariable variable) {
            if (variable == null)
                return null;

            if (variable.Expression == null)
                return ConvertToStatement((Variable)variable);
            return ConvertToStatement((InitializedVariable)variable);
        }
        /// <summary>
        /// Converts a local declaration without an initializer. An ImplicitVariable becomes
        /// LiteImplicitVariableStatement with an explicit null initializer; anything else becomes a
        /// plain LiteVariableDeclarationStatement. Of the variable flags, only IsTypeDef is copied.
        /// </summary>
        public IVariableDeclarationStatement ConvertToStatement(Variable variable) {
            if (variable == null)
                return null;

            LiteTypeReferenceExpression type = (LiteTypeReferenceExpression)(object)Convert(variable.MemberTypeReference);

            LiteVariableDeclarationStatement lvs = null;

            if (variable is ImplicitVariable) {
                lvs = new LiteImplicitVariableStatement(variable.Name, type, null);
            } else {
                lvs = new LiteVariableDeclarationStatement(variable.Name, type);
            }

            lvs.IsTypeDef = variable.IsTypeDef;
            ConvertLocation(lvs, variable);
            ConvertFakeFlag(lvs, variable);
            ConvertNameQualifier(lvs, variable);
            ConvertLocalDeclarationFlags(lvs, variable);

            return lvs;
        }
        /// <summary>
        /// Converts an initialized local. The branches are tested in order, so IsConst wins over
        /// ImplicitVariable: an implicit variable that is also const becomes
        /// LiteConstDeclarationStatement. All three results are assignable to
        /// LiteInitializedVariableStatement, which is what makes the flag copies below possible.
        /// </summary>
        public IVariableDeclarationStatement ConvertToStatement(InitializedVariable variable) {
            if (variable == null)
                return null;
            LiteTypeReferenceExpression type = (LiteTypeReferenceExpression)(object)Convert(variable.MemberTypeReference);
            LiteExpression init = ConvertExpression(variable.Expression);

            LiteInitializedVariableStatement lvs = null;
            if (variable.IsConst) {
                lvs = new LiteConstDeclarationStatement(variable.Name, type, init);
            } else if (variable is ImplicitVariable) {
                lvs = new LiteImplicitVariableStatement(variable.Name, type, init);
            } else {
                lvs = new LiteInitializedVariableStatement(variable.Name, type, init);
            }
            lvs.IsTypeDef = variable.IsTypeDef;
            lvs.IsObjectCreationInit = variable.IsObjectCreationInit;
            lvs.IsFixedSizeBuffer = variable.IsFixedSizeBuffer;

            ConvertLocation(lvs, variable);
            ConvertFakeFlag(lvs, variable);
            ConvertNameQualifier(lvs, variable);
            ConvertLocalDeclarationFlags(lvs, variable);

            return lvs;
        }
        /// <summary>
        /// Wraps a method call used as a statement. The converted qualifier becomes the call
        /// target. Arguments are converted as one array and appended in source order, so f(a, b)
        /// adds a and then b; a null array adds nothing.
        /// </summary>
        public IMethodCallStatement ConvertToStatement(MethodCall methodCall) {
            if (methodCall == null)
                return null;
            LiteExpression q = ConvertExpression(methodCall.Qualifier);

            LiteMethodCallStatement lmc = new LiteMethodCallStatement(q);

            ConvertHasBlock(lmc, methodCall);
            ConvertLocation(lmc, methodCall);
            ConvertFakeFlag(lmc, methodCall);

            LiteExpression[] arr = ConvertExpressions(methodCall.Arguments);

            if (arr != null) {
                for (int i = 0; i < arr.Length; i++)
                    lmc.AddArgument(arr[i]);
            }
            return lmc;
        }
        /// <summary>
        /// ReDim takes no constructor arguments. Its target expressions are converted together and
        /// appended in order, and none are added when the conversion returns null.
        /// </summary>
        public IReDimStatement ConvertToStatement(ReDim reDim) {
            if (reDim == null)
                return null;
            LiteReDimStatement lr = new LiteReDimStatement();

            ConvertHasBlock(lr, reDim);
            ConvertLocation(lr, reDim);
            ConvertFakeFlag(lr, reDim);

            LiteExpression[] arr = ConvertExpressions(reDim.Expressions);
            if (arr != null) {
                for (int i = 0; i < arr.Length; i++)
                    lr.AddExpression(arr[i]);
            }
            return lr;
        }
		/// <summary>
		/// Local constant declaration: builds a LiteConstDeclarationStatement from the converted
		/// type and value, then copies the name qualifier and array-name modifiers. Unlike the
		/// Variable-based statement converters, it does not call ConvertLocalDeclarationFlags.
		/// </summary>
		public IVariableDeclarationStatement ConvertToStatement(Const @const) {
			if (@const == null)
				return null;
			LiteTypeReferenceExpression tr = (LiteTypeReferenceExpression)(object)Convert(@const.MemberTypeReference);
			LiteExpression init = ConvertExpression(@const.Value);

			LiteConstDeclarationStatement lc = new LiteConstDeclarationStatement(@const.Name, tr, init);
			ConvertLocation(lc, @const);
			ConvertFakeFlag(lc, @const);
			ConvertNameQualifier(lc, @const);
			ConvertModifiers(lc, @const);

			return lc;
		}
        /// <summary>
        /// Each initializer is converted on its own, and results that are not LiteElement,
        /// including nulls, are dropped. The Lite statement can therefore hold fewer initializers
        /// than the source. Initializers are added before the block flags, location and body nodes.
        /// </summary>
        public IUsingStatement ConvertToStatement(UsingStatement st) {
            if (st == null)
                return null;
            LiteUsingStatement lu = new LiteUsingStatement();
            if (st.Initializers != null)
                for (int i = 0; i < st.Initializers.Count; i++) {
                    LiteElement le = ConvertElement(st.Initializers[i]) as LiteElement;
                    if (le != null)
                        lu.AddInitializer(le);
                }
            ConvertHasBlock(lu, st);
            ConvertLocation(lu, st);
            ConvertFakeFlag(lu, st);
            ConvertElementNodes(lu, st, st.Nodes);
            return lu;
        }
        /// <summary>
        /// Checked, unchecked, unsafe, try, finally and else statements carry no header data, so
        /// only the block flag, location, fake flag and body-node helpers run for them.
        /// </summary>
        public IUncheckedStatement ConvertToStatement(Unchecked st) {
            if (st == null)
                return null;
            LiteUncheckedStatement lu = new LiteUncheckedStatement();
            ConvertHasBlock(lu, st);
            ConvertLocation(lu, st);
            ConvertFakeFlag(lu, st);
            ConvertElementNodes(lu, st, st.Nodes);
            return lu;
        }
        public ICheckedStatement ConvertToStatement(Checked st) {
            if (st == null)
                return null;
            LiteCheckedStatement lu = new LiteCheckedStatement();
            ConvertHasBlock(lu, st);
            ConvertLocation(lu, st);
            ConvertFakeFlag(lu, st);
            ConvertElementNodes(lu, st, st.Nodes);
            return lu;
        }
        /// <summary>
        /// Copies ExitKind so the kind of exit survives conversion; everything else matches the
        /// body-carrying statements.
        /// </summary>
        public IStatement ConvertToStatement(Exit st) {
            if (st == null)
                return null;

            LiteExitStatement le = new LiteExitStatement();
            le.ExitKind = st.ExitKind;
            ConvertHasBlock(le, st);
            ConvertLocation(le, st);
            ConvertFakeFlag(le, st);
            ConvertElementNodes(le, st, st.Nodes);
            return le;
        }
        /// <summary>
        /// Copies the target label as given; it is not resolved to a Label element here.
        /// </summary>
        public IGotoStatement ConvertToStatement(Goto st) {
            if (st == null)
                return null;

            LiteGotoStatement le = new LiteGotoStatement();
            le.Label = st.Label;
            ConvertHasBlock(le, st);
            ConvertLocation(le, st);
            ConvertFakeFlag(le, st);
            ConvertElementNodes(le, st, st.Nodes);
            return le;
        }
        /// <summary>
        /// Copies the label's name; beyond that, the label receives block flags and child nodes
        /// like other statements.
        /// </summary>
        public ILabelStatement ConvertToStatement(Label st) {
            if (st == null)
                return null;

            LiteLabelStatement le = new LiteLabelStatement();
            le.Name = st.Name;
            ConvertHasBlock(le, st);
            ConvertLocation(le, st);
            ConvertFakeFlag(le, st);
            ConvertElementNodes(le, st, st.Nodes);
            return le;
        }
        /// <summary>
        /// Stop, continue and break get only location and fake flag; no ConvertHasBlock or
        /// child-node conversion runs for them.
        /// </summary>
        public IStopStatement ConvertToStatement(Stop st) {
            if (st == null)
                return null;

            LiteStopStatement le = new LiteStopStatement();
            ConvertLocation(le, st);
            ConvertFakeFlag(le, st);
            return le;
        }
        public IUnsafeStatement ConvertToStatement(UnsafeStatement st) {
            if (st == null)
                return null;
            LiteUnsafeStatement lu = new LiteUnsafeStatement();
            ConvertHasBlock(lu, st);
            ConvertLocation(lu, st);
            ConvertFakeFlag(lu, st);
            ConvertElementNodes(lu, st, st.Nodes);
            return lu;
        }
        /// <summary>
        /// A block does not call ConvertLocation. Its Range is set directly, and one location is
        /// added from the file node and that range, with TextRange.Empty as the third argument.
        /// </summary>
        public IStatement ConvertToStatement(Block st) {
            if (st == null)
                return null;
            LiteBlockStatement lb = new LiteBlockStatement();
            ConvertHasBlock(lb, st);
            lb.Range = st.Range;
            lb.AddLocation(st.FileNode, st.Range, TextRange.Empty);
            ConvertFakeFlag(lb, st);
            ConvertElementNodes(lb, st, st.Nodes);
            return lb;
        }
        /// <summary>
        /// Fixed-statement initializers come from the detail nodes. Entries that are not
        /// LanguageElement, or that do not convert to LiteVariableDeclarationStatement, are
        /// skipped. For example, with three detail nodes of which one converts to an expression,
        /// two initializers are added.
        /// </summary>
        public IFixedStatement ConvertToStatement(Fixed st) {
            if (st == null)
                return null;
            LiteFixedStatement lf = new LiteFixedStatement();
            if (st.DetailNodeCount > 0) {
                // i holds the detail-node count captured once, and j walks from 0 to i-1.
                for (int i = st.DetailNodeCount, j = 0; j < i; j++) {
                    LanguageElement le = st.DetailNodes[j] as LanguageElement;
                    if (le != null) {
                        LiteVariableDeclarationStatement vs = ConvertElement(le) as LiteVariableDeclarationStatement;
                        if (vs != null)
                            lf.AddInitializer(vs);
                    }
                }
            }
            ConvertHasBlock(lf, st);
            ConvertLocation(lf, st);
            ConvertFakeFlag(lf, st);
            ConvertElementNodes(lf, st, st.Nodes);
            return lf;
        }
        /// <summary>
        /// With, lock, do and while pass their converted expression to the constructor, then run
        /// the block flag, location, fake flag and body-node helpers in that order.
        /// </summary>
        public IWithStatement ConvertToStatement(With with) {
            if (with == null)
                return null;
            LiteExpression expr = ConvertExpression(with.Expression);
            LiteWithStatement lw = new LiteWithStatement(expr);
            ConvertHasBlock(lw, with);
            ConvertLocation(lw, with);
            ConvertFakeFlag(lw, with);
            ConvertElementNodes(lw, with, with.Nodes);
            return lw;
        }
        public ILockStatement ConvertToStatement(Lock lockSt) {
            if (lockSt == null)
                return null;
            LiteExpression expr = ConvertExpression(lockSt.Expression);
            LiteLockStatement l = new LiteLockStatement(expr);
            ConvertHasBlock(l, lockSt);
            ConvertLocation(l, lockSt);
            ConvertFakeFlag(l, lockSt);
            ConvertElementNodes(l, lockSt, lockSt.Nodes);
            return l;
        }
        public IDoStatement ConvertToStatement(Do doSt) {
            if (doSt == null)
                return null;
            LiteExpression expr = ConvertExpression(doSt.Condition);
            LiteDoStatement d = new LiteDoStatement(expr);
            ConvertHasBlock(d, doSt);
            ConvertLocation(d, doSt);
            ConvertFakeFlag(d, doSt);
            ConvertElementNodes(d, doSt, doSt.Nodes);
            return d;
        }
        public IWhileStatement ConvertToStatement(While whileSt) {
            if (whileSt == null)
                return null;
            LiteExpression expr = ConvertExpression(whileSt.Condition);
            LiteWhileStatement w = new LiteWhileStatement(expr);
            ConvertHasBlock(w, whileSt);
            ConvertLocation(w, whileSt);
            ConvertFakeFlag(w, whileSt);
            ConvertElementNodes(w, whileSt, whileSt.Nodes);
            return w;
        }
        public IContinueStatement ConvertToStatement(Continue st) {
            if (st == null)
                return null;
            LiteContinueStatement lc = new LiteContinueStatement();
            ConvertLocation(lc, st);
            ConvertFakeFlag(lc, st);
            return lc;
        }
        public IBreakStatement ConvertToStatement(Break st) {
            if (st == null)
                return null;
            LiteBreakStatement lc = new LiteBreakStatement();
            ConvertLocation(lc, st);
            ConvertFakeFlag(lc, st);
            return lc;
        }
        /// <summary>
        /// Only the first detail node is examined. When it is a Variable it is converted into the
        /// loop variable declaration; when it is an Expression it is converted and attached later
        /// with AddChild. vd stays null when there are no detail nodes or the conversion is not a
        /// declaration.
        /// </summary>
        public IForEachStatement ConvertToStatement(ForEach foreachSt) {
            if (foreachSt == null)
                return null;
            LiteVariableDeclarationStatement vd = null;
            if (foreachSt.DetailNodeCount > 0 && foreachSt.DetailNodes[0] is Variable)
                vd = ConvertElement((Variable)foreachSt.DetailNodes[0]) as LiteVariableDeclarationStatement;

            LiteExpression expr2 = null;
            if (foreachSt.DetailNodeCount > 0 && foreachSt.DetailNodes[0] is Expression)
                expr2 = ConvertExpression((Expression)foreachSt.DetailNodes[0]);

            LiteExpression expr = ConvertExpression(foreachSt.Expression);

            LiteExpression eNext = ConvertExpression(foreachSt.NextExpression);

            LiteForEachStatement f = new LiteForEachStatement(vd, expr, eNext);
            ConvertHasBlock(f, foreachSt);
            ConvertLocation(f, foreachSt);
            ConvertFakeFlag(f, foreachSt);
            // AddChild runs after location and flags and before ConvertElementNodes adds the body
            // nodes.
            if (expr2 != null)
                f.AddChild(expr2);
            ConvertElementNodes(f, foreachSt, foreachSt.Nodes);
            return f;
        }
        /// <summary>
        /// Fills a LiteForStatement property by property: initializer list, condition, To and Step
        /// expressions, and implicit variable. Each is converted whether or not the source has it.
        /// </summary>
        public IForStatement ConvertToStatement(For forSt) {
            if (forSt == null)
                return null;

            LiteForStatement f = new LiteForStatement();

            f.Initializers = ConvertElementList(forSt.Initializers);
            f.Condition = ConvertExpression(forSt.Condition);
            f.ToExpression = ConvertExpression(forSt.ToExpression);
            f.StepExpression = ConvertExpression(forSt.StepExpression);
            // The implicit variable goes through the general ConvertElement dispatch, so its Lite
            // type is whatever that dispatch picks.
            f.ImplicitVariable = ConvertElement(forSt.ImplicitVariable);

            // Only LanguageElement entries of the next-expression list are converted. An entry
            // that converts to something other than LiteExpression is still added, as null, so the
            // added list has one item per LanguageElement entry.
            if (forSt.NextExpressionList != null) {
                for (int i = forSt.NextExpressionList.Count, j = 0; j < i; j++) {
                    LanguageElement le = forSt.NextExpressionList[j] as LanguageElement;
                    if (le != null) {
                        LiteExpression expr = ConvertElement(le) as LiteExpression;
                        f.AddNextExpression(expr);
                    }
                }
            }
            // Every incrementor is converted and added, as null when ConvertElement gives no
            // LiteExpression, so the number added always equals forSt.Incrementors.Count.
            if (forSt.Incrementors != null) {
                for (int i = forSt.Incrementors.Count, j = 0; j < i; j++) {
                    LiteExpression li = ConvertElement(forSt.Incrementors[j]) as LiteExpression;
                    f.AddIncrementor(li);
                }
            }

            ConvertHasBlock(f, forSt);
            ConvertLocation(f, forSt);
            ConvertFakeFlag(f, forSt);
            ConvertElementNodes(f, forSt, forSt.Nodes);
            return f;
        }
        /// <summary>
        /// The condition is cast with as, so a condition that is not an Expression reaches
        /// ConvertExpression as null. If and ElseIf differ only in the Lite type built.
        /// </summary>
        public IIfStatement ConvertToStatement(If ifSt) {
            if (ifSt == null)
                return null;
            LiteExpression expr = ConvertExpression(ifSt.Condition as Expression);
            LiteIfStatement lif = new LiteIfStatement(expr);
            ConvertHasBlock(lif, ifSt);
            ConvertLocation(lif, ifSt);
            ConvertFakeFlag(lif, ifSt);
            ConvertElementNodes(lif, ifSt, ifSt.Nodes);
            return lif;
        }
        public IElseIfStatement ConvertToStatement(ElseIf st) {
            if (st == null)
                return null;
            LiteExpression expr = ConvertExpression(st.Condition as Expression);
            LiteElseIfStatement lif = new LiteElseIfStatement(expr);
            ConvertHasBlock(lif, st);
            ConvertLocation(lif, st);
            ConvertFakeFlag(lif, st);
            ConvertElementNodes(lif, st, st.Nodes);
            return lif;
        }
        public IElseStatement ConvertToStatement(Else st) {
            if (st == null)
                return null;
            LiteElseStatement e = new LiteElseStatement();
            ConvertHasBlock(e, st);
            ConvertLocation(e, st);
            ConvertFakeFlag(e, st);
            ConvertElementNodes(e, st, st.Nodes);
            return e;
        }
        /// <summary>
        /// The exception variable, if any, is the first detail node converted through
        /// ConvertElement; a catch with no detail nodes passes null to the constructor. A condition
        /// is converted and set after construction, and only when present.
        /// </summary>
        public ICatchStatement ConvertToStatement(Catch catchSt) {
            if (catchSt == null)
                return null;

            LiteElement exceptionVariable = null;
            if (catchSt.DetailNodeCount > 0) {
                // A first detail node that is not a LanguageElement reaches ConvertElement as
                // null.
                exceptionVariable = ConvertElement(catchSt.DetailNodes[0] as LanguageElement) as LiteElement;
            }
            LiteCatchStatement lc = new LiteCatchStatement(exceptionVariable);
            LanguageElement cond = catchSt.Condition;
            if (cond != null) {
                LiteElement le = ConvertElement(cond) as LiteElement;
                lc.SetCondition(le);
            }

            ConvertHasBlock(lc, catchSt);
            ConvertLocation(lc, catchSt);
            ConvertFakeFlag(lc, catchSt);
            ConvertElementNodes(lc, catchSt, catchSt.Nodes);
            return lc;
        }
        public IFinallyStatement ConvertToStatement(Finally finallySt) {
            if (finallySt == null)
                return null;
            LiteFinallyStatement lf = new LiteFinallyStatement();
            ConvertHasBlock(lf, finallySt);
            ConvertLocation(lf, finallySt);
            ConvertFakeFlag(lf, finallySt);
            ConvertElementNodes(lf, finallySt, finallySt.Nodes);
            return lf;
        }
        public ITryStatement ConvertToStatement(Try trySt) {
            if (trySt == null)
                return null;
            LiteTryStatement lt = new LiteTryStatement();
            ConvertHasBlock(lt, trySt);
            ConvertLocation(lt, trySt);
            ConvertFakeFlag(lt, trySt);
            ConvertElementNodes(lt, trySt, trySt.Nodes);
            return lt;
        }
        /// <summary>
        /// The start and end expressions are each optional, so a clause with only a start
        /// expression yields end null. No block flag or child-node helpers run for a case clause.
        /// </summary>
        public ICaseClauseStatement ConvertToStatement(CaseClause caseClause) {
            if (caseClause == null)
                return null;
            LiteExpression start = caseClause.StartExpression != null
                ? ConvertExpression(caseClause.StartExpression)
                : null;
            LiteExpression end = caseClause.EndExpression != null ? ConvertExpression(caseClause.EndExpression) : null;
            LiteCaseClauseStatement lc = new LiteCaseClauseStatement(start, end);
            ConvertLocation(lc, caseClause);
            ConvertFakeFlag(lc, caseClause);
            return lc;
        }
        /// <summary>
        /// Always returns a collection, empty for a null list. Entries that are not CaseClause
        /// become null through the as cast, ConvertToStatement returns null for them, and they are
        /// skipped. The collection holds only converted clauses, in source order.
        /// </summary>
        private LiteCaseClauseCollection ConvertCaseClauseCollection(NodeList clauses) {
            LiteCaseClauseCollection col = new LiteCaseClauseCollection();
            if (clauses == null)
                return col;

            for (int i = 0; i < clauses.Count; i++) {
                LiteCaseClauseStatement le = ConvertToStatement(clauses[i] as CaseClause) as LiteCaseClauseStatement;
                if (le != null)
                    col.Add(le);
            }

            return col;
        }
}}
