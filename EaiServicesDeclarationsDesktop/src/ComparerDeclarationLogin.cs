/*
 * Sorts declarations by the login tied to each one's service, using the authorization portal login
 * when a declaration has none; null declarations, and then null logins, sort first.
 */
using System;
using System.Collections.Generic;
using Eai.Services.Declarations.Model.Declaration;
using Eai.Shell.Model.Shared;
using Eai.Shell.Model.Services;

namespace Eai.Services.Declarations.Desktop
{
    public class ComparerDeclarationLogin :IComparer< EdiDeclaration>
    {
        IEaiSharedManager _manager;
        EaiLogin _defLog;

        public ComparerDeclarationLogin(IEaiSharedManager manager)
        {
            _manager=manager;
            // The default login is fetched once, here, and is reused for every declaration whose
            // own login lookup returns null.
            _defLog=manager.GetAuthorizationPortalLogin();
        }
        
        #region IComparer<EdiDeclaration> Membres

        public int Compare(EdiDeclaration x, EdiDeclaration y)
        {
            if(x==null)
            {
                return y==null?0:-1;
            }
            if(y==null)
            {
                return 1;
            }
            // The lookup key is the portal name with the declaration's SBMId appended.
            EaiLogin xL=_manager.GetLoginByServiceName(DeclarationCapabilities.Instance.AuthorizationPortalName+x.SBMId); 
            EaiLogin yL=_manager.GetLoginByServiceName(DeclarationCapabilities.Instance.AuthorizationPortalName+y.SBMId);
            if(xL==null)
            {
                xL=_defLog;
            }
            if(yL==null)
            {
                yL=_defLog;
            }
            
            // The default login can itself be null, so null logins are still ordered before any
            // real login.
            if(xL==null)
            {
                return yL==null?0:-1;                
            }
            if(yL==null)
            {
                return 1;
            }

            return xL.Login.CompareTo(yL.Login);

        }

        #endregion
    }
}
