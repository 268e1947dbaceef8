/*
 * Web service calls keyed by url: setting brick options, calling a method by its internal name
 * with object arguments, and closing clients. The default proxy is also set here, with a bypass
 * list and user authentication options.
 */
using ZalroNor.APIDefinition.Impl.WebServices;
using System;

namespace ZalroNor.Webservices
{
    public interface IWebServiceApi
    {
        void SetWebServiceBrickOptions(string url, WebServiceBrickOptions options);

        Object CallWebServiceMethod(String url, String internName, Object[] args);

        void CloseWebServiceClients(String url);

        void ConfigureDefaultProxy(Uri proxyUri, bool byPassOnLocal, string[] bypassList
            , WebServiceUserAuthenticationOptions userAuthOptions);
    }
}
