/*
 * Public class with a fixed COM Guid and nothing beyond a constructor.
 */
using System;
using System.Runtime.InteropServices;

namespace Eai.Services.Declarations.Adaptor
{
    [Guid("25DD908C-806C-446d-B00A-E7232ADA20A2")]
    public class Dummy
    {
        public Dummy()
        {
        }
    }
}
