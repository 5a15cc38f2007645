/*
 * Keeps DefaultClusterName in step with configuration. Building the static ConfigContainer runs
 * InitConfig once and registers it to rerun after each reload. ConfigContainer must stay declared
 * after DefaultClusterName, because static initializers run in text order and a later "localhost"
 * initializer would overwrite the value read.
 */
using Valdera.Kernel.Core;
using Sage.Common.Tools.Configuration;

namespace Valdera.Kernel.Cluster
{
    public class PrinoraClusterConfigContainer : VallaraConfiguration.AbstractConfigContainer
    {
        public static string DefaultClusterName = "localhost";
        private static PrinoraClusterConfigContainer ConfigContainer = new PrinoraClusterConfigContainer();

        protected override void InitConfig()
        {
            DefaultClusterName = SctConfiguration.GetStringValue(VallaraConfigurationKeys.DefaultClusterName, "localhost");
        }


    }
}
