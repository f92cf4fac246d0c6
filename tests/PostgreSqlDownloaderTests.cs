/*
 * Checks that PostgreSqlDownloader chooses its download address by the machine's bitness and
 * fetches the matching setup through the system proxy. The local service serves a folder holding a
 * 64-bit and a 32-bit setup and runs a tunnel that acts as the proxy and answers for the setup
 * host with the test certificate. The proxy, the certificate callback and the environment variable
 * are process-wide, so all three are reset in finally.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using RepClient.Utilitaires;
using Xunit;

public class PostgreSqlDownloaderTests
{
    [Fact]
    public void SetupForThisMachineComesThroughTheProxySetting()
    {
        // The get64bits query value is 1 on a 64-bit system and 0 otherwise; the same flag decides
        // which setup file should arrive.
        string bits = Environment.Is64BitOperatingSystem ? "1" : "0";
        Assert.Equal("https://setupfiles.example/sgbdm.php?get64bits=" + bits, PostgreSqlDownloader.GetDownloadUrl());

        var folder = Helpers.NewFolder();
        Directory.CreateDirectory(Path.Combine(folder, "sgbdm", "64"));
        Directory.CreateDirectory(Path.Combine(folder, "sgbdm", "32"));
        File.WriteAllText(Path.Combine(folder, "sgbdm", "64", "setup-x64.exe"), "64 bits");
        File.WriteAllText(Path.Combine(folder, "sgbdm", "32", "setup-x86.exe"), "32 bits");
        int port = Helpers.FreePort(), tunnel = Helpers.FreePort();
        var before = WebRequest.DefaultWebProxy;
        var service = Helpers.StartService(port, folder);
        // The setup server's certificate, made for these tests (openssl req -x509, CN=setupfiles.example):
        // its own root, trusted here alone.
        var certificate = new X509Certificate2(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "setupfiles.example.pfx"), "");
        service.StartTunnel(tunnel, certificate);
        // A certificate is accepted only when chain errors are its sole errors and its hash equals
        // the test certificate's, so name mismatches and other errors are still refused.
        ServicePointManager.ServerCertificateValidationCallback = (sender, presented, chain, errors) =>
            (errors & ~SslPolicyErrors.RemoteCertificateChainErrors) == 0 && presented.GetCertHashString() == certificate.GetCertHashString();
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + tunnel);
        try
        {
            // The system proxy is read after http_proxy is set, so the download is expected to go
            // through the tunnel port.
            WebRequest.DefaultWebProxy = WebRequest.GetSystemWebProxy();
            var outFolder = Helpers.NewFolder();
            // The setup is saved in the given folder under its server file name, and the full path
            // is returned.
            var setup = PostgreSqlDownloader.DownloadLastPostgreSqlSetup(null, outFolder);
            string name = bits == "1" ? "setup-x64.exe" : "setup-x86.exe";
            Assert.Equal(Path.Combine(outFolder, name), setup);
            Assert.Equal(bits == "1" ? "64 bits" : "32 bits", File.ReadAllText(setup));
        }
        finally
        {
            Environment.SetEnvironmentVariable("http_proxy", null);
            ServicePointManager.ServerCertificateValidationCallback = null;
            WebRequest.DefaultWebProxy = before;
            service.Dispose();
        }
    }
}
