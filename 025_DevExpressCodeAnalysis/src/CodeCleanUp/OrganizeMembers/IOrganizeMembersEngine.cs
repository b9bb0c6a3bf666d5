using System;

namespace DevExpress.CodeAnalysis.CodeCleanUp.OrganizeMembers {
	/// <summary>
	/// The engine that organizes a type's members, raising <see cref="Applying"/> before it rewrites them. No part of the
	/// second engine implements it (its organize members is in no file): those that import it take it as optional.
	/// </summary>
	public interface IOrganizeMembersEngine {
		event EventHandler Applying;
	}
}
