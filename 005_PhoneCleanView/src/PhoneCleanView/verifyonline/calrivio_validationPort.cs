namespace PhoneCleanView.verifyonline {
    using System.ServiceModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="verifyonline.calrivio_validationPort")]
    public interface calrivio_validationPort {
        
        [System.ServiceModel.OperationContractAttribute()]
        string getGreenwichTime();
        
        [System.ServiceModel.OperationContractAttribute()]
        string Activate_lience(string info);
        
        [System.ServiceModel.OperationContractAttribute()]
        string validation_licence_status(string lience, string machinecode);
        
        [System.ServiceModel.OperationContractAttribute()]
        string validation_licence(string lience, string machinecode);
        
        [System.ServiceModel.OperationContractAttribute()]
        string get_ActivationCode(string licence, string machinecode);
        
        [System.ServiceModel.OperationContractAttribute()]
        string validation_machinecode(string machinecode);
        
        [System.ServiceModel.OperationContractAttribute()]
        string show_machinecode(string licence);
        
        [System.ServiceModel.OperationContractAttribute()]
        string machineUnbind(string machinecode);
        
        [System.ServiceModel.OperationContractAttribute()]
        string dueDate(string par);
        
        [System.ServiceModel.OperationContractAttribute()]
        string prestore_licence(string License, string ProductName);
        
        [System.ServiceModel.OperationContractAttribute()]
        string deliver_licence(string ProductName, string MachineCode);
        
        [System.ServiceModel.OperationContractAttribute()]
        string relevance_licence(string consumerinfo, string productname);
        
        [System.ServiceModel.OperationContractAttribute()]
        string ispro();
    }
}
