namespace Framework.Manager.UPGSMSServiceReference {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="SmsLanguage", Namespace="http://schemas.datacontract.org/2004/07/CydarelWCFSMS")]
    public enum SmsLanguage : int {
        
        /// <remarks/>
        English = 1,
        
        /// <remarks/>
        Arabic = 2,
        
        /// <remarks/>
        German = 3,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://tempuri.org/", ConfigurationName="UPGSMSServiceReference.ISMS")]
    public interface ISMS {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHelpService/Send", ReplyAction="http://tempuri.org/IHelpService/SendResponse")]
        bool Send(SmsLanguage lanuage, string message, string subject, string mobileNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHelpService/Send", ReplyAction="http://tempuri.org/IHelpService/SendResponse")]
        System.Threading.Tasks.Task<bool> SendAsync(SmsLanguage lanuage, string message, string subject, string mobileNumber);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface ISMSChannel : ISMS, System.ServiceModel.IClientChannel {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class SMSClient : System.ServiceModel.ClientBase<ISMS>, ISMS {
        
        public SMSClient() {
        }
        
        public SMSClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public SMSClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public SMSClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public SMSClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public bool Send(SmsLanguage lanuage, string message, string subject, string mobileNumber) {
            return base.Channel.Send(lanuage, message, subject, mobileNumber);
        }
        
        public System.Threading.Tasks.Task<bool> SendAsync(SmsLanguage lanuage, string message, string subject, string mobileNumber) {
            return base.Channel.SendAsync(lanuage, message, subject, mobileNumber);
        }
    }
}
