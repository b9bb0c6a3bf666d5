namespace DevExpress.CodeRush.Update.ServiceReference1 {
    using System.Runtime.Serialization;
    using System.ServiceModel;

    /// <summary>
    /// Asks which versions of an extension the server offers to this user.
    /// </summary>
    [MessageContract(IsWrapped = false)]
    public class CheckUpdateRequest {
        [MessageBodyMember(Name = "CheckUpdate", Namespace = "http://www.updates.example/Security/", Order = 0)]
        public CheckUpdateRequestBody Body;
        public CheckUpdateRequest() {
        }
        public CheckUpdateRequest(CheckUpdateRequestBody body) {
            Body = body;
        }
    }

    [DataContract(Namespace = "http://www.updates.example/Security/")]
    public class CheckUpdateRequestBody {
        [DataMember(Order = 0)]
        public string extensionId;
    }

    [MessageContract(IsWrapped = false)]
    public class CheckUpdateResponse {
        [MessageBodyMember(Name = "CheckUpdateResponse", Namespace = "http://www.updates.example/Security/", Order = 0)]
        public CheckUpdateResponseBody Body;
        public CheckUpdateResponse() {
        }
        public CheckUpdateResponse(CheckUpdateResponseBody body) {
            Body = body;
        }
    }

    /// <summary>
    /// Versions is filled only when the result code is Ok.
    /// </summary>
    [DataContract(Namespace = "http://www.updates.example/Security/")]
    public class CheckUpdateResponseBody {
        [DataMember(Order = 0)]
        public UpdateCheckResultCode CheckUpdateResult;
        [DataMember(Order = 1)]
        public UpdateVersionInfo[] Versions;
    }

    /// <summary>
    /// One version on offer: where to download it and whether the user's licence covers it.
    /// </summary>
    [DataContract(Namespace = "http://www.updates.example/Security/")]
    public class UpdateVersionInfo {
        [DataMember(Order = 0)]
        public string Version;
        [DataMember(Order = 1)]
        public string Url;
        [DataMember(Order = 2)]
        public bool IsLicensed;
        [DataMember(Order = 3)]
        public string LicensedText;
        [DataMember(Order = 4)]
        public string ReleaseNotes;
    }

    [MessageContract(IsWrapped = false)]
    public class GetNotificationsRequest {
    }

    [MessageContract(IsWrapped = false)]
    public class GetNotificationsResponse {
    }

    [MessageContract(IsWrapped = false)]
    public class DismissRequest {
    }

    [MessageContract(IsWrapped = false)]
    public class DismissResponse {
    }
}
