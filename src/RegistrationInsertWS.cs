/*
 * Sends a product registration record to a remote SOAP web service, then returns the service's
 * result object along with a numeric error code. The constructor picks the endpoint from
 * application settings. Each call is then serialized by the SoapHttpClientProtocol base class,
 * with the AuthHeader held in AuthHeaderValue attached as a SOAP header. Callers either use
 * InsertRegistration synchronously or pair BeginInsertRegistration with EndInsertRegistration on
 * the same IAsyncResult.
 */
namespace LANDesk.ManagementSuite.Obvilix {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="RegistrationInsertWSSoap", Namespace="http://www.obvilix.com")]
    public class RegistrationInsertWS : System.Web.Services.Protocols.SoapHttpClientProtocol {
        /// <summary>
        /// Assign this before calling, because the SoapHeader attribute on InsertRegistration names
        /// this field as the header to send.
        /// </summary>
        public AuthHeader AuthHeaderValue;
        
        public RegistrationInsertWS() {
            string urlSetting = System.Configuration.ConfigurationManager.AppSettings["DeepFreezePlugin.RegistrationInsertWS"];
            // Only a missing setting key falls back to the built-in address; any value that is
            // present is used as the URL as is.
            if ((urlSetting != null)) {
                this.Url = urlSetting;
            }
            else {
                this.Url = "http://upd.veldero.com/RegistrationInsertWS.asmx";
            }
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.obvilix.com/InsertRegistration", RequestNamespace="http://www.obvilix.com", ResponseNamespace="http://www.obvilix.com", Use= System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public REGRESULT InsertRegistration(string talderenLogin, string licenseKey, string productNumber, string orgName, string techContactName, string numOfWorkStaions, string OS, string optional1, string optional2, string optional3, string optional4, string optional5, out int ErrorCode) {
            // The twelve strings are sent in this declared order as a wrapped document-literal
            // request. The reply array holds the return value at index 0 and the ErrorCode out
            // value at index 1.
            object[] results = this.Invoke("InsertRegistration", new object[] {
                        talderenLogin,
                        licenseKey,
                        productNumber,
                        orgName,
                        techContactName,
                        numOfWorkStaions,
                        OS,
                        optional1,
                        optional2,
                        optional3,
                        optional4,
                        optional5});
            ErrorCode = ((int)(results[1]));
            return ((REGRESULT)(results[0]));
        }
        
        public System.IAsyncResult BeginInsertRegistration(string talderenLogin, string licenseKey, string productNumber, string orgName, string techContactName, string numOfWorkStaions, string OS, string optional1, string optional2, string optional3, string optional4, string optional5, System.AsyncCallback callback, object asyncState) {
            // This call starts the same request without waiting. Pass the returned IAsyncResult to
            // EndInsertRegistration to collect the result and ErrorCode.
            return this.BeginInvoke("InsertRegistration", new object[] {
                        talderenLogin,
                        licenseKey,
                        productNumber,
                        orgName,
                        techContactName,
                        numOfWorkStaions,
                        OS,
                        optional1,
                        optional2,
                        optional3,
                        optional4,
                        optional5}, callback, asyncState);
        }
        
        public REGRESULT EndInsertRegistration(System.IAsyncResult asyncResult, out int ErrorCode) {
            // The reply uses the same two-element layout as the synchronous call.
            object[] results = this.EndInvoke(asyncResult);
            ErrorCode = ((int)(results[1]));
            return ((REGRESULT)(results[0]));
        }
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.obvilix.com")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.obvilix.com", IsNullable=false)]
    public class AuthHeader : System.Web.Services.Protocols.SoapHeader {
        
        public string AuthName;
        
        public string AuthKey;
        
        /// <summary>
        /// This field collects XML attributes on the header element that match no field, so they
        /// are not lost during deserialization.
        /// </summary>
        [System.Xml.Serialization.XmlAnyAttributeAttribute()]
        public System.Xml.XmlAttribute[] AnyAttr;
    }
}
