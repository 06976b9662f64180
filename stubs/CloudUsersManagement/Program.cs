// Stand-in for the cloud user-management service that DbMaintenanceConsole --CloudUserRegistration
// registers with (see CloudUsersManagementStandIn.cs): it writes the confirmation code it would mail
// to the console and, once that code is typed at the tool's prompt, hands out an MQTT account.
// Usage: Fentevo.Stubs.CloudUsersManagement [prefix]   (default http://127.0.0.1:9092/); point the
// "MqttUserManagementUrl" setting at the prefix.
using Fentevo.Stubs.CloudUsersManagement;

string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:9092/";
using CloudUsersManagementStandIn standIn = new CloudUsersManagementStandIn(prefix);
Console.WriteLine("Cloud user-management stand-in on " + prefix + ", MQTT client id " + standIn.MqttClientId + ", username " + standIn.MqttUsername);
await Task.Delay(Timeout.Infinite);
