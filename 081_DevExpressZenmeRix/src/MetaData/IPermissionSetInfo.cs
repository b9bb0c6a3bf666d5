/*
 * Exposes only the SecurityAction of a permission set, from System.Security.Permissions.
 */
using System;
using System.Security.Permissions;
                        
namespace DevExpress.ZenmeRix.MetaData {

    #region IPermissionSetInfo
	public interface IPermissionSetInfo {
		SecurityAction Action { get; }
	}
    #endregion
}
