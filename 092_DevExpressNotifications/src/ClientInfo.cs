/*
 * Serializable client identity, copied by value when it crosses an AppDomain boundary; by default
 * UniqueId is empty, UserNo is -1, and Version stays 0 unless set.
 */
using System;

namespace DevExpress.Notifications {
    [Serializable()]
    public class ClientInfo {
        public ClientInfo()
            : this(string.Empty) {
        }
        public ClientInfo(string uniqueId)
            : this(uniqueId, -1) {
        }
        public ClientInfo(string uniqueId, int userNo) {
            UniqueId = uniqueId;
            UserNo = userNo;
        }
        public string UniqueId { get; set; }
        public int UserNo { get; set; }
        public int Version { get; set; }
    }
}
