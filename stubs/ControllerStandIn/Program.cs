// Starts the controller stand-in as a program for the tools that talk to a controller line (DrameLio,
// the server): Fentevo.Stubs.ControllerStandIn [port] [address[:model]]...   The default is port 100
// on 127.0.0.1 (the port of the line DrameLio creates on its first start) and one controller at
// address 1 of model FOC1; each model is written into its controller's application record, where
// the controller search reads it. Every memory write is printed, and the count of status and events
// requests (the line's poll) as it grows.
using System.Net;
using System.Text;

int port = args.Length > 0 ? int.Parse(args[0]) : 100;
string[][] controllers = (args.Length > 1 ? args[1..] : new[] { "1:FOC1" }).Select(a => a.Split(':')).ToArray();
using var device = new ControllerStandIn.ControllerStandIn(new IPEndPoint(IPAddress.Loopback, port), controllers.Select(c => byte.Parse(c[0])).ToArray());
foreach (string[] controller in controllers.Where(c => c.Length > 1))
    Encoding.ASCII.GetBytes(controller[1]).CopyTo(device.Memory(byte.Parse(controller[0])), 163856 + 16);
device.Written += (address, at, length) => Console.WriteLine("controller " + address + ": " + length + " bytes written at " + at);
Console.WriteLine("Controller stand-in on 127.0.0.1:" + port + ", controllers " + string.Join(", ", controllers.Select(c => string.Join(":", c))));
for (int polls = 0; ; await Task.Delay(5000))
    if (device.StatusRequests != polls)
        Console.WriteLine("status and events requests: " + (polls = device.StatusRequests));
