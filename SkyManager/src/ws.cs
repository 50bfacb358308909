namespace SkyManager {using System.ComponentModel;public class Thumb: INotifyPropertyChanged {public string id,type,link;private string name_;private System.Uri src_;private string size_;private string count_;
public Thumb() {}
private void Changed(string property) {PropertyChangedEventHandler handler=PropertyChanged;if(handler!=null)handler(this,new PropertyChangedEventArgs(property));}
public string name{get{return name_;}set {name_=value;Changed("name");}}
public System.Uri src{get{return src_;}set{src_=value;Changed("src");}}
public string size{get{return size_;}set{size_=value;Changed("size");}}
public string count{get{return count_;}set{count_=value;Changed("count");}}
public event PropertyChangedEventHandler PropertyChanged;
}}namespace SkyManager.ws{using System.CodeDom.Compiler;using System.ServiceModel;using System.Diagnostics;using System.ComponentModel;using System.Runtime.Serialization;

[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute]
public class adgetRequest {

[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Name="adget", Order=0)]
public SkyManager.ws.adgetRequestBody Body;

public adgetRequest() {
}

public adgetRequest(SkyManager.ws.adgetRequestBody Body) {
this.Body = Body;
}
}


[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
[System.Diagnostics.DebuggerStepThroughAttribute]
public class adgetRequestBody {

[System.Runtime.Serialization.DataMemberAttribute(Name="cId", Order=0)]
public int ClientId;

[System.Runtime.Serialization.DataMemberAttribute(Order=1)]
public int size;

[System.Runtime.Serialization.DataMemberAttribute(Name="ver", EmitDefaultValue=false, Order=2)]
public string Version;

public adgetRequestBody() {
}

public adgetRequestBody(int cId, int size, string ver) {
this.ClientId = cId;
this.size = size;
this.Version = ver;
}
}


[System.Diagnostics.DebuggerStepThroughAttribute]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
public class adgetResponse {

[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Name="adgetResponse", Order=0)]
public SkyManager.ws.adgetResponseBody Body;

public adgetResponse() {
}

public adgetResponse(SkyManager.ws.adgetResponseBody Body) {
this.Body = Body;
}}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
[System.Diagnostics.DebuggerStepThroughAttribute]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
public class adgetResponseBody {

[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
public byte[] adgetResult;

[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
public string uri;

[System.Runtime.Serialization.DataMemberAttribute(Name="PP", Order=2)]
public bool IsPremium;

[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
public string sale;

[System.Runtime.Serialization.DataMemberAttribute(Name="ppID", EmitDefaultValue=false, Order=4)]
public string PurchaseId;

public adgetResponseBody() {
}

public adgetResponseBody(byte[] adgetResult, string uri, bool PP, string sale, string ppID) {
this.adgetResult = adgetResult;
this.uri = uri;
this.IsPremium = PP;
this.sale = sale;
this.PurchaseId = ppID;
}
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.Diagnostics.DebuggerStepThroughAttribute]
[System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
public class cilsahResponse {

[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Name="cilsahResponse", Order=0)]
public SkyManager.ws.cilsahResponseBody Body;

public cilsahResponse() {
}

public cilsahResponse(SkyManager.ws.cilsahResponseBody Body) {
this.Body = Body;
}
}
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute]
public class cilsahResponseBody {

[System.Runtime.Serialization.DataMemberAttribute(Order=0)]
public bool cilsahResult;

public cilsahResponseBody() {
}

public cilsahResponseBody(bool cilsahResult) {
this.cilsahResult = cilsahResult;
}
}
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
[System.Diagnostics.DebuggerStepThroughAttribute]
public class cilgerRequest {

[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Name="cilger", Order=0)]
public SkyManager.ws.cilgerRequestBody Body;

public cilgerRequest() {
}

public cilgerRequest(SkyManager.ws.cilgerRequestBody Body) {
this.Body = Body;
}
}

[System.Diagnostics.DebuggerStepThroughAttribute]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
public class cilgerRequestBody {

[System.Runtime.Serialization.DataMemberAttribute(Name="ved", EmitDefaultValue=false, Order=0)]
public string DeviceId;

[System.Runtime.Serialization.DataMemberAttribute(Order=1)]
public int edoc;

[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
public string sign;

public cilgerRequestBody() {
}

public cilgerRequestBody(string ved, int edoc, string sign) {
this.DeviceId = ved;
this.edoc = edoc;
this.sign = sign;
}
}

[System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
[System.Diagnostics.DebuggerStepThroughAttribute]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
public class cilgerResponse {

[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Name="cilgerResponse", Order=0)]
public SkyManager.ws.cilgerResponseBody Body;

public cilgerResponse() {
}

public cilgerResponse(SkyManager.ws.cilgerResponseBody Body) {
this.Body = Body;
}
}

[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute]
[System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
public class surveyResponse {

[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Name="surveyResponse", Order=0)]
public SkyManager.ws.surveyResponseBody Body;

public surveyResponse() {
}

public surveyResponse(SkyManager.ws.surveyResponseBody Body) {
this.Body = Body;
}
}
[System.Diagnostics.DebuggerStepThroughAttribute]
[System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
public class getotherRequest {

[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Name="getother", Order=0)]
public SkyManager.ws.getotherRequestBody Body;

public getotherRequest() {
}

public getotherRequest(SkyManager.ws.getotherRequestBody Body) {
this.Body = Body;
}
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.Diagnostics.DebuggerStepThroughAttribute]
[System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
public class getotherRequestBody {

[System.Runtime.Serialization.DataMemberAttribute(Order=0)]
public int app;

[System.Runtime.Serialization.DataMemberAttribute(Order=1)]
public bool free;

public getotherRequestBody() {
}

public getotherRequestBody(int app, bool free) {
this.app = app;
this.free = free;
}
}

[System.Diagnostics.DebuggerStepThroughAttribute]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
public class getotherResponse {

[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Name="getotherResponse", Order=0)]
public SkyManager.ws.getotherResponseBody Body;

public getotherResponse() {
}

public getotherResponse(SkyManager.ws.getotherResponseBody Body) {
this.Body = Body;
}}

[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
[System.Diagnostics.DebuggerStepThroughAttribute]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
public class agetRequest {

[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Name="aget", Order=0)]
public SkyManager.ws.agetRequestBody Body;

public agetRequest() {
}

public agetRequest(SkyManager.ws.agetRequestBody Body) {
this.Body = Body;
}
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
[System.Diagnostics.DebuggerStepThroughAttribute]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
public class agetRequestBody {

[System.Runtime.Serialization.DataMemberAttribute(Name="cId", Order=0)]
public int ClientId;

[System.Runtime.Serialization.DataMemberAttribute(Name="ver", EmitDefaultValue=false, Order=1)]
public string Version;

public agetRequestBody() {
}

public agetRequestBody(int cId, string ver) {
this.ClientId = cId;
this.Version = ver;
}
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
[System.Diagnostics.DebuggerStepThroughAttribute]
public class agetResponseBody {

[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
public string agetResult;

[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
public string uri;

[System.Runtime.Serialization.DataMemberAttribute(Name="PP", Order=2)]
public bool IsPremium;

[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
public string sale;

[System.Runtime.Serialization.DataMemberAttribute(Name="ppID", EmitDefaultValue=false, Order=4)]
public string PurchaseId;

public agetResponseBody() {
}

public agetResponseBody(string agetResult, string uri, bool PP, string sale, string ppID) {
this.agetResult = agetResult;
this.uri = uri;
this.IsPremium = PP;
this.sale = sale;
this.PurchaseId = ppID;
}
}

[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute]
[System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
public class cilsahRequestBody {

[System.Runtime.Serialization.DataMemberAttribute(Name="ved", EmitDefaultValue=false, Order=0)]
public string DeviceId;

[System.Runtime.Serialization.DataMemberAttribute(Order=1)]
public int edoc;

public cilsahRequestBody() {
}

public cilsahRequestBody(string ved, int edoc) {
this.DeviceId = ved;
this.edoc = edoc;
}
}
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute]
public class adgetCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
private object[] results;
public adgetCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
base(exception, cancelled, userState) {
this.results = results;
}

public string Uri {
get {
this.RaiseExceptionIfNecessary();
return ((string)(this.results[0]));}}

public bool IsPremium {
get {
this.RaiseExceptionIfNecessary();
return ((bool)(this.results[1]));}}

public string Sale {
get {
this.RaiseExceptionIfNecessary();
return ((string)(this.results[2]));}}

public string PurchaseId {
get {
this.RaiseExceptionIfNecessary();
return ((string)(this.results[3]));}}

public byte[] Result {
get {
this.RaiseExceptionIfNecessary();
return ((byte[])(this.results[4]));}}
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute]
public class cilgerCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
private object[] results;
public cilgerCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
base(exception, cancelled, userState) {
this.results = results;
}

public bool Result {
get {
this.RaiseExceptionIfNecessary();
return ((bool)(this.results[0]));}}
}

}
