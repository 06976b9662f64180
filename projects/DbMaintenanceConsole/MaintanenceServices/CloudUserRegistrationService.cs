/*
 * Registers this installation with the cloud service through an interactive console flow. It first
 * warns before replacing an existing MQTT setup, then collects the five registration values from
 * command-line flags or prompts and sends a registration request. After that it asks for the
 * mailed confirmation code and sends it. Both network calls block on their tasks, so each step
 * finishes before the next prompt appears. Results are reported only on the console, and a failed
 * registration request ends the flow without asking for a code.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Services.Cloud;
using Fentevo.Cloud.CloudUsersManagement.DTO;
using Fentevo.Domain.Cloud.SettingsListeners;
using Fentevo.FentevoLib.Logger;
using Spectre.Console;

namespace Fentevo.Tools.DbMaintenanceConsole.MaintanenceServices
{
    internal class CloudUserRegistrationService : IDbMaintenanceService
    {
        IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(CloudUserRegistrationService));

        /// <summary>
        /// Execute sets this field before any GetParameterValue call. GetParameterValue searches it
        /// with Array.FindIndex, which throws on a null array.
        /// </summary>
        private string[] _args;


        /// <summary>
        /// Each member's name with two leading dashes is the command-line flag that
        /// GetParameterValue reads, e.g. SystemName matches --SystemName, so renaming a member
        /// changes the flag.
        /// </summary>
        internal enum CloudUserRegistrationParameters
        {
            Firstname,
            Lastname,
            Email,
            Comment,
            SystemName
        }

        public DbMaintenanceCommands GetProcessingCommandType()
        {
            return DbMaintenanceCommands.CloudUserRegistration;
        }

        public void Execute(string[] args)
        {
            log.LogMessage(Message.Unspecified, "IN");

            _args = args;

            Console.WriteLine();
            Console.WriteLine("Starting Fentevo cloud user registration");

            // A non-empty MQTT client id in settings is taken to mean a cloud setup already
            // exists. When the id is empty or absent, no confirmation is asked.
            string mqttClientId = SettingsRepository.GetValue(CloudSettingsConstants.MqttClientId, string.Empty);

            if (!string.IsNullOrEmpty(mqttClientId))
            {
                AnsiConsole.MarkupLine("[yellow]Mqtt is already configured, if you proceed, current configuration will be replaced with new paramaters.[/]");

                // The yes/no prompt is shown as y/n. Pressing Enter accepts the default, true, so
                // the replacement goes ahead.
                var selectedOption = AnsiConsole.Prompt(
                    new TextPrompt<bool>("Proceed and replace current configuration?")
                        .AddChoice(true)
                        .AddChoice(false)
                        .DefaultValue(true)
                        .WithConverter(choice => choice ? "y" : "n"));

                // Declining waits for a key and returns before any parameter is read or anything
                // is sent.
                if (!selectedOption)
                {
                    AnsiConsole.MarkupLine("[red]Selected Proceed and replace current configuration[/]");
                    AnsiConsole.MarkupLine("Cloud registration canceled, press any key...");
                    Console.ReadKey();
                    return;
                }

                AnsiConsole.MarkupLine("[yellow]Selected Proceed and replace current configuration[/]");
            }

            Console.WriteLine("Checking parameters...");

            string firstName = GetParameterValue(CloudUserRegistrationParameters.Firstname, "Pleasse enter firstname"); ;
            string lastName = GetParameterValue(CloudUserRegistrationParameters.Lastname, "Pleasse enter lastname");
            string email = GetParameterValue(CloudUserRegistrationParameters.Email, "Please enter email address");
            string comment = GetParameterValue(CloudUserRegistrationParameters.Comment, "Please enter description of this client (ie: Smart Hub at office)");
            string systemName = GetParameterValue(CloudUserRegistrationParameters.SystemName, "Please enter system name (ie: Fentevo d.o.o.)");

            var rm = new CloudRegistrationManager();

            // SystemName is not part of the DTO and is passed as a separate argument to the
            // request. The public key and its name come from the server RSA key held by
            // CodeksConfigManager.
            var user = new CloudUserDTO() { 
                FirstName = firstName,
                LastName = lastName,
                Email = email,
                Comment = comment,
                PublicKey = CodeksConfigManager.ServerRsaKey.ExportPublicToPem(),
                PublicKeyName = CodeksConfigManager.ServerRsaKey.KeyName
            };

            var sendingRegistrationRequestTask = rm.SendRegistrationRequestAsync(user, systemName);
            // Blocking on the task keeps the console flow sequential. A faulted task surfaces here
            // as an exception rather than as a response code.
            sendingRegistrationRequestTask.Wait();
            var registrationResult = sendingRegistrationRequestTask.Result;

            // Any code other than OK stops here, and no confirmation code is requested.
            if (registrationResult.ResponseCode != Responses.OK)
            {
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine("Error while sending registration info:");
                Console.WriteLine(registrationResult.ResponseCode + " " +registrationResult.Message);
                Console.ResetColor();
            }
            else
            {
                AnsiConsole.MarkupLine("[green]Registration request successfully sent.[/]");
                Console.WriteLine("You will get confirmation code to your mail: " + email);

                // Only the length is checked, so any six characters are accepted and sent as the
                // code. Shorter or longer input re-prompts.
                var confirmationCode = AnsiConsole.Prompt(
                    new TextPrompt<string>("Please neter confirmation code:")
                        .Validate(code =>
                        {
                            return code.Length == 6 ? ValidationResult.Success() : ValidationResult.Error("Confirmation code must be exactly 6 digits");
                        })                        
                    );

                var sendConfirmationTask = rm.SendConfirmationAsync(confirmationCode);
                sendConfirmationTask.Wait();
                var confirmationResult = sendConfirmationTask.Result;

                if (confirmationResult.ResponseCode == Responses.OK)
                {
                    Console.ForegroundColor = ConsoleColor.Green;
                    Console.WriteLine("Registration successfull");
                    Console.ResetColor();
                }
                else
                {
                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.WriteLine("Registration failed");
                    Console.WriteLine(confirmationResult.ResponseCode.ToString() + " " + confirmationResult.Message);
                    Console.ResetColor();
                }
            }
        }

        private string GetParameterValue(CloudUserRegistrationParameters parameter, string promptText)
        {
            string parameterValue = string.Empty;
            int argumentIndex = Array.FindIndex(_args, p => p.Equals("--" + parameter.ToString()));
            if (argumentIndex >= 0)
            {
                var firstNameIndex = argumentIndex + 1;
                // Covers the flag being the last argument: with one argument the value index is 1,
                // which is not less than the length, so the value stays empty.
                if (_args.Length > firstNameIndex)
                {
                    parameterValue = _args[firstNameIndex];
                }
            }

            while (string.IsNullOrEmpty(parameterValue))
            {
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine("Missing parameter " + parameter.ToString());
                Console.ResetColor();
                Console.Write(promptText + ": ");

                parameterValue = Console.ReadLine();
            }

            Console.ForegroundColor = ConsoleColor.Green;
            Console.WriteLine(parameter.ToString() + " = " + parameterValue);
            Console.ResetColor();

            return parameterValue;
        }
    }
}
