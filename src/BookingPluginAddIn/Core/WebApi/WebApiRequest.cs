/*
 * Carries an optional last-update time for a web API request.
 */
using System;

namespace BookingPluginAddIn.Core.WebApi
{
    public class WebApiRequest
    {
        public DateTime? LastUpdateTime { get; set; }
    }
}
