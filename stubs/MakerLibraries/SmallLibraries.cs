// Stand-ins for three small libraries of the maker, which no registry serves: IOLicence (licence
// identity and token kinds), EmbeddedHttpServer (listen addresses) and Comm (this machine's
// addresses). Only the members that the project calls.
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;

namespace IOLicence
{
    public class IOLicence
    {
        public string LicenceID = "";
    }

    /// <summary>Kinds of licence token, one a kind of client.</summary>
    public enum TokenKind
    {
        Caisse,
        Poste
    }
}

namespace EmbeddedHttpServer
{
    public static class ListenAddressDirective
    {
        /// <summary>An address ("0.0.0.0" and "::0" stand for any) or a host name, as addresses.</summary>
        public static IPAddress[] ResolveAddresses(string directive)
        {
            if (IPAddress.TryParse(directive, out IPAddress address))
                return new[] { address };
            return Dns.GetHostAddresses(directive);
        }
    }
}

namespace Comm
{
    public static class TALDABEXNetworks
    {
        /// <summary>True when ip is one of this machine's addresses.</summary>
        public static bool IsLocalMachine(string ip)
        {
            if (!IPAddress.TryParse(ip, out IPAddress address))
                return false;
            if (IPAddress.IsLoopback(address))
                return true;
            return NetworkInterface.GetAllNetworkInterfaces()
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .Any(u => u.Address.Equals(address));
        }
    }
}
