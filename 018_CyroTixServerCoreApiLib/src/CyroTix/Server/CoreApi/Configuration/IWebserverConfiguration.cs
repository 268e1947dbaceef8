/*
 * Declares web server settings: global switches plus a list of prefixes. Each prefix has its own
 * default page, websocket port, certificate thumbprint and redirect. UseSsl is read-only, so
 * callers cannot set it directly.
 */
namespace CyroTix.Server.CoreApi.Configuration {
    public interface IWebserverConfiguration {
        bool WebclientEnabled { get; set; }

        bool CsrfProtectionEnabled { get; set; }

        bool HSTSPreload { get; set; }

        bool TestInterfacesEnabled { get; set; }

        IWebserverPrefixConfiguration[] PrefixList { get; set; }
    }

    public interface IWebserverPrefixConfiguration {
        bool PrefixEnabled { get; set; }
        string Prefix { get; set; }
        string DefaultPage { get; set; }
        bool WebsocketsEnabled { get; set; }
        int WebsocketsPort { get; set; }
        string CertificateThumbprint { get; set; }
        string UnauthenticatedRedirect { get; set; }

        bool UseSsl { get; }

        bool RedirectMode { get; set; }
    }
}
