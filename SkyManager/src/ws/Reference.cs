/*
 * The client side of a SOAP 1.1 service over HTTP: the message and data contracts fix how each
 * request and reply body is laid out, and appSoapClient sends them. Its constructor reads the
 * endpoint address from ServiceReferences.ClientConfig beside the program. Each ...Async method
 * packs its arguments into an object array, starts the call with the channel's Begin method, and
 * turns the End reply into a results array. It then raises the matching ...Completed event with
 * those results or the error. The methods return at once, and results reach the caller only
 * through these events.
 */
using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Xml.Linq;

namespace SkyManager.ws
{
    /// <summary>
    /// Unwrapped: the Body member's element, agetResponse in the tempuri namespace, is itself the
    /// SOAP body's child, with no wrapper element around it.
    /// </summary>
    [MessageContract(IsWrapped = false)]
    public class agetResponse
    {
        [MessageBodyMember(Namespace = "http://tempuri.org/", Name = "agetResponse", Order = 0)]
        public agetResponseBody Body;
    }

    [MessageContract(IsWrapped = false)]
    public class cilsahRequest
    {
        [MessageBodyMember(Namespace = "http://tempuri.org/", Name = "cilsah", Order = 0)]
        public cilsahRequestBody Body;
    }

    [MessageContract(IsWrapped = false)]
    public class surveyRequest
    {
        [MessageBodyMember(Namespace = "http://tempuri.org/", Name = "survey", Order = 0)]
        public surveyRequestBody Body;
    }

    /// <summary>
    /// This type has no members, so the survey request goes out as an empty survey element.
    /// </summary>
    [System.Runtime.Serialization.DataContract(Namespace = "http://tempuri.org/")]
    public class surveyRequestBody { }

    [System.Runtime.Serialization.DataContract(Namespace = "http://tempuri.org/")]
    public class surveyResponseBody
    {
        [System.Runtime.Serialization.DataMember(Order = 0)]
        public bool surveyResult;
    }

    [System.Runtime.Serialization.DataContract(Namespace = "http://tempuri.org/")]
    public class cilgerResponseBody
    {
        [System.Runtime.Serialization.DataMember(Order = 0)]
        public bool cilgerResult;
    }

    [System.Runtime.Serialization.DataContract(Namespace = "http://tempuri.org/")]
    public class getotherResponseBody
    {
        /// <summary>
        /// EmitDefaultValue false leaves a null list out of the XML instead of writing a nil
        /// element. A reply that has no getotherResult element gives null here.
        /// </summary>
        [System.Runtime.Serialization.DataMember(EmitDefaultValue = false, Order = 0)]
        public ArrayOfString getotherResult;
    }

    /// <summary>
    /// The app service's client. Its address is the endpoint of ServiceReferences.ClientConfig;
    /// each call's completion is raised on the thread that started it.
    /// </summary>
    public class appSoapClient : ClientBase<appSoap>
    {
        public event EventHandler<getotherCompletedEventArgs> getotherCompleted;
        public event EventHandler<cilgerCompletedEventArgs> cilgerCompleted;
        public event EventHandler<adgetCompletedEventArgs> adgetCompleted;

        /// <summary>
        /// Both limits are int.MaxValue because the binding's default of 65,536 bytes would reject
        /// any larger reply.
        /// </summary>
        public appSoapClient() : base(new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue, MaxBufferSize = int.MaxValue }, ConfiguredAddress()) { }

        /// <summary>
        /// The file is read again for every new client. First throws InvalidOperationException when
        /// no endpoint element names the contract ws.appSoap, and Load throws when the file is
        /// missing from the base directory.
        /// </summary>
        static EndpointAddress ConfiguredAddress()
        {
            var config = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "ServiceReferences.ClientConfig"));
            return new EndpointAddress((string)config.Descendants("endpoint").First(e => (string)e.Attribute("contract") == "ws.appSoap").Attribute("address"));
        }

        public void getotherAsync(int app, bool free)
        {
            // The end delegate's array becomes e.Results, in the same order. userState is null, so
            // the handlers of overlapping calls can't tell them apart. With no handler subscribed,
            // both the result and any error are dropped.
            InvokeAsync((args, callback, state) => Channel.Begingetother(new getotherRequest(new getotherRequestBody((int)args[0], (bool)args[1])), callback, state),
                new object[] { app, free },
                result => new object[] { Channel.Endgetother(result).Body.getotherResult },
                state => { var e = (InvokeAsyncCompletedEventArgs)state; if (getotherCompleted != null) getotherCompleted(this, new getotherCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState)); },
                null);
        }

        public void cilgerAsync(string ved, int edoc, string sign)
        {
            InvokeAsync((args, callback, state) => Channel.Begincilger(new cilgerRequest(new cilgerRequestBody((string)args[0], (int)args[1], (string)args[2])), callback, state),
                new object[] { ved, edoc, sign },
                result => new object[] { Channel.Endcilger(result).Body.cilgerResult },
                state => { var e = (InvokeAsyncCompletedEventArgs)state; if (cilgerCompleted != null) cilgerCompleted(this, new cilgerCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState)); },
                null);
        }

        public void adgetAsync(int cId, int size, string ver)
        {
            // Five results, in this order: uri, IsPremium, sale, PurchaseId, then adgetResult.
            // adgetCompletedEventArgs receives them in this order, so each position carries its
            // meaning.
            InvokeAsync((args, callback, state) => Channel.Beginadget(new adgetRequest(new adgetRequestBody((int)args[0], (int)args[1], (string)args[2])), callback, state),
                new object[] { cId, size, ver },
                result => { var b = Channel.Endadget(result).Body; return new object[] { b.uri, b.IsPremium, b.sale, b.PurchaseId, b.adgetResult }; },
                state => { var e = (InvokeAsyncCompletedEventArgs)state; if (adgetCompleted != null) adgetCompleted(this, new adgetCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState)); },
                null);
        }
    }
}
