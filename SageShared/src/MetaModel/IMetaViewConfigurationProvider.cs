/*
 * Supplies view configurations for child entity interfaces and a default one, and validates node
 * expressions and filters; filter validation reports its outcome as a string.
 */
namespace Sage.Shared.MetaModel
{
    public interface IMetaViewConfigurationProvider
    {
        MetaViewConfiguration GetChildConfiguration(string interfaceName); // in MetaViewConfiguration.Nodes[i].ChildConfiguration

        MetaViewConfiguration.ValidationResult ValidateExpression(string expression); // MetaViewConfiguration.Nodes[i].Expression
        string ValidateFilter(MetaFilterConfiguration filterConfig); // MetaViewConfiguration.Filter
        MetaViewConfiguration CreateDefaultViewConfiguration();
    }
}
