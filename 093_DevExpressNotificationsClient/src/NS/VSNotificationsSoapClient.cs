namespace DevExpress.Notifications.Client.NS {
    
    
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class VSNotificationsSoapClient : System.ServiceModel.ClientBase<VSNotificationsSoap>, VSNotificationsSoap {
        
        private System.ServiceModel.ClientBase<VSNotificationsSoap>.BeginOperationDelegate onBeginGetNotificationsDelegate;
        
        private System.ServiceModel.ClientBase<VSNotificationsSoap>.EndOperationDelegate onEndGetNotificationsDelegate;
        
        private System.Threading.SendOrPostCallback onGetNotificationsCompletedDelegate;
        
        private System.ServiceModel.ClientBase<VSNotificationsSoap>.BeginOperationDelegate onBeginDismissDelegate;
        
        private System.ServiceModel.ClientBase<VSNotificationsSoap>.EndOperationDelegate onEndDismissDelegate;
        
        private System.Threading.SendOrPostCallback onDismissCompletedDelegate;
        
        public event System.EventHandler<GetNotificationsCompletedEventArgs> GetNotificationsCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> DismissCompleted;
        
        public VSNotificationsSoapClient() {
        }
        
        public VSNotificationsSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public VSNotificationsSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public VSNotificationsSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public VSNotificationsSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetNotificationsResponse VSNotificationsSoap.GetNotifications(GetNotificationsRequest request) {
            return base.Channel.GetNotifications(request);
        }
        
        public VSNotification[] GetNotifications(UserInfo userInfo) {
            GetNotificationsRequest inValue = new GetNotificationsRequest();
            inValue.Body = new GetNotificationsRequestBody();
            inValue.Body.userInfo = userInfo;
            GetNotificationsResponse retVal = ((VSNotificationsSoap)(this)).GetNotifications(inValue);
            return retVal.Body.GetNotificationsResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult VSNotificationsSoap.BeginGetNotifications(GetNotificationsRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetNotifications(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetNotifications(UserInfo userInfo, System.AsyncCallback callback, object asyncState) {
            GetNotificationsRequest inValue = new GetNotificationsRequest();
            inValue.Body = new GetNotificationsRequestBody();
            inValue.Body.userInfo = userInfo;
            return ((VSNotificationsSoap)(this)).BeginGetNotifications(inValue, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetNotificationsResponse VSNotificationsSoap.EndGetNotifications(System.IAsyncResult result) {
            return base.Channel.EndGetNotifications(result);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public VSNotification[] EndGetNotifications(System.IAsyncResult result) {
            GetNotificationsResponse retVal = ((VSNotificationsSoap)(this)).EndGetNotifications(result);
            return retVal.Body.GetNotificationsResult;
        }
        
        private System.IAsyncResult OnBeginGetNotifications(object[] inValues, System.AsyncCallback callback, object asyncState) {
            UserInfo userInfo = ((UserInfo)(inValues[0]));
            return this.BeginGetNotifications(userInfo, callback, asyncState);
        }
        
        private object[] OnEndGetNotifications(System.IAsyncResult result) {
            VSNotification[] retVal = this.EndGetNotifications(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetNotificationsCompleted(object state) {
            if ((this.GetNotificationsCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetNotificationsCompleted(this, new GetNotificationsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetNotificationsAsync(UserInfo userInfo) {
            this.GetNotificationsAsync(userInfo, null);
        }
        
        public void GetNotificationsAsync(UserInfo userInfo, object userState) {
            if ((this.onBeginGetNotificationsDelegate == null)) {
                this.onBeginGetNotificationsDelegate = new System.ServiceModel.ClientBase<VSNotificationsSoap>.BeginOperationDelegate(this.OnBeginGetNotifications);
            }
            if ((this.onEndGetNotificationsDelegate == null)) {
                this.onEndGetNotificationsDelegate = new System.ServiceModel.ClientBase<VSNotificationsSoap>.EndOperationDelegate(this.OnEndGetNotifications);
            }
            if ((this.onGetNotificationsCompletedDelegate == null)) {
                this.onGetNotificationsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetNotificationsCompleted);
            }
            base.InvokeAsync(this.onBeginGetNotificationsDelegate, new object[] {
                        userInfo}, this.onEndGetNotificationsDelegate, this.onGetNotificationsCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DismissResponse VSNotificationsSoap.Dismiss(DismissRequest request) {
            return base.Channel.Dismiss(request);
        }
        
        public void Dismiss(DismissInfo info) {
            DismissRequest inValue = new DismissRequest();
            inValue.Body = new DismissRequestBody();
            inValue.Body.info = info;
            ((VSNotificationsSoap)(this)).Dismiss(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult VSNotificationsSoap.BeginDismiss(DismissRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginDismiss(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginDismiss(DismissInfo info, System.AsyncCallback callback, object asyncState) {
            DismissRequest inValue = new DismissRequest();
            inValue.Body = new DismissRequestBody();
            inValue.Body.info = info;
            return ((VSNotificationsSoap)(this)).BeginDismiss(inValue, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DismissResponse VSNotificationsSoap.EndDismiss(System.IAsyncResult result) {
            return base.Channel.EndDismiss(result);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void EndDismiss(System.IAsyncResult result) {
            ((VSNotificationsSoap)(this)).EndDismiss(result);
        }
        
        private System.IAsyncResult OnBeginDismiss(object[] inValues, System.AsyncCallback callback, object asyncState) {
            DismissInfo info = ((DismissInfo)(inValues[0]));
            return this.BeginDismiss(info, callback, asyncState);
        }
        
        private object[] OnEndDismiss(System.IAsyncResult result) {
            this.EndDismiss(result);
            return null;
        }
        
        private void OnDismissCompleted(object state) {
            if ((this.DismissCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.DismissCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void DismissAsync(DismissInfo info) {
            this.DismissAsync(info, null);
        }
        
        public void DismissAsync(DismissInfo info, object userState) {
            if ((this.onBeginDismissDelegate == null)) {
                this.onBeginDismissDelegate = new System.ServiceModel.ClientBase<VSNotificationsSoap>.BeginOperationDelegate(this.OnBeginDismiss);
            }
            if ((this.onEndDismissDelegate == null)) {
                this.onEndDismissDelegate = new System.ServiceModel.ClientBase<VSNotificationsSoap>.EndOperationDelegate(this.OnEndDismiss);
            }
            if ((this.onDismissCompletedDelegate == null)) {
                this.onDismissCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnDismissCompleted);
            }
            base.InvokeAsync(this.onBeginDismissDelegate, new object[] {
                        info}, this.onEndDismissDelegate, this.onDismissCompletedDelegate, userState);
        }
    }
}
