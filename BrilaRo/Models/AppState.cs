/*
 * Flag set of app screens plus a transition state. Its values combine bitwise.
 */
using System;

namespace BrilaRo.Models
{
    [FlagsAttribute]
    public enum AppState
    {
        Unknown = 0,
        Info = 1,
        Load = 2,
        Setup = 4,
        Tools = 8,
        Production = 16,
        Pairing = 32,

        WaitingForStateTransition = 64,
        /// <summary>
        /// 95 is 1+2+4+8+16+64, which is every flag except Pairing (32).
        /// </summary>
        AllExceptPairing = 95
    }
}
