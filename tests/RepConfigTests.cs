using RepClient;
using Xunit;

public class RepConfigTests
{
    [Fact]
    public void RoundTrip()
    {
        var config = new RepConfig { HostName = " Host.Example ", MasterAddresses = "a:1, b:2;c:3" };
        var loaded = RepConfig.LoadFromXML(config.ToXml());
        Assert.Equal("host.example", loaded.HostName);
        Assert.Equal(3, loaded.GetMasterAddressesList().Count);
    }
}
