/*
 * Exception for a revoked pairing key; the caller supplies the message text.
 */
using System;

namespace BrilaRo.GatewayClient
{
    public class PairingKeyRevokedException: Exception
    {
        public PairingKeyRevokedException(string message): base(message)
        {
        }
    }
}
