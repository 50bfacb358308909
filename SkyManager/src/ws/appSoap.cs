#pragma warning disable 1591

namespace SkyManager.ws {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ws.appSoap")]
    public interface appSoap {
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/aget", ReplyAction="*")]
        System.IAsyncResult Beginaget(agetRequest request, System.AsyncCallback callback, object asyncState);
        
        agetResponse Endaget(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/adget", ReplyAction="*")]
        System.IAsyncResult Beginadget(adgetRequest request, System.AsyncCallback callback, object asyncState);
        
        adgetResponse Endadget(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/cilsah", ReplyAction="*")]
        System.IAsyncResult Begincilsah(cilsahRequest request, System.AsyncCallback callback, object asyncState);
        
        cilsahResponse Endcilsah(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/cilger", ReplyAction="*")]
        System.IAsyncResult Begincilger(cilgerRequest request, System.AsyncCallback callback, object asyncState);
        
        cilgerResponse Endcilger(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/survey", ReplyAction="*")]
        System.IAsyncResult Beginsurvey(surveyRequest request, System.AsyncCallback callback, object asyncState);
        
        surveyResponse Endsurvey(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/getother", ReplyAction="*")]
        System.IAsyncResult Begingetother(getotherRequest request, System.AsyncCallback callback, object asyncState);
        
        getotherResponse Endgetother(System.IAsyncResult result);
    }
}

#pragma warning restore 1591
