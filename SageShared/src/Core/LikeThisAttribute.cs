using System;

namespace Sage.Shared.Core
{
    /// <summary>
    /// Just a marker.  Placed on return values for friendlier code generation,
    /// and useful in configuration visualization.
    /// 
    /// For instance, if you write a method that returns a page with everything
    /// on it, mark the return value as [LikeThis].  Then if you write a getter
    /// property for example 'Operation', it will know to decorate it with 
    /// [LikeThis].  And the generator will generate:
    /// 
    /// public Operation Operation
    /// {
    ///   get { return (Operation)MethodResult; }
    ///   set { MethodResult = value; }
    /// }
    /// </summary>
    [AttributeUsage(AttributeTargets.ReturnValue)]
    public sealed class LikeThisAttribute : Attribute
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public LikeThisAttribute()
            : base()
        {
        }
    }
}
