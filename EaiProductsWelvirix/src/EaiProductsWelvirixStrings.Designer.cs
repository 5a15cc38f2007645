namespace Eai.Products.Welvirix {
    using System.Diagnostics.CodeAnalysis;
    using Valdera.Kernel.Core;


    internal sealed class EaiProductsWelvirixStrings : EaiProductsWelvirixStringsBase {
        internal static string AuthorizedBySageStatus(string authorizationPortalName) {
            return string.Format(global::System.Globalization.CultureInfo.CurrentCulture, EaiProductsWelvirixStringsBase.AuthorizedBySageStatus, authorizationPortalName);
        }

        internal static string BankingAuthorizedBySageMessage(string authorizationPortalName) {
            return string.Format(global::System.Globalization.CultureInfo.CurrentCulture, EaiProductsWelvirixStringsBase.BankingAuthorizedBySageMessage, authorizationPortalName);
        }

        internal static string BankingReceivedBySageProductMessage(string authorizationPortalName) {
            return string.Format(global::System.Globalization.CultureInfo.CurrentCulture, EaiProductsWelvirixStringsBase.BankingReceivedBySageProductMessage, authorizationPortalName);
        }

        internal static string BankingRejectedBySageMessage(string authorizationPortalName) {
            return string.Format(global::System.Globalization.CultureInfo.CurrentCulture, EaiProductsWelvirixStringsBase.BankingRejectedBySageMessage, authorizationPortalName);
        }

        internal static string ConnectionTestProductFailed(string authorizationPortalName) {
            return string.Format(global::System.Globalization.CultureInfo.CurrentCulture, EaiProductsWelvirixStringsBase.ConnectionTestProductFailed, authorizationPortalName);
        }

        internal static string DeclarationAuthorizedBySageMessage(string authorizationPortalName) {
            return string.Format(global::System.Globalization.CultureInfo.CurrentCulture, EaiProductsWelvirixStringsBase.DeclarationAuthorizedBySageMessage, authorizationPortalName);
        }

        internal static string DeclarationReceivedBySageProductMessage(string productName) {
            return string.Format(global::System.Globalization.CultureInfo.CurrentCulture, EaiProductsWelvirixStringsBase.DeclarationReceivedBySageProductMessage, productName);
        }

        internal static string DeclarationRejectedBySageMessage(string authorizationPortalName) {
            return string.Format(global::System.Globalization.CultureInfo.CurrentCulture, EaiProductsWelvirixStringsBase.DeclarationRejectedBySageMessage, authorizationPortalName);
        }

        internal static string ReceivedBySageProductStatus(string productName) {
            return string.Format(global::System.Globalization.CultureInfo.CurrentCulture, EaiProductsWelvirixStringsBase.ReceivedBySageProductStatus, productName);
        }

        internal static string RejectedBySageStatus(string authorizationPortalName) {
            return string.Format(global::System.Globalization.CultureInfo.CurrentCulture, EaiProductsWelvirixStringsBase.RejectedBySageStatus, authorizationPortalName);
        }

        internal static string SageSendErrorStatus(string authorizationPortalName) {
            return string.Format(global::System.Globalization.CultureInfo.CurrentCulture, EaiProductsWelvirixStringsBase.SageSendErrorStatus, authorizationPortalName);
        }
    }
}
