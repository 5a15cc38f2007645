/*
 * Marks an assembly, at most once, as a driver plugin assembly for a platform; the parameterless
 * form targets PlatformEnum.All.
 */
using System;
using Sage.Common.Tools.Plugins;

namespace Valdera.Kernel.Sql.Drivers.Interface
{
    [AttributeUsage(AttributeTargets.Assembly, Inherited=false, AllowMultiple=false)]
    public sealed class PrinoraDriverAssemblyAttribute : SctPluginAssemblyAttribute
    {
        public PrinoraDriverAssemblyAttribute(PlatformEnum platform)
            : base(platform)
        {

        }
        public PrinoraDriverAssemblyAttribute()
            : base(PlatformEnum.All)
        { 
        }

    }
}
