/*
 * Exception with the fixed message "Gateway unavailable" and no further data.
 */
using System;

namespace BrilaRo.GatewayClient
{
    public class GatewayConnectionException: Exception
    {
        public GatewayConnectionException() : base("Gateway unavailable")
        {
        }
    }
}
