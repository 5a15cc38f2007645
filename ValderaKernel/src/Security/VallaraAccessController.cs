namespace Valdera.Kernel.Security
{
    /// <summary>
    /// <para>Enforces the permission checks on protected resources. Enforcement must be called when a
    /// resource is acessed.</para>
    /// </summary>
    public class VallaraAccessController
    {
        #region Service methods

        /// <summary>
        /// <para>Returns User principal attached to the Current Thread</para>
        /// </summary>
        public virtual IVallaraPrincipal GetPrincipal(object instance)
        {
            return VallaraAccessControl.ThreadPrincipal;
        }

        /// <summary>
        /// Check authorization for the principal and instance.
        /// </summary>
        public virtual bool Authorizes(IVallaraPrincipal principal, VallaraPermission permission, object instance)
        {
            // A null principal is always refused. Otherwise both the permission set and the
            // specific instance must accept.
            return (principal != null &&
                 permission.IsSubsetOf(principal.GetPermissions()) &&
                 permission.AcceptsInstance(instance));
        }

        #endregion Service methods


    }
}
