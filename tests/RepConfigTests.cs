/*
 * Checks RepConfig: host names are trimmed and lower-cased after an XML round trip, the master
 * address list is split and extended with the fallback masters, listen addresses are resolved,
 * change events fire, and RepConfigsCollection deletes and sanitises its services. The assembly
 * attribute turns off parallel runs for the whole test assembly, since tests swap process-wide
 * state such as the application logger and the web proxy.
 */
using System.Linq;
using NetworkLayer.Utilitaires;
using RepClient;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RepConfigTests
{
    [Fact]
    public void SavedConfigLoadsBackSanitised()
    {
        var config = new RepConfig { HostName = " Rep.Example ", ListenPort = 3100, MasterAddresses = "m1:3000", IsMasterRep = true };
        config.FallBackMasterRep = VNWURL.FromString("http://fb:3001/x");
        var loaded = RepConfig.LoadFromXML(config.ToXml());
        // After the round trip the host name is trimmed and lower-cased, so ServiceId and the text
        // forms below are all built from the cleaned name.
        Assert.Equal("rep.example", loaded.HostName);
        Assert.Equal(3100, loaded.ListenPort);
        Assert.True(loaded.IsMasterRep);
        Assert.Equal("http://fb:3001/x", loaded.FallBackMasterRep.ToString());
        Assert.Equal("rep.example:3100", loaded.ServiceId);
        Assert.Equal("rep.example:3100", loaded.ToString());
        // ToString with a character puts that character between host and port instead of a colon.
        Assert.Equal("rep.example|3100", loaded.ToString('|'));
        Assert.Equal("rep.example:3100", loaded.Name());
        // Malformed XML gives null instead of an exception.
        Assert.Null(RepConfig.LoadFromXML("<RepConfig"));
    }

    [Fact]
    public void MasterAddressesSplitAndFallbacks()
    {
        // Commas, semicolons and runs of spaces all separate entries; a bracketed IPv6 entry keeps
        // its brackets in text form.
        var config = new RepConfig { MasterAddresses = "a:1, b:2;c:3  [::1]:4" };
        config.FallBackMasterRep = VNWURL.FromString("https://fb:5");
        config.LocalFallBackMasterRep = VNWURL.FromString("https://lfb:6");
        var masters = config.GetMasterAddressesList();
        // The fallback master and then the local fallback are appended after the listed ones, six
        // entries in all.
        Assert.Equal(new[] { "a:1", "b:2", "c:3", "[::1]:4", "fb:5", "lfb:6" }, masters.Select(m => m.ToString(false)));
        // Every entry in the list reports its Protocol as the text null, even those copied from
        // https fallbacks, while the configured fallback itself keeps https.
        Assert.All(masters, m => Assert.Equal("null", m.Protocol));
        Assert.Equal("https", config.FallBackMasterRep.Protocol);
        Assert.Equal("::1", masters[3].Host);
        // Joining puts a comma and a space between entries and leaves out the empty VNWURL
        // appended at the end.
        Assert.Equal("a:1, b:2, c:3, [::1]:4, fb:5, lfb:6", RepConfig.IntoMasterAddressesString(masters.Concat(new[] { new VNWURL() })));
        // Without fallbacks only the listed masters come back.
        Assert.Equal(new[] { "a:1" }, new RepConfig { MasterAddresses = "a:1" }.GetMasterAddressesList().Select(m => m.ToString(false)));
    }

    [Fact]
    public void ListenAddressesResolvedWithoutDuplicates()
    {
        // With no ListenAddress set, the listen addresses are the IPv4 and IPv6 wildcards.
        Assert.Equal(new[] { "0.0.0.0", "::" }, new RepConfig().GetListenAdresses().Select(a => a.ToString()));
        var config = new RepConfig { ListenAddress = "127.0.0.1, localhost;127.0.0.1" };
        Assert.Contains("127.0.0.1", config.GetListenAdresses().Select(a => a.ToString()));
        // Repeated entries, including a name that resolves to an address already listed, appear
        // only once.
        Assert.Equal(config.GetListenAdresses().Length, config.GetListenAdresses().Select(a => a.ToString()).Distinct().Count());
    }

    [Fact]
    public void ChangesRaiseTheirEvents()
    {
        var config = new RepConfig();
        var old = new RepRemoteConfig();
        RepConfig local = null, remote = null;
        RepRemoteConfig seenOld = null;
        // This call happens before any handler is attached, so raising the event with no
        // subscribers must not throw.
        config.ApplyLocalChanges();
        config.LocalConfigChange += c => local = c;
        config.RemoteConfigChange += (c, o, db) => { remote = c; seenOld = o; };
        config.ApplyLocalChanges();
        // The remote handler receives the config and the old remote config passed here; the null
        // first argument is accepted.
        config.ApplyRemoteChanges(null, old);
        Assert.Same(config, local);
        Assert.Same(config, remote);
        Assert.Same(old, seenOld);
    }

    [Fact]
    public void CollectionDeletesAndSanitisesServices()
    {
        var collection = new RepConfigsCollection();
        var kept = new RepConfig { HostName = " KEPT " };
        var gone = new RepConfig { HostName = "gone" };
        collection.RepServices.AddRange(new[] { kept, gone });
        // DeleteService reports whether the service was in the list, so deleting the same one
        // again returns false.
        Assert.True(collection.DeleteService(gone));
        Assert.False(collection.DeleteService(gone));
        var loaded = RepConfigsCollection.LoadFromXML(collection.ToXml());
        Assert.Equal("kept", loaded.RepServices.Single().HostName);
    }
}
