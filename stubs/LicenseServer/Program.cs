// Stand-in for the licence server that 012 Check (ActivateSerial, DeactivateSerial,
// CheckAllActivations) posts its activation requests to. It refuses every request: the answer
// carries a non-zero <status>, so no licence is activated, deactivated or confirmed by it.
// Usage: Fentevo.Stubs.LicenseServer [prefix]   (default http://127.0.0.1:9091/); point the
// "LicenseServerUrl" setting at <prefix>codeksserialgen/licenses/.
using System.Net;
using System.Text;

string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:9091/";
using HttpListener listener = new HttpListener();
listener.Prefixes.Add(prefix);
listener.Start();
Console.WriteLine("Licence-server stand-in refusing every request on " + prefix);

while (true)
{
    HttpListenerContext context = await listener.GetContextAsync();
    using (StreamReader reader = new StreamReader(context.Request.InputStream))
        Console.WriteLine(context.Request.HttpMethod + " " + context.Request.Url + " " + await reader.ReadToEndAsync());

    byte[] answer = Encoding.UTF8.GetBytes("<activation_licenses_response><status>1</status><message>Error: refused by the licence-server stand-in</message></activation_licenses_response>");
    context.Response.ContentType = "text/xml; charset=utf-8";
    context.Response.ContentLength64 = answer.Length;
    await context.Response.OutputStream.WriteAsync(answer);
    context.Response.Close();
}
