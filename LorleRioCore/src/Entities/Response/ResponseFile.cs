/*
 * Holds an integer code paired with a message string.
 */
using System;

namespace LorleRio.Core.Entities.Response
{
    public class ResponseFile
    {
        public int Code { get; set; }
        /// <summary>
        /// Starts as an empty string, not null.
        /// </summary>
        public string Message { get; set; } = String.Empty;
    }
}
