namespace PhoneCleanView.verifyonline {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.ServiceModel;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class calrivio_validationPortClient : System.ServiceModel.ClientBase<calrivio_validationPort>, calrivio_validationPort {
        
        public calrivio_validationPortClient() {
        }
        
        public calrivio_validationPortClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public calrivio_validationPortClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public calrivio_validationPortClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public calrivio_validationPortClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public string getGreenwichTime() {
            return base.Channel.getGreenwichTime();
        }
        
        public string Activate_lience(string info) {
            return base.Channel.Activate_lience(info);
        }
        
        public string validation_licence_status(string lience, string machinecode) {
            return base.Channel.validation_licence_status(lience, machinecode);
        }

        public string validation_licence(string lience, string machinecode)
        {
            return base.Channel.validation_licence(lience, machinecode);
        }
        
        public string get_ActivationCode(string licence, string machinecode) {
            return base.Channel.get_ActivationCode(licence, machinecode);
        }
        
        public string validation_machinecode(string machinecode) {
            return base.Channel.validation_machinecode(machinecode);
        }
        
        public string show_machinecode(string licence) {
            return base.Channel.show_machinecode(licence);
        }
        
        public string machineUnbind(string machinecode) {
            return base.Channel.machineUnbind(machinecode);
        }
        
        public string dueDate(string par) {
            return base.Channel.dueDate(par);
        }
        
        public string prestore_licence(string License, string ProductName) {
            return base.Channel.prestore_licence(License, ProductName);
        }
        
        public string deliver_licence(string ProductName, string MachineCode) {
            return base.Channel.deliver_licence(ProductName, MachineCode);
        }

        public string relevance_licence(string consumerinfo, string productname)
        {
            return base.Channel.relevance_licence(consumerinfo, productname);
        }
        public string ispro()
        {
            return base.Channel.ispro();
        }
    }
}
