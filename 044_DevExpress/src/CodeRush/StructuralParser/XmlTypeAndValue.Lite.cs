/*
 * Models XML document-type content declarations and content particles as lightweight tree nodes,
 * each reporting its kind through an XmlNodeType tag. Every concrete node copies itself by
 * creating a blank instance of its own type in Clone and filling it through CloneDataFrom, which
 * always runs the base copy before copying its own fields. Nodes that own children (the children
 * spec's particle, the named particle's name and the sequenced particles' list) expose them
 * through Accept, GetAllChildren and ReplaceChild. When such a child is stored, the owning node
 * becomes its parent.
 */
namespace DevExpress.CodeRush.StructuralParser {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using DevExpress.CodeRush.Common;
	using System.Xml;

	[Serializable]
	internal class LiteNewExternalPublicLink : LiteNewExternalIDLink, INewExternalPublicLink {
		public LiteNewExternalPublicLink() : base() {
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone (ElementCloneOptions options) {
			// Clone makes an empty object of this exact type and CloneDataFrom then fills it, so
			// the result's type never depends on the source's runtime type.
			LiteNewExternalPublicLink result = new LiteNewExternalPublicLink();
			result.CloneDataFrom(this, options);
			return result;
		}
		protected override void Accept (IElementVisitor visitor) {
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null)
				return;
			// The base state is copied before the type test, so a source of another type still
			// contributes its inherited data, and only this class's own part is skipped.
			base.CloneDataFrom(source, options);
			if(!(source is LiteNewExternalPublicLink))
				return;
			LiteNewExternalPublicLink sourceElement = (LiteNewExternalPublicLink)source;
		}
		public override void ReplaceChild (LiteElement oldElement, LiteElement newElement) {
		}
		public override XmlNodeType XmlNodeType { get { return XmlNodeType.NewExternalPublicLink; } }
	} // LiteNewExternalPublicLink

	/// <summary>
	/// Content spec with no child elements of its own; it carries only inherited state and its
	/// node-type tag.
	/// </summary>
	[Serializable]
	internal class LiteXmlAnyContentSpec : LiteXmlBaseContentSpec, IXmlAnyContentSpec {
		public LiteXmlAnyContentSpec() : base() {
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone (ElementCloneOptions options) {
			LiteXmlAnyContentSpec result = new LiteXmlAnyContentSpec();
			result.CloneDataFrom(this, options);
			return result;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null)
				return;
			base.CloneDataFrom(source, options);
			if(!(source is LiteXmlAnyContentSpec))
				return;
			LiteXmlAnyContentSpec sourceElement = (LiteXmlAnyContentSpec)source;
		}
		protected override void Accept (IElementVisitor visitor) {
		}
		public override XmlNodeType XmlNodeType { get { return XmlNodeType.XmlAnyContentSpec; } }
	} // LiteXmlAnyContentSpec

	/// <summary>
	/// Abstract base shared by the any, empty, mixed and children content specs; it adds no members
	/// to LiteBaseXmlNode.
	/// </summary>
	[Serializable]
	internal abstract class LiteXmlBaseContentSpec : LiteBaseXmlNode, IXmlBaseContentSpec {
		protected LiteXmlBaseContentSpec() : base () {
		}
	} // LiteXmlBaseContentSpec

	[Serializable]
	internal class LiteXmlChildrenContentSpec : LiteXmlBaseContentSpec, IXmlChildrenContentSpec {
		/// <summary>
		/// The spec's single child particle; null means no particle. Assignments go through
		/// SetSource, so a stored particle has this spec as its parent.
		/// </summary>
		LiteXmlContentParticle m_Source;
		/// <summary>
		/// Blank constructor used by Clone; m_Source stays null until CloneDataFrom supplies a
		/// copy.
		/// </summary>
		internal LiteXmlChildrenContentSpec() : base () {
		}
		/// <summary>
		/// This constructor stores the particle through SetSource, like the Source
		/// setter.
		/// </summary>
		public LiteXmlChildrenContentSpec (LiteXmlContentParticle source) : base() {
			SetSource(source);
		} // .ctor
		/// <summary>
		/// Visits the base-level elements first, then the particle only when one is set, in the
		/// same order that GetAllChildren yields them.
		/// </summary>
		protected override void Accept(IElementVisitor visitor) {
			base.Accept(visitor);
			if(this.m_Source != null)
				visitor.Visit(this.m_Source);
		}


		/// <summary>
		/// C# warns about base access inside an iterator block, so GetAllChildren reaches the base
		/// enumeration through this plain helper.
		/// </summary>
		IEnumerable<IElement> GetBaseAllChildren() {
			return base.GetAllChildren();
		} // LiteXmlChildrenContentSpec.GetBaseAllChildren
		/// <summary>
		/// Yields the base children first and the particle last. With no base children and a set
		/// particle the sequence has exactly one item; with a null particle it is just the base
		/// children.
		/// </summary>
		protected override IEnumerable<IElement> GetAllChildren() {
			foreach(IElement child in GetBaseAllChildren())
				yield return child;
			if(this.m_Source != null)
				yield return this.m_Source;
		} // LiteXmlChildrenContentSpec.GetAllChildren

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone (ElementCloneOptions options) {
			LiteXmlChildrenContentSpec result = new LiteXmlChildrenContentSpec();
			result.CloneDataFrom(this, options);
			return result;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null)
				return;
			base.CloneDataFrom(source, options);
			if(!(source is LiteXmlChildrenContentSpec))
				return;
			// The source particle is cloned, so the copy never shares it with the original.
			LiteXmlChildrenContentSpec sourceElement = (LiteXmlChildrenContentSpec)source;
			// A source without a particle leaves this node's m_Source untouched, which for a fresh
			// Clone result means it stays null.
			if(sourceElement.m_Source != null)
				SetSource(sourceElement.m_Source.Clone(options) as LiteXmlContentParticle);
		}
		/// <summary>
		/// Null is accepted and clears the particle. Only a non-null value gets its parent set, so
		/// clearing does not touch the previous particle's parent link.
		/// </summary>
		protected void SetSource(LiteXmlContentParticle source) {
			this.m_Source = source;
			if(Source != null)
				this.m_Source.SetParent(this);
		}
		public IXmlContentParticle Source { 
			get {
				return this.m_Source; 
			}
			set {
				// The as cast turns any particle that is not a LiteXmlContentParticle into null,
				// so such a value clears the source instead of throwing.
				SetSource(value as LiteXmlContentParticle);
			}
		} //IXmlContentParticle Source
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			// Matches the current particle by reference. A replacement that is not a
			// LiteXmlContentParticle leaves the source null, and any other old element is passed
			// on to the base class.
			if(this.m_Source == oldElement) {
				SetSource(newElement as LiteXmlContentParticle);
				return;
			}
			base.ReplaceChild (oldElement, newElement);
		}
		public override XmlNodeType XmlNodeType { get { return XmlNodeType.XmlChildrenContentSpec; } }
	} // LiteXmlChildrenContentSpec

	/// <summary>
	/// Content spec with no owned children; it adds only its node-type tag to the inherited state.
	/// </summary>
	[Serializable]
	internal class LiteXmlEmptyContentSpec : LiteXmlBaseContentSpec, IXmlEmptyContentSpec {
		public LiteXmlEmptyContentSpec() : base() {}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone (ElementCloneOptions options) {
			LiteXmlEmptyContentSpec result = new LiteXmlEmptyContentSpec();
			result.CloneDataFrom(this, options);
			return result;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null)
				return;
			base.CloneDataFrom(source, options);
			if(!(source is LiteXmlEmptyContentSpec))
				return;
			LiteXmlEmptyContentSpec sourceElement = (LiteXmlEmptyContentSpec)source;
		}
		protected override void Accept (IElementVisitor visitor) {
		}
		public override XmlNodeType XmlNodeType { get { return XmlNodeType.XmlEmptyContentSpec; } }
	} // LiteXmlEmptyContentSpec

	/// <summary>
	/// Content spec with no fields of its own; it does not override Accept, so visiting uses the
	/// inherited behaviour.
	/// </summary>
	[Serializable]
	internal class LiteXmlMixedContentSpec : LiteXmlBaseContentSpec, IXmlMixedContentSpec {
		public LiteXmlMixedContentSpec() : base() {
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone (ElementCloneOptions options) {
			LiteXmlMixedContentSpec result = new LiteXmlMixedContentSpec();
			result.CloneDataFrom(this, options);
			return result;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null)
				return;
			base.CloneDataFrom(source, options);
			if(!(source is LiteXmlMixedContentSpec))
				return;
			LiteXmlMixedContentSpec sourceElement = (LiteXmlMixedContentSpec)source;
		}
		public override XmlNodeType XmlNodeType { get { return XmlNodeType.XmlMixedContentSpec; } }
	} // LiteXmlMixedContentSpec

	/// <summary>
	/// Abstract particle type accepted by SetSource and AddParticle; the choice and sequence
	/// particles derive from it through LiteXmlSequencedContentParticle.
	/// </summary>
	[Serializable]
	internal abstract class LiteXmlContentParticle : LiteBaseXmlNode, IXmlContentParticle {
		protected LiteXmlContentParticle() : base() {
		}
	} // LiteXmlContentParticle

	[Serializable]
	internal class LiteXmlNamedContentParticle : LiteBaseXmlNode, IXmlNamedContentParticle {
		/// <summary>
		/// The particle's name node; it is null until set through SetParticleName, which also makes
		/// this particle its parent.
		/// </summary>
		LiteXmlName m_ParticleName;

		public LiteXmlNamedContentParticle() : base() {
		}
		protected override void Accept (IElementVisitor visitor) {
			base.Accept (visitor);
			if(this.m_ParticleName != null) visitor.Visit(this.m_ParticleName);
		}

		IEnumerable<IElement> GetBaseAllChildren() {
			return base.GetAllChildren();
		} // LiteXmlNamedContentParticle.GetBaseAllChildren
		/// <summary>
		/// Same ordering as the children spec: the base children come first, then the name if there
		/// is one.
		/// </summary>
		protected override IEnumerable<IElement> GetAllChildren() {
			foreach(IElement child in GetBaseAllChildren())
				yield return child;
			if(this.m_ParticleName != null)
				yield return this.m_ParticleName;
		} // LiteXmlNamedContentParticle.GetAllChildren

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone (ElementCloneOptions options) {
			LiteXmlNamedContentParticle result = new LiteXmlNamedContentParticle();
			result.CloneDataFrom(this, options);
			return result;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null)
				return;
			base.CloneDataFrom(source, options);
			if(!(source is LiteXmlNamedContentParticle))
				return;
			// The type test above already guarantees this cast succeeds, so the null check that
			// follows matters only for sourceElement.m_ParticleName.
			LiteXmlNamedContentParticle sourceElement = source as LiteXmlNamedContentParticle;
			// The name node is cloned, so the copy never shares its name object with the source.
			if(sourceElement != null && sourceElement.m_ParticleName != null)
				SetParticleName(sourceElement.m_ParticleName.Clone(options) as LiteXmlName);
		} // LiteXmlNamedContentParticle.CloneDataFrom
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			// A reference match on the name swaps it in place. A replacement that is not a
			// LiteXmlName clears the name, and other elements go to the base class.
			if(this.m_ParticleName == oldElement) {
				SetParticleName(newElement as LiteXmlName);
				return;
			}
			base.ReplaceChild (oldElement, newElement);
		} // LiteXmlNamedContentParticle.ReplaceChild
		protected void SetParticleName(LiteXmlName name) {
			this.m_ParticleName = name;
			if(this.m_ParticleName != null)
				this.m_ParticleName.SetParent (this);
		} // LiteXmlNamedContentParticle.SetParticleName
		/// <summary>
		/// Read-only view; the name changes only through SetParticleName, CloneDataFrom or
		/// ReplaceChild.
		/// </summary>
		public IXmlName ParticleName { get { return this.m_ParticleName; } }
		public override XmlNodeType XmlNodeType { get { return XmlNodeType.XmlNamedContentParticle; } }
	} // LiteXmlNamedContentParticle

	/// <summary>
	/// Choice particle; all list handling comes from LiteXmlSequencedContentParticle, and this
	/// class adds only its tag.
	/// </summary>
	[Serializable]
	internal class LiteXmlChoiceContentParticle : LiteXmlSequencedContentParticle, IXmlChoiceContentParticle {
		public LiteXmlChoiceContentParticle() : base() {
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone (ElementCloneOptions options) {
			LiteXmlChoiceContentParticle result = new LiteXmlChoiceContentParticle();
			result.CloneDataFrom(this, options);
			return result;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null)
				return;
			base.CloneDataFrom(source, options);
			if(!(source is LiteXmlChoiceContentParticle))
				return;
			LiteXmlChoiceContentParticle sourceElement = (LiteXmlChoiceContentParticle)source;
		}
		public override XmlNodeType XmlNodeType { get { return XmlNodeType.XmlChoiceContentParticle; } }
	} // LiteXmlChoiceContentParticle

	/// <summary>
	/// Sequence particle built the same way as the choice particle; the two differ only in the tag
	/// each reports.
	/// </summary>
	[Serializable]
	internal class LiteXmlSequenceContentParticale : LiteXmlSequencedContentParticle, IXmlSequenceContentParticle {
		public LiteXmlSequenceContentParticale() : base() {
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone (ElementCloneOptions options) {
			LiteXmlSequenceContentParticale result = new LiteXmlSequenceContentParticale();
			result.CloneDataFrom(this, options);
			return result;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null)
				return;
			base.CloneDataFrom(source, options);
			if(!(source is LiteXmlSequenceContentParticale))
				return;
			LiteXmlSequenceContentParticale sourceElement = (LiteXmlSequenceContentParticale)source;
		}
		public override XmlNodeType XmlNodeType { get { return XmlNodeType.XmlSequenceContentParticle; } }
	} // LiteXmlSequenceContentParticale

	[Serializable]
	internal abstract class LiteXmlSequencedContentParticle : LiteXmlContentParticle, IXmlSequencedContentParticle {
		/// <summary>
		/// Child particles in order. The field stays null until a write goes through ParticlesList
		/// or a clone copies a source list.
		/// </summary>
		LiteXmlContentParticleCollection m_Particles;
		public LiteXmlSequencedContentParticle() : base() {}
		protected override void Accept (IElementVisitor visitor) {
			base.Accept (visitor);
			if(this.m_Particles != null) LiteModelUtils.VisitNodeList(this.m_Particles, visitor);
		}
		IEnumerable<IElement> GetBaseAllChildren() {
			return base.GetAllChildren();
		} // LiteXmlSequencedContentParticle.GetBaseAllChildren
		/// <summary>
		/// Yields the base children and then each particle in list order; a node holding particles
		/// A and B with no base children yields A, then B.
		/// </summary>
		protected override IEnumerable<IElement> GetAllChildren() {
			foreach(IElement child in GetBaseAllChildren())
				yield return child;
			if(this.m_Particles != null)
				foreach(IElement child in this.m_Particles)
					yield return child;
		} // LiteXmlSequencedContentParticle.GetAllChildren
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null)
				return;
			base.CloneDataFrom(source, options);
			if(!(source is LiteXmlSequencedContentParticle))
				return;
			LiteXmlSequencedContentParticle sourceElement = (LiteXmlSequencedContentParticle)source;
			// The deep-cloned collection replaces any list this node already had rather than being
			// merged into it. A source with no list leaves this node's list as it was.
			if(sourceElement.m_Particles != null) {
				this.m_Particles = sourceElement.m_Particles.DeepClone(options) as LiteXmlContentParticleCollection;
				SetParent(this.m_Particles);
			}
		} // LiteXmlSequencedContentParticle.CloneDataFrom
		/// <summary>
		/// Clearing goes through ParticlesList, so a node with no list gets an empty one created.
		/// Passing null then leaves that empty list in place rather than null.
		/// </summary>
		public void SetParticles(LiteElementCollection coll) {
			this.ParticlesList.Clear();
			AddParticles(coll);
		} // LiteXmlSequencedContentParticle.SetParticles
		public void AddParticles(LiteElementCollection coll) {
			if(coll == null)
				return;
			// Adds through LiteElementHelper with this node as owner, after ParticlesList has made
			// sure the collection exists.
			LiteElementHelper.AddElements(this, this.ParticlesList, coll);
		} // LiteXmlSequencedContentParticle.AddParticles
		/// <summary>
		/// A null particle is ignored before ParticlesList is touched, so it never causes a list to
		/// be created.
		/// </summary>
		public void AddParticle(LiteXmlContentParticle element) {
			if(element == null)
				return;
			LiteElementHelper.AddElement(this, this.ParticlesList, element);
		} // LiteXmlSequencedContentParticle.AddParticle
		/// <summary>
		/// When no collection exists yet, this creates and stores one, so clears and adds act on
		/// m_Particles.
		/// </summary>
		LiteXmlContentParticleCollection ParticlesList { get { if(this.m_Particles == null) this.m_Particles = new LiteXmlContentParticleCollection(); return this.m_Particles; } }
		/// <summary>
		/// Reading never allocates: with no list it returns a shared empty collection. Storage is
		/// created only by the add and set methods or by cloning.
		/// </summary>
		public IXmlContentParticleCollection Particles { get { return (IXmlContentParticleCollection)(this.m_Particles != null ? this.m_Particles : EmptyLiteElements.EmptyIXmlContentParticleCollection); } }
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			// Membership is checked first, so an element that is not in the list falls through to
			// the base class.
			if(this.m_Particles != null && LiteElementHelper.Contains(this.m_Particles, oldElement)) {
				LiteElementHelper.Replace(this.m_Particles, oldElement, newElement);
				return;
			}
			base.ReplaceChild (oldElement, newElement);
		} // LiteXmlSequencedContentParticle.ReplaceChild
	} // LiteXmlSequencedContentParticle

	/// <summary>
	/// Name node referenced by a named particle; it holds only inherited state and its tag.
	/// </summary>
	[Serializable]
	internal class LiteXmlName : LiteBaseXmlNode, IXmlName {
		public LiteXmlName() : base() {
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone (ElementCloneOptions options) {
			LiteXmlName result = new LiteXmlName();
			result.CloneDataFrom(this, options);
			return result;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null)
				return;
			base.CloneDataFrom(source, options);
			if(!(source is LiteXmlName))
				return;
			LiteXmlName sourceElement = (LiteXmlName)source;
		}
		public override XmlNodeType XmlNodeType { get { return XmlNodeType.XmlName; } }
	} // LiteXmlName

	/// <summary>
	/// Abstract XML node over LiteSolidElement; subclasses report LanguageElementType.XmlNode
	/// unless they override ElementType.
	/// </summary>
	[Serializable]
	internal abstract class LiteXmlNode : LiteSolidElement, IXmlNode {
		/// <summary>
		/// A null resolver yields null; otherwise resolution is handed entirely to the resolver,
		/// which receives this node.
		/// </summary>
		public virtual IElement Resolve (ISourceTreeResolver resolver) {
			if(resolver == null)
				return null;
			return resolver.Resolve(this);
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.XmlNode; } }
		protected LiteXmlNode() : base() {
		}
	} // LiteXmlNode
} // DevExpress.CodeRush.StructuralParser 
