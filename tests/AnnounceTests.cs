/*
 * Checks Announce, a host-and-port record: how its sender address is resolved, how two records are
 * compared, how Update merges another record into this one, how GetHostsList builds a comma list
 * of host:port entries, and that ToXml output loads back through LoadFromXML. Update and
 * GetHostsList depend on what the constructor worked out (resolved sender, loopback and IPv6
 * flags), so each record is built with the constructor before those calls.
 */
using RepClient;
using Xunit;

public class AnnounceTests
{
    [Fact]
    public void SenderIsTheResolvedAddress()
    {
        var announce = new Announce("localhost", 3000);
        // A name that resolves gives its address as SenderIP; a name that does not resolve, like
        // the .invalid host below, keeps the name itself.
        Assert.Equal("127.0.0.1", announce.SenderIP);
        Assert.True(announce.IsLoopback);
        Assert.False(announce.SentInIPv6);
        var v6 = new Announce("::1", 3000);
        Assert.True(v6.SentInIPv6);
        Assert.Equal("unresolvable.invalid", new Announce("unresolvable.invalid", 1).SenderIP);
    }

    [Fact]
    public void SameHostUpdateAndText()
    {
        var announce = new Announce("203.0.113.5", 3000);
        // IsSameHost trims the other record's Hostname before comparing and needs the port to
        // match too; null compares as different instead of throwing.
        Assert.True(announce.IsSameHost(new Announce { Hostname = " 203.0.113.5 ", Port = 3000 }));
        Assert.False(announce.IsSameHost(new Announce { Hostname = "203.0.113.5", Port = 3001 }));
        Assert.False(announce.IsSameHost(null));
        Assert.Equal("203.0.113.5:3000", announce.ToString());

        var other = new Announce("198.51.100.7", 3001) { Alias = "parent", LicenceName = "L", ServiceIPs = "198.51.100.8" };
        // After Update, ToString shows the alias when one is set, while URLToString still gives
        // host:port; ServiceIPs is also taken from the other record.
        announce.Update(other);
        Assert.Equal("parent", announce.ToString());
        Assert.Equal("198.51.100.7:3001", announce.URLToString());
        Assert.Equal("198.51.100.8", announce.ServiceIPs);

        // An announce that came over IPv6 changes neither the name nor the addresses.
        announce.Update(new Announce("::1", 3002) { Alias = "" });
        // The port and the empty Alias are still taken over, so ToString falls back from the alias
        // to host:port with the new port, 3001 becoming 3002.
        Assert.Equal("198.51.100.7:3002", announce.ToString());
        Assert.Equal("198.51.100.7", announce.SenderIP);

        // Nor does any announce when this one is loopback.
        var loop = new Announce("127.0.0.1", 3000);
        loop.Update(other);
        // The loopback record keeps its own host name but still takes the alias from the other
        // record.
        Assert.Equal("127.0.0.1", loop.Hostname);
        Assert.Equal("parent", loop.ToString());
    }

    [Fact]
    public void HostsListFromServiceAddresses()
    {
        var remote = new Announce("203.0.113.5", 3000) { ServiceIPs = "127.0.0.1, fd00::9;198.51.100.7  198.51.100.7 0.0.0.0" };
        // Loopback and wildcard service addresses are dropped, the duplicate is merged, the sender
        // is added, IPv6 entries are bracketed, and each entry gets the record's port; the result
        // here lists them in ascending text order.
        Assert.Equal("198.51.100.7:3000,203.0.113.5:3000,[fd00::9]:3000", remote.GetHostsList());
        remote.ServiceIPs = "";
        // With no service addresses the list holds only the sender.
        Assert.Equal("203.0.113.5:3000", remote.GetHostsList());

        var local = new Announce("127.0.0.1", 3000) { ServiceIPs = "localhost,127.0.0.1" };
        // For a loopback record the local names collapse into one loopback entry, and after Update
        // the port follows the new record.
        Assert.Equal("127.0.0.1:3000", local.GetHostsList());
        local.Update(new Announce("127.0.0.1", 3001));
        Assert.Equal("127.0.0.1:3001", local.GetHostsList());

        // A wildcard stands for a sender name that does not resolve: it goes last.
        var unresolved = new Announce("unresolvable.invalid", 3000) { ServiceIPs = "0.0.0.0 198.51.100.7" };
        Assert.Equal("198.51.100.7:3000,unresolvable.invalid:3000", unresolved.GetHostsList());
    }

    [Fact]
    public void XmlRoundTrip()
    {
        var announce = new Announce("203.0.113.5", 3000) { Alias = "a", LicenceID = "id", ServiceIPs = "198.51.100.7" };
        // The round trip keeps alias, licence id, port and service addresses, and the loaded
        // record still matches the original by IsSameHost.
        var loaded = Announce.LoadFromXML(announce.ToXml());
        Assert.Equal("a", loaded.Alias);
        Assert.Equal("id", loaded.LicenceID);
        Assert.Equal(3000, loaded.Port);
        Assert.Equal("198.51.100.7", loaded.ServiceIPs);
        Assert.True(loaded.IsSameHost(announce));
    }
}
