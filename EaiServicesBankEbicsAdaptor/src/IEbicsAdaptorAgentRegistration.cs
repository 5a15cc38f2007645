/*
 * Holds the remoting URI at which the adaptor connects to the agent.
 */
using System;

namespace Eai.Services.BankEbics.Adaptor
{
    public class IEbicsAdaptorAgentRegistration
    {
        public static readonly string Uri = "EbicsAdaptorAgent";
    }
}
