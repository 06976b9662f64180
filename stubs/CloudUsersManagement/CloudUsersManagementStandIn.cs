using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Xml;
using Fentevo.Cloud.CloudUsersManagement.DTO;
using Fentevo.FentevoLib.Utils;

namespace Fentevo.Stubs.CloudUsersManagement;

/// <summary>
/// Stand-in for the cloud user-management service (outside, not rebuilt): an HTTP listener on loopback
/// answering the three calls a registration makes. It hands out its public key, decrypts the
/// registration with its private key and issues a request id, then checks the request id and the
/// code it "mailed" (written to the console) and sends the MQTT account back encrypted with the
/// registering server's public key.
/// </summary>
public sealed class CloudUsersManagementStandIn : IDisposable
{
    readonly HttpListener listener = new();
    readonly RSAHelper key = new();
    readonly Task serving;
    string requestId;

    public string Url { get; }
    public string ConfirmationCode { get; } = Random.Shared.Next(100000, 1000000).ToString();
    public string MqttClientId { get; } = "client-" + Guid.NewGuid().ToString("N")[..12];
    public string MqttUsername { get; } = "user-" + Guid.NewGuid().ToString("N")[..8];
    public CloudUserDTO RegisteredUser { get; private set; }

    /// <summary>Listens on the URL prefix given, or without one on a free loopback port.</summary>
    public CloudUsersManagementStandIn(string url = null)
    {
        // the clients import the public half under this name, and the encrypted key names it
        key.ImportPublicKeyFromPem(key.ExportPrivateToPem(), "CloudUsersManagement");
        if (url == null)
        {
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            url = $"http://127.0.0.1:{((IPEndPoint)port.LocalEndpoint).Port}/";
            port.Stop();
        }
        Url = url;
        listener.Prefixes.Add(Url);
        listener.Start();
        serving = Task.Run(Serve);
    }

    void Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = listener.GetContext(); } catch (HttpListenerException) { return; } catch (ObjectDisposedException) { return; }
            string body = new StreamReader(context.Request.InputStream).ReadToEnd();
            string reply = null;
            try
            {
                reply = context.Request.Url!.AbsolutePath switch
                {
                    "/api/CloudUser/GetPublicKey" => JsonSerializer.Serialize(new { Status = 0, PublicKey = key.ExportPublicToPem() }),
                    "/api/CloudUser/Register" => Register(body),
                    "/api/CloudUser/ConfirmRegistration" => Confirm(body),
                    _ => null
                };
                context.Response.StatusCode = reply == null ? 404 : 200;
            }
            catch (Exception ex) when (ex is FormatException or JsonException or XmlException or System.Security.Cryptography.CryptographicException)
            {
                context.Response.StatusCode = 400;
            }
            byte[] data = Encoding.UTF8.GetBytes(reply ?? "");
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(data);
            context.Response.Close();
        }
    }

    string Register(string body)
    {
        // JSON envelope > base64 > XML whose Message element is encrypted > base64 > JSON user
        var envelope = JsonSerializer.Deserialize<CloudMessageEnvelope>(body);
        var doc = new XmlDocument();
        doc.LoadXml(Encoding.UTF8.GetString(Convert.FromBase64String(envelope.Message)));
        key.DecryptXmlElement(doc);
        string user = Encoding.UTF8.GetString(Convert.FromBase64String(doc.SelectSingleNode("//CloudMessageEnvelope/Message").InnerText));
        RegisteredUser = JsonSerializer.Deserialize<CloudUserDTO>(user);
        requestId = Guid.NewGuid().ToString();
        Console.WriteLine($"Registration of {RegisteredUser.FirstName} {RegisteredUser.LastName} <{RegisteredUser.Email}>: confirmation code {ConfirmationCode}");
        return JsonSerializer.Serialize(new UserRegistrationRequestResult(Responses.Success, requestId));
    }

    string Confirm(string body)
    {
        var request = key.DecryptFromString<ConfirmationRequest>(body);
        var result = request.ConfirmationId == requestId && request.ConfirmationCode == ConfirmationCode
            ? new UserConfirmationResult(Responses.Success, "Registered", new CloudUserDTO
            {
                FirstName = RegisteredUser.FirstName,
                LastName = RegisteredUser.LastName,
                Email = RegisteredUser.Email,
                MqttClientId = MqttClientId,
                Username = MqttUsername,
                Password = Guid.NewGuid().ToString("N")
            })
            : new UserConfirmationResult(Responses.WrongConfirmationCode, "Wrong confirmation code");
        var usersKey = new RSAHelper();
        usersKey.ImportPublicKeyFromPem(RegisteredUser.PublicKey, RegisteredUser.PublicKeyName);
        return usersKey.EncryptToCloudMessageString(result);
    }

    public void Dispose()
    {
        listener.Close();
        serving.Wait(5000);
    }
}
