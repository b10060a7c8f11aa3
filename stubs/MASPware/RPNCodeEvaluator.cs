// Stand-in for the maker's licence-code generator in MASPware, which can't be had. It always refuses:
// it computes no code, so Config.IsRegistered is false whatever registration code is stored.
using System;

namespace MASPware
{
    public static class RPNCodeEvaluator
    {
        public static string CalculateCode(string ownername, string function)
        {
            throw new NotSupportedException("The licence-code generator is not part of this build.");
        }
    }
}
