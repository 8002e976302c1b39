/*
 * Holds the fields of the JSON envelope sketched below, plus a Token string, with Data typed as
 * Object so any payload fits.
 */
using System;

namespace ApiDbProcessor.Model
{
    /// <summary>
    /// {
    /// "ServerTime":	serverTime,
    /// "Message":      Message,
    /// "Data":,
    /// "ShResult":	
    /// }
    /// </summary>
   public  class APIMainData
    {
        public String ServerTime { get; set; }
        public String Message { get; set; }
        public Int32 ShResult { get; set; }
        public Object Data { get; set; }
        public String Token { get; set; }

    }
}
