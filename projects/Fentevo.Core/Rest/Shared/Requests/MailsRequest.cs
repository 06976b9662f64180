/*
 * Holds the ids of one mail and of the partner, work task and user it relates to, along with a cid
 * string and a parsed flag.
 */
using System;

namespace Fentevo.Rest.Shared.Requests
{
    public class MailsRequest
    {
        #region ---           --- ATTRIBUTES ---                      ---
        public int mailId { get; set; }
        public int partnerId { get; set; }
        public int workTaskId { get; set; }
        public int codeksUserId { get; set; }
        public String cid { get; set; }
        public bool parsed { get; set; }
        #endregion
    }
}
