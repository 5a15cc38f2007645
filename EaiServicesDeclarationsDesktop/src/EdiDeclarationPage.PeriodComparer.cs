/*
 * Part of EdiDeclarationPage, declaring its delegate types and a comparer for grid values that
 * hold a date range. PeriodComparer turns each value's text into one digit string, start date then
 * end date, with each date's fields reordered, and compares those strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Serialization;
using Eai.Services.Declarations.Model.Declaration;
using Eai.Shell.Desktop.Main;
using Eai.Shell.Kernel;
using Eai.Services.Declarations.Model;
using Eai.Services.Declarations.Protocol;
using Eai.Shell.Bizlog;
using Janus.Windows.GridEX;
using Janus.Windows.UI.Dock;
using Sage.Common.Tools;

namespace Eai.Services.Declarations.Desktop
{
    internal partial class EdiDeclarationPage : EaiGridPage
    {
        #region delegates
        private delegate void DelegateUpdatedBtnRefreshAll(bool enable);
        private delegate void DelegateRefreshDisplay();
        private delegate Janus.Windows.GridEX.GridEXRow DelegateGetRow(int position);
        private delegate void RefreshFromNotificationDelegate(TypeNotificationServerEdi type);
        private delegate  void displayButtonDelegate();
        #endregion
        // Fonction de comparaison pour le tri de la grille
        private class PeriodComparer : IComparer
        {
            #region IComparer Members
            /// <summary>
            /// Equal objects give 0; otherwise a null x sorts first and a null y last, before any
            /// text is parsed.
            /// </summary>
            public int Compare(object x, object y)
            {
                if ((x != null) && x.Equals(y))
                {
                    return 0;
                }		
                if (x == null)
                {
                    return -1;
                }
                if (y == null)
                {
                    return 1;
                }

                string period = x.ToString();
                // Splitting on " au " and "/" has to yield at least six parts, three per date, or
                // the indexing below throws IndexOutOfRangeException.
                string[] split1 = period.Split(new String[] { " au ", "/" }, StringSplitOptions.RemoveEmptyEntries);
                // Reverses each date's three fields, so "01/02/2020 au 31/03/2020" becomes
                // "20200201" + "20200331" = "2020020120200331", which orders by start date and
                // then by end date.
                period = split1[2] + split1[1] + split1[0] + split1[5] + split1[4] + split1[3];

                string period2 = y.ToString();
                string[] split2 = period2.Split(new String[] { " au ", "/" }, StringSplitOptions.RemoveEmptyEntries);
                period2 = split2[2] + split2[1] + split2[0] + split2[5] + split2[4] + split2[3];

                // A plain string comparison, so the result follows date order only when day and
                // month are always written with two digits.
                return period.CompareTo(period2);
            }
            #endregion
        }
    }
}
