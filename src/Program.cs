/*
 * Entry point that runs the OAuth2 authorization flow once, then exits.
 */
using System;

namespace AltaRo
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            new OAuth2.Auth().doAuth();
        }
    }
}
