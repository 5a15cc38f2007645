/*
 * Declares a void delegate type that receives an event handler and a string array.
 */
namespace Eai.Shell.Model.Shared {
    using System;
    
    public delegate void DelegateSplashMessage(EventHandler e, String[] strTab);
}
