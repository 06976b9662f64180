/*
 * Registers a user with a cloud user-management service, confirms the registration, requests and
 * confirms deletion of a user identity, lists identities and grants a user, each as an HTTP POST
 * under /api/CloudUser on one shared HttpClient. Before any encrypted request, the service's
 * public RSA key is fetched by GET and imported into a shared RSAHelper; an empty KeyName on that
 * helper is the sign that it is not yet loaded. Request bodies are built around
 * CloudMessageEnvelope objects and encrypted with that cloud key. Most replies are decrypted with
 * the user's key, and failures mostly come back as result objects with a Responses code.
 */
using Fentevo.Cloud.CloudUsersManagement.DTO;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Utils;
using Fentevo.Rest.Shared.Cloud;
using Fentevo.Rest.Shared.Responses;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Xml;

namespace Fentevo.Cloud.CloudUsersManagement.Client
{
    /// <summary>
    /// Holds one HttpClient and two RSA keys for the life of the instance. The cloud key is loaded
    /// lazily and shared by all methods, so each method checks KeyName first and triggers the load
    /// if it is still empty.
    /// </summary>
    public class RegistrationHelper
    {
        /// <summary>
        /// Created in the constructor with BaseAddress set. Every request passes a path starting
        /// with '/', and under standard Uri resolution that replaces any path part of the base
        /// address, so only the base's scheme, host and port take effect.
        /// </summary>
        private readonly HttpClient httpClient;
        /// <summary>
        /// Key passed to DecryptFromString for the replies of DeleteUser, ConfirmDeleteUser,
        /// GetUsersIdentities and GrantUser. The registration and confirmation replies do not use
        /// it.
        /// </summary>
        private readonly RSAHelper _usersKey;
        /// <summary>
        /// Starts empty; EnsureFentevoCloudPubliKey fills it from the service on first use.
        /// </summary>
        private readonly RSAHelper _fentevoCloudPublicKey = new RSAHelper();
        /// <summary>
        /// No request is sent here; the cloud key is fetched only when a method first needs it.
        /// usersKey is stored as given, with no null check.
        /// </summary>
        public RegistrationHelper(Uri baseUri, RSAHelper usersKey)
        {
            httpClient = new HttpClient
            {
                BaseAddress = baseUri
            };
            _usersKey = usersKey;
        }

        /// <summary>
        /// Send User Cloud registration and return get address for confimartion from Cloud server
        /// </summary>
        /// <param name="cloudUserDTO">User regsitration data</param>
        public async Task<UserRegistrationRequestResult> SendRegistrationRequestAsync(CloudUserDTO cloudUserDTO)
        {
            // A failed key load is caught here and returned as NotConnected with the exception
            // text, so the caller gets a result instead of an exception.
            if (string.IsNullOrEmpty(_fentevoCloudPublicKey.KeyName))
            {
                try
                {
                    await EnsureFentevoCloudPubliKey();
                }
                catch (Exception ex)
                {
                    return new UserRegistrationRequestResult(Responses.NotConnected, "Unexpected exception: " + ex.Message);
                }
            }

            // The payload is wrapped twice. The DTO's JSON is Base64-encoded into the Message of
            // an envelope serialized as XML, and that Message element is handed to
            // EncryptXmlElement with the cloud key. The resulting XML text is then Base64-encoded
            // again into a second envelope that is sent as JSON. These steps run outside any try
            // block, so an exception from them reaches the caller.
            string  payloadData = JsonSerializer.Serialize(cloudUserDTO);
            var payloadBase64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(payloadData));
            var innerEnvelope = new CloudMessageEnvelope { Message = payloadBase64 };
            var stringWriter = new StringWriter();
            var xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(CloudMessageEnvelope));
            xmlSerializer.Serialize(stringWriter, innerEnvelope);
            string serializedEnvelope = stringWriter.GetStringBuilder().ToString();

            // The XML text is parsed into an XmlDocument so that the Message element can be
            // located by the XPath //CloudMessageEnvelope/Message.
            var xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(serializedEnvelope);
            _fentevoCloudPublicKey.EncryptXmlElement(xmlDoc, "//CloudMessageEnvelope/Message", "EncryptedData");
            // OuterXml is read after the encryption call, so whatever EncryptXmlElement changed in
            // xmlDoc is what gets sent.
            string encryptedMessage = xmlDoc.OuterXml;

            var publicEnvelope = new CloudMessageEnvelope { Message = Convert.ToBase64String(Encoding.UTF8.GetBytes(encryptedMessage)) };
            string publicMessage = JsonSerializer.Serialize(publicEnvelope);
            var content = new StringContent(publicMessage, Encoding.UTF8, "application/json");

            // Only the POST and the reply handling are guarded here; transport errors come back as
            // NotConnected with the exception message.
            try
            {
                // Send the POST request
                HttpResponseMessage httpResponseMessage = await httpClient.PostAsync("/api/CloudUser/Register", content);

                if (httpResponseMessage.IsSuccessStatusCode)
                {
                    // Read and return the response as JSON
                    string responseContent = await httpResponseMessage.Content.ReadAsStringAsync();
                    // A reply is returned only when it parses to a non-null result whose Message
                    // is exactly 36 characters long. A non-null result with a null Message, or one
                    // of any other length such as 35 characters, leaves the if chain and ends at
                    // the 'Getting unique id' result below.
                    var cloudResponse = JsonSerializer.Deserialize<UserRegistrationRequestResult>(responseContent);
                    if (cloudResponse == null)
                    {
                        return new UserRegistrationRequestResult(Responses.ParsingError, "Null cloud response");
                    }
                    else if ((cloudResponse.Message != null) && (cloudResponse.Message.Length == 36))
                    {
                        return cloudResponse;
                    }
                }
                else
                {
                    // Any non-success status is reported as UnexpectedError with the enum name
                    // appended; for example, a 404 appends 'NotFound'.
                    return new UserRegistrationRequestResult(Responses.UnexpectedError, "Unexpected exception: " + httpResponseMessage.StatusCode.ToString());
                }
            }
            catch (Exception ex)
            {
                return new UserRegistrationRequestResult(Responses.NotConnected, "Unexpected exception: " + ex.Message);
            }
            // Reached only from the success branch, when the parsed reply fails the Message length
            // test.
            return new UserRegistrationRequestResult(Responses.NotConnected, "Getting unique id from Cloud failed. Please try again.");
        }


        /// <summary>
        /// Sends a request to the specified confirm registration endpoint with the provided confirmation code.
        /// </summary>
        /// <param name="confirmationCode">The confirmation code to be sent in the request.</param>
        /// <param name="registrationRequestId">The id of the registration request.</param>
        /// <param name="privateRsaKey">The key used to decrypt the response.</param>
        public async Task<UserConfirmationResult> ConfirmRegistrationAsync(string confirmationCode, string registrationRequestId, RSAHelper privateRsaKey)
        {
            // These checks run before any key or network work. A null, empty or whitespace-only
            // code gets the 'Please enter' message. Otherwise only the length is tested, so any
            // six characters pass, while '12345' (length 5) or '1234567' (length 7) gets the
            // 'exactly 6' message.
            if (string.IsNullOrWhiteSpace(confirmationCode))
            {
                return new UserConfirmationResult(Responses.InvalidStepUserInformatin, "Please enter Confirmation Code.", null);
            }
            else if (confirmationCode.Length != 6)
            {
                return new UserConfirmationResult(Responses.InvalidStepUserInformatin, "Confirmation Code should exactly be 6 number long.", null);
            }
            // Here the key load sits inside the try, so a load failure ends in the UnexpectedError
            // result with the exception text rather than in NotConnected as in registration.
            try
            {
                if (string.IsNullOrEmpty(_fentevoCloudPublicKey.KeyName))
                {
                    await EnsureFentevoCloudPubliKey();
                }

                ConfirmationRequest registrationConfoirmation = new ConfirmationRequest()
                {
                    ConfirmationCode = confirmationCode,
                    ConfirmationId = registrationRequestId
                };

                // The request object is given to EncryptToCloudMessageString, and the returned
                // string is posted as the JSON body. The delete, list and grant calls use the same
                // pattern.
                string payloadData = _fentevoCloudPublicKey.EncryptToCloudMessageString(registrationConfoirmation);
                var content = new StringContent(payloadData, Encoding.UTF8, "application/json");
                HttpResponseMessage httpResponseMessage = await httpClient.PostAsync("/api/CloudUser/ConfirmRegistration", content);

                if (!httpResponseMessage.IsSuccessStatusCode)
                {
                    // Every failing status, whatever its code, gets this one message.
                    return new UserConfirmationResult(Responses.InvalidStepUserInformatin, "Sending request to Cloud failed. Please try again.", null);
                }
                else
                {
                    string responseContent = await httpResponseMessage.Content.ReadAsStringAsync();
                    if (string.IsNullOrEmpty(responseContent))
                    {
                        return new UserConfirmationResult(Responses.DatabaseError, "Error in confirmation response, empty", null);
                    }
                    else
                    {
                        // The reply is unpacked in layers. First comes a JSON envelope, whose
                        // Message is handed to DecryptXmlEnvelope with the privateRsaKey argument.
                        // The Message element of the returned XML holds Base64 text, which decodes
                        // as UTF-8 JSON of a UserConfirmationResult. Invalid Base64 or JSON
                        // throws, and the catch below handles it.
                        CloudMessageEnvelope? publicMessage = JsonSerializer.Deserialize<CloudMessageEnvelope>(responseContent);
                        if (publicMessage == null)
                        {
                            return new UserConfirmationResult(Responses.DeserializationError, "Error in confirmation response, can't deserialize", null);
                        }
                        else
                        {
                            var xmlDoc = privateRsaKey.DecryptXmlEnvelope(publicMessage.Message);
                            // SelectSingleNode gives null when the path is absent, and the as-cast
                            // gives null when the node is not an element; both cases return
                            // InvalidResponse.
                            var messageNode = xmlDoc.SelectSingleNode("//CloudMessageEnvelope/Message") as XmlElement;
                            if (messageNode == null)
                            {
                                return new UserConfirmationResult(Responses.InvalidResponse, "Missing or incomplete registration request: Message node", null); 
                            }

                            byte[] data = Convert.FromBase64String(messageNode!.InnerText);
                            string serializedPayload = Encoding.UTF8.GetString(data);
                            UserConfirmationResult? confirmationResult = JsonSerializer.Deserialize<UserConfirmationResult>(serializedPayload);

                            // A parsed result is returned only when its ResponseCode is OK and
                            // User is set. Any other ResponseCode, or OK without a User, falls
                            // through to the generic 'Unexpected error' at the end, which replaces
                            // the inner result's own code and message.
                            if (confirmationResult == null)
                            {
                                return new UserConfirmationResult(Responses.DeserializationError, "Error in confirmation inner content response, can't deserialize", null);
                            }
                            else if (confirmationResult.ResponseCode == Responses.OK)
                            {
                                if (confirmationResult.User != null)
                                {
                                    return confirmationResult;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                return new UserConfirmationResult(Responses.UnexpectedError, "Unexpected exception: " + ex.Message, null);
            }

            // Reached when the decrypted result is not OK or carries no User.
            return new UserConfirmationResult(Responses.UnexpectedError, "Unexpected error", null);
        }

        /// <summary>
        /// Gets the public key of the Cloud service
        /// </summary>
        public async Task<GetPublicKeyResponse> GetJentarCloudPublicKey()
        {
            // Status: ReadingCloudResponseFailed (-4) means the reply could not be read or parsed,
            // CloudResponseFailed (-5) means the request failed.
            GetPublicKeyResponse result = new GetPublicKeyResponse();
            // This GET needs no key, and its reply is read as plain JSON. Exceptions, including a
            // JsonException from malformed text, are written to the console and end in the
            // CloudResponseFailed result at the bottom, so a reply that cannot be parsed is
            // reported as a request failure.
            try
            {
                // Send the GET request
                HttpResponseMessage httpResponseMessage = await httpClient.GetAsync("/api/CloudUser/GetPublicKey");

                if (httpResponseMessage.IsSuccessStatusCode)
                {
                    // Read and return the response as JSON
                    string responseContent = await httpResponseMessage.Content.ReadAsStringAsync();
                    if (string.IsNullOrEmpty(responseContent))
                    {
                        result.Status = GetPublicKeyResponse.ReadingCloudResponseFailed;
                        result.Message = "Reading response from Fentevo Cloud failed. Please try again.";
                        return result;
                    }
                    else
                    {
                        // Deserialize yields null only for the JSON literal null, and that case is
                        // mapped to ReadingCloudResponseFailed. Any other parsed object is
                        // returned as is, with whatever Status the service sent.
                        result = JsonSerializer.Deserialize<GetPublicKeyResponse>(responseContent);
                        if (result == null)
                        {
                            result = new GetPublicKeyResponse
                            {
                                Status = GetPublicKeyResponse.ReadingCloudResponseFailed,
                                Message = "Reading response from Fentevo Cloud failed. Please try again."
                            };
                            return result;
                        }
                        return result;
                    }
                }
                else
                {
                    // Any non-success status, whatever its code, becomes CloudResponseFailed.
                    result.Status = GetPublicKeyResponse.CloudResponseFailed;
                    result.Message = "Sending request to Fentevo Cloud failed. Please try again.";
                    return result;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
            return new GetPublicKeyResponse
            {
                Status = GetPublicKeyResponse.CloudResponseFailed,
                Message = "Sending request to Cloud failed. Please try again."
            };
        }

        /// <summary>
        /// Requests deletion of a User identity
        /// </summary>
        /// <param name="mqttClientId"></param>
        /// <param name="requestorMqttId"></param>
        public async Task<UserRegistrationRequestResult> DeleteUserIdentityAsync(string mqttClientId, string requestorMqttId)
        {
            try
            {
                // Here a key-load exception is caught below and only logged, so the caller sees
                // the generic UnexpectedError.
                if (string.IsNullOrEmpty(_fentevoCloudPublicKey.KeyName))
                {
                    await EnsureFentevoCloudPubliKey();
                }
                // The global:: prefix selects the root CloudUsersManagement.DTO namespace. Without
                // it, the name would resolve to Fentevo.Cloud.CloudUsersManagement from inside
                // this namespace. The requester's id goes into AditionalMqttClientId.
                var info = new global::CloudUsersManagement.DTO.UserIdInfo()
                {
                    MqttClientId = mqttClientId,
                    AditionalMqttClientId = requestorMqttId
                };
                string payloadData = _fentevoCloudPublicKey.EncryptToCloudMessageString(info);
                var content = new StringContent(payloadData, Encoding.UTF8, "application/json");
                HttpResponseMessage httpResponseMessage = await httpClient.PostAsync("/api/CloudUser/DeleteUser", content);

                if (httpResponseMessage.IsSuccessStatusCode)
                {
                    string responseContent = await httpResponseMessage.Content.ReadAsStringAsync();
                    if (string.IsNullOrEmpty(responseContent))
                    {
                        return new UserRegistrationRequestResult(Responses.DatabaseError, "Empty response"); ;
                    }
                    else
                    {
                        // The reply body is decrypted with the user's key, and the result is
                        // returned directly, with no null check after it.
                        return _usersKey.DecryptFromString<UserRegistrationRequestResult>(responseContent);
                    }
                }
                else
                {
                    // Two statuses get their own codes: 400 BadRequest becomes ParsingError, and
                    // 424 FailedDependency becomes DatabaseConnectionFailed with 'User already
                    // deleted'. Every other failing status becomes UnexpectedError.
                    if (httpResponseMessage.StatusCode == System.Net.HttpStatusCode.BadRequest)
                    {
                        return new UserRegistrationRequestResult(Responses.ParsingError, "Missing user information");
                    }
                    else if (httpResponseMessage.StatusCode == System.Net.HttpStatusCode.FailedDependency)
                    {
                        return new UserRegistrationRequestResult(Responses.DatabaseConnectionFailed, "User already deleted");
                    }
                    return new UserRegistrationRequestResult(Responses.UnexpectedError, "Unexpected error deleting user");
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the key load, encryption, POST or decryption are only written to
                // the console, and the method then returns the generic result below.
                Console.WriteLine(ex.ToString());
            }
            return new UserRegistrationRequestResult(Responses.UnexpectedError, "Unexpected Error");
        }

        /// <summary>
        /// User informs about decision to cancel the Cloiud account
        /// </summary>
        /// <param name="confirmationCode"></param>
        /// <param name="confirmationId"></param>
        public async Task<UserRegistrationRequestResult> ConfirmDeleteUserIdentityAsync(string confirmationCode, string confirmationId)
        {
            try
            {
                if (string.IsNullOrEmpty(_fentevoCloudPublicKey.KeyName))
                {
                    await EnsureFentevoCloudPubliKey();
                }
                // Unlike ConfirmRegistrationAsync, the code and id are sent with no empty or
                // length check.
                ConfirmationRequest deleteConfoirmation = new ConfirmationRequest()
                {
                    ConfirmationCode = confirmationCode,
                    ConfirmationId = confirmationId
                };

                string payloadData = _fentevoCloudPublicKey.EncryptToCloudMessageString(deleteConfoirmation);
                var content = new StringContent(payloadData, Encoding.UTF8, "application/json");
                HttpResponseMessage httpResponseMessage = await httpClient.PostAsync("/api/CloudUser/ConfirmDeleteUser", content);

                if (httpResponseMessage.IsSuccessStatusCode)
                {
                    string responseContent = await httpResponseMessage.Content.ReadAsStringAsync();
                    if (string.IsNullOrEmpty(responseContent))
                    {
                        return new UserRegistrationRequestResult(Responses.DatabaseError, "Empty response"); ;
                    }
                    else
                    {
                        // A null result from DecryptFromString is mapped to UnexpectedError with
                        // 'Unable to decrypt response'.
                        UserRegistrationRequestResult? result = _usersKey.DecryptFromString<UserRegistrationRequestResult>(responseContent);
                        if (result != null)
                        {
                            return result;
                        }
                        return new UserRegistrationRequestResult(Responses.UnexpectedError, "Unable to decrypt response");
                    }
                }
                else
                {
                    // Uses the same status mapping and messages as DeleteUserIdentityAsync.
                    if (httpResponseMessage.StatusCode == System.Net.HttpStatusCode.BadRequest)
                    {
                        return new UserRegistrationRequestResult(Responses.ParsingError, "Missing user information");
                    }
                    else if (httpResponseMessage.StatusCode == System.Net.HttpStatusCode.FailedDependency)
                    {
                        return new UserRegistrationRequestResult(Responses.DatabaseConnectionFailed, "User already deleted");
                    }
                    return new UserRegistrationRequestResult(Responses.UnexpectedError, "Unexpected error deleting user");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
            return new UserRegistrationRequestResult(Responses.UnexpectedError, "Unexpected error deleting user");
        }

        /// <summary>
        /// Called from owner when want to list users identities
        /// </summary>
        /// <param name="mqttClientId"></param>
        public async Task<GetUsersIdentitiesResult> GetUsersIdentitiesAsync(string mqttClientId)
        {
            try
            {
                if (string.IsNullOrEmpty(_fentevoCloudPublicKey.KeyName))
                {
                    await EnsureFentevoCloudPubliKey();
                }
                // Only MqttClientId is set; AditionalMqttClientId keeps its default value.
                global::CloudUsersManagement.DTO.UserIdInfo info = new global::CloudUsersManagement.DTO.UserIdInfo()
                {
                    MqttClientId = mqttClientId
                };

                string payloadData = _fentevoCloudPublicKey.EncryptToCloudMessageString(info);
                var content = new StringContent(payloadData, Encoding.UTF8, "application/json");
                HttpResponseMessage httpResponseMessage = await httpClient.PostAsync("/api/CloudUser/GetUsersIdentities", content);

                if (httpResponseMessage.IsSuccessStatusCode)
                {
                    string responseContent = await httpResponseMessage.Content.ReadAsStringAsync();
                    if (string.IsNullOrEmpty(responseContent))
                    {
                        // The error results of this method carry only a Responses code and no
                        // message text.
                        return new GetUsersIdentitiesResult(Responses.DatabaseError); ;
                    }
                    else
                    {
                        return _usersKey.DecryptFromString<GetUsersIdentitiesResult>(responseContent);
                    }
                }
                else
                {
                    // BadRequest maps to ParsingError, FailedDependency maps to
                    // DatabaseConnectionFailed, and any other failing status maps to
                    // UnexpectedError.
                    if (httpResponseMessage.StatusCode == System.Net.HttpStatusCode.BadRequest)
                    {
                        return new GetUsersIdentitiesResult(Responses.ParsingError);
                    }
                    else if (httpResponseMessage.StatusCode == System.Net.HttpStatusCode.FailedDependency)
                    {
                        return new GetUsersIdentitiesResult(Responses.DatabaseConnectionFailed);
                    }
                    return new GetUsersIdentitiesResult(Responses.UnexpectedError);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a failed key load, is logged to the console and ends in
                // UnexpectedError below.
                Console.WriteLine(ex.ToString());
            }
            return new GetUsersIdentitiesResult(Responses.UnexpectedError);
        }




    /// <summary>
    /// be sure that public RSA key is defined
    /// </summary>
    /// <exception cref="Exception"></exception>
    private async Task<bool> EnsureFentevoCloudPubliKey()
        {
            // Returns true when the key is present or has just been imported; every failure path
            // throws, so it never returns false. Every caller tests KeyName before calling, so
            // this check is repeated work on those paths.
            if (!string.IsNullOrEmpty(_fentevoCloudPublicKey.KeyName))
            {
                return true;
            }
            else
            {
                GetPublicKeyResponse cloudPublicKeyResposnse = await GetJentarCloudPublicKey();
                // Status is compared with Responses.OK cast to int. Any other status, including
                // the -4 and -5 codes set by the GET helper, throws with a generic message.
                if (cloudPublicKeyResposnse.Status == (int)Responses.OK)
                {
                    try
                    {
                        string pubKeyPem = cloudPublicKeyResposnse.PublicKey;
                        
                        // The key is imported under the text of
                        // FentevoApplications.CloudUsersManagement. An import error is rethrown
                        // with its message folded into the new exception's text.
                        _fentevoCloudPublicKey.ImportPublicKeyFromPem(pubKeyPem, FentevoApplications.CloudUsersManagement.ToString());
                        return true;
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Unable to load Fentevo Cloud public key - " + ex.Message);
                    }
                }
                else
                {
                    throw new Exception("Unable to load Fentevo Cloud public key");
                }
            }
        }

        /// <summary>
        /// Sends the grantor and user ids to GrantUser, encrypted with the cloud key, and decrypts
        /// the reply with the user's key. No try block surrounds these steps, so a failed key load,
        /// an encryption error or a transport error reaches the caller as an exception rather than
        /// as a result.
        /// </summary>
        public async Task<GrantUserRequestResult> GrantUserAsync(
                               string grantorMqttId,
                               string userMqttId)
        {
            if (string.IsNullOrEmpty(_fentevoCloudPublicKey.KeyName))
            {
                await EnsureFentevoCloudPubliKey();
            }

            var request = new GrantUserRequest
            {
                GrantorId = grantorMqttId,
                UserId = userMqttId,
            };

            string payloadData = _fentevoCloudPublicKey.EncryptToCloudMessageString(request);
            var content = new StringContent(payloadData, Encoding.UTF8, "application/json");

            // Send the POST request
            HttpResponseMessage httpResponseMessage = await httpClient.PostAsync(
                    "/api/CloudUser/GrantUser",
                   content);

            // Every non-success status maps to InvalidResponse; no status gets a code of its own
            // here.
            if (!httpResponseMessage.IsSuccessStatusCode)
            {
                return new GrantUserRequestResult(
                    Responses.InvalidResponse,
                    "Sending request to Cloud failed. Please try again.");
            }

            // Read and return the response as JSON
            string responseContent = await httpResponseMessage.Content.ReadAsStringAsync();
            if (string.IsNullOrEmpty(responseContent))
            {
                return new GrantUserRequestResult(
                    Responses.DatabaseError,
                    "Error in grant result response, empty");
            }

            // The body is decrypted with the user's key, and its result is returned unchanged,
            // with no null check after it.
            return _usersKey.DecryptFromString<GrantUserRequestResult>(responseContent);
        }
    }
}
