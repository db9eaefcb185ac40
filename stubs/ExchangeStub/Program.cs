// The stand-in for the exchanges' servers: an https server for every exchange host, reached through
// a CONNECT proxy, with certificates signed by a CA that it makes at start.
// Usage: ExchangeStub <ca.pem path>. It writes the proxy port to "<path>.port", then the CA to
// <path> as the signal that it is ready.
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Server.Kestrel.Core;

// Each host name gets its own certificate signed by this CA, so a client must trust the PEM
// written below; real exchange hosts present publicly trusted certificates instead.
var caKey = ECDsa.Create(ECCurve.NamedCurves.nistP256);
var caRequest = new CertificateRequest("CN=Exchange stand-in CA", caKey, HashAlgorithmName.SHA256);
caRequest.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
caRequest.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign | X509KeyUsageFlags.CrlSign, true));
caRequest.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(caRequest.PublicKey, false));
var ca = caRequest.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
var hostCertificates = new ConcurrentDictionary<string, X509Certificate2>();

X509Certificate2 HostCertificate(string host)
{
    var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
    var request = new CertificateRequest("CN=" + host, key, HashAlgorithmName.SHA256);
    var names = new SubjectAlternativeNameBuilder();
    names.AddDnsName(host);
    request.CertificateExtensions.Add(names.Build());
    request.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, false));
    request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
    request.CertificateExtensions.Add(X509AuthorityKeyIdentifierExtension.CreateFromCertificate(ca, true, false));
    var serial = BitConverter.GetBytes(DateTime.UtcNow.Ticks ^ host.GetHashCode());
    using var signed = request.Create(ca, DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(30), serial);
    using var withKey = signed.CopyWithPrivateKey(key);
    return X509CertificateLoader.LoadPkcs12(withKey.Export(X509ContentType.Pkcs12), null);
}

var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.WebHost.ConfigureKestrel(kestrel => kestrel.Listen(IPAddress.Loopback, 0, listen =>
{
    listen.Protocols = HttpProtocols.Http1;
    listen.UseHttps(https => https.ServerCertificateSelector =
        (connection, name) => hostCertificates.GetOrAdd(name ?? "localhost", HostCertificate));
}));
var app = builder.Build();
ExchangeStub.Accounts.Load(Path.Combine(AppContext.BaseDirectory, "accounts.json"));
foreach (var type in Assembly.GetExecutingAssembly().GetTypes().Where(t => t.Namespace == "ExchangeStub.Exchanges"))
    type.GetMethod("Map", BindingFlags.Public | BindingFlags.Static)?.Invoke(null, new object[] { app });
await app.StartAsync();

var httpsPort = new Uri(app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First()).Port;
var proxy = new TcpListener(IPAddress.Loopback, 0);
proxy.Start();
File.WriteAllText(args[0] + ".port", ((IPEndPoint)proxy.LocalEndpoint).Port.ToString());
File.WriteAllText(args[0], ca.ExportCertificatePem());

var stopping = app.Lifetime.ApplicationStopping;
while (!stopping.IsCancellationRequested)
{
    try
    {
        var client = await proxy.AcceptTcpClientAsync(stopping);
        _ = Task.Run(() => Tunnel(client));
    }
    catch (OperationCanceledException)
    {
    }
}
await app.StopAsync();

// Reads "CONNECT host:443 ...", answers 200 and pipes the bytes both ways to the https port.
async Task Tunnel(TcpClient client)
{
    using (client)
    {
        var stream = client.GetStream();
        var head = new StringBuilder();
        var one = new byte[1];
        while (!head.ToString().EndsWith("\r\n\r\n") && await stream.ReadAsync(one) == 1)
            head.Append((char)one[0]);
        if (!head.ToString().StartsWith("CONNECT ")) return;
        using var server = new TcpClient();
        await server.ConnectAsync(IPAddress.Loopback, httpsPort);
        await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n"));
        var upstream = server.GetStream();
        await Task.WhenAny(stream.CopyToAsync(upstream), upstream.CopyToAsync(stream));
    }
}
