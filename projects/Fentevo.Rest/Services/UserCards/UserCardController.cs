/*
 * Runs a two-step exchange that lets an anonymous mobile client deliver a card number for a user
 * card. SetUserMobileCard finds the card by its token, creates a fresh RSA key pair and returns
 * the public half. It keeps the private key, the card id and a start time in three
 * CodeksConfigManager dictionaries keyed by that token. SetEncryptedUserCard then reads those
 * entries back, decrypts the submitted card and turns it into a number with TransformedCard, saves
 * it and adds matching access group entries. It then removes all three entries, so each issued key
 * serves one submission.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.CustomCryptoKeys;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Rest.Controllers;
using Fentevo.Rest.Shared.Responses;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Fentevo.Rest.Services.UserCards
{
    [ApiController]
    [Route("Access/UserCards/[action]")]
    public class UserCardController : FentevoWebApiControllerBase
    {
        public UserCardController(IHttpContextAccessor httpContextAccessor) : base(typeof(UserCardController), httpContextAccessor)
        {
        }

        [HttpPost]
        [AllowAnonymous]
        public UserCardsServiceResponse SetUserMobileCard(UserCardsServiceRequest request)
        {
            // The global locker is held in upgradeable read mode for the whole call, including the
            // shared dictionary updates below.
            using (LockManager.Locker.UpgradableReadLock())
            {
                log.LogMessage(Message.SystemDiagnosticMessage, "SetUserMobileCard IN", "");
                var response = new UserCardsServiceResponse();

                // Status -3 means no token was sent and -4 means no card matched it; nothing is
                // stored in either case.
                if (string.IsNullOrEmpty(request.UserCardToken))
                {
                    response.Status = -3;
                    response.Message = "No UserId was sent";
                    return response;
                }

                var userCard = UserCardsRepository.GetByToken(request.UserCardToken);
                if (userCard == null)
                {
                    response.Status = -4;
                    response.Message = "No UserCard with token " + request.UserCardToken + " found";
                    return response;
                }

                // Each call creates a new key pair, so the client must use the key from its latest
                // call.
                var rsaProvider = new RSACryptoServiceProvider();
                rsaProvider.ExportParameters(false);
                // Passing false exports only the public modulus and exponent as XML; the XML text
                // is then sent to the client as UTF-8 bytes in Base64.
                var rsakey = rsaProvider.ToXmlString(false);

                byte[] rsakeyBytes = System.Text.Encoding.UTF8.GetBytes(rsakey);
                var rsakeyEncoded = System.Convert.ToBase64String(rsakeyBytes);
                response.EncryptionKey = rsakeyEncoded;

                // On a repeat call for the same token the first card id mapping is kept.
                if (!CodeksConfigManager.TokenToUserCard.ContainsKey(userCard.CardToken))
                {
                    CodeksConfigManager.TokenToUserCard.Add(userCard.CardToken, userCard.Id);
                }
                // A repeat call replaces the private key, so a key handed out earlier can no
                // longer be decrypted here; ToXmlString(true) keeps the private parameters.
                if (CodeksConfigManager.TokenToRSAKey.ContainsKey(userCard.CardToken))
                {
                    CodeksConfigManager.TokenToRSAKey[userCard.CardToken] = rsaProvider.ToXmlString(true);
                }
                else
                {
                    CodeksConfigManager.TokenToRSAKey.Add(userCard.CardToken, rsaProvider.ToXmlString(true));
                }
                if (CodeksConfigManager.TokenToTimeStarted.ContainsKey(userCard.CardToken))
                {
                    CodeksConfigManager.TokenToTimeStarted[userCard.CardToken] = DateTime.Now;
                }
                else
                {
                    CodeksConfigManager.TokenToTimeStarted.Add(userCard.CardToken, DateTime.Now);
                }

                SaveTraceMessage(ServiceIds.SET_MOBILE_USERCARD, TraceAction.Edit, typeof(UserCard), userCard.Id);

                return response;
            }
        }

        [HttpPost]
        [AllowAnonymous]
        public UserCardsServiceResponse SetEncryptedUserCard(UserCardsServiceRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                var response = new UserCardsServiceResponse();
                // The checks short-circuit, so a missing token, a token with no issued key or one
                // with no card mapping all give the same -4 reply.
                if (string.IsNullOrEmpty(request.UserCardToken)
                    || !CodeksConfigManager.TokenToRSAKey.TryGetValue(request.UserCardToken, out var rsakey)
                    || !CodeksConfigManager.TokenToUserCard.TryGetValue(request.UserCardToken, out var userCardId))
                {
                    response.Status = -4;
                    response.Message = "No UserCard with token " + request.UserCardToken + " found";
                    return response;
                }
                // The card is loaded by the id stored in the first step, not looked up by token
                // again.
                var userCard = UserCardsRepository.GetById(userCardId);

                var key2048 = new RSACryptoServiceProvider();
                key2048.FromXmlString(rsakey);


                // Status -6 is returned before decryption; the token entries stay in place, so the
                // client can retry with the same key.
                if (string.IsNullOrEmpty(request.CardEncrypted))
                {
                    response.Status = -6;
                    response.Message = "No card provided in request";
                    return response;
                }

                // Text that is not valid Base64 makes Convert.FromBase64String throw a
                // FormatException.
                var encryptedCardBytes = Convert.FromBase64String(request.CardEncrypted);

                // False selects PKCS#1 v1.5 padding instead of OAEP, so the client must encrypt
                // with the same padding.
                var decryptedCard = key2048.Decrypt(encryptedCardBytes, false);

                var transformedCard = TransformedCard(decryptedCard);
                // An empty result means the mobile card key could not be loaded; the card is left
                // unchanged, but the token entries are still removed below.
                if (!string.IsNullOrEmpty(transformedCard))
                {
                    // The token is cleared and ValidTill reset along with storing the new number.
                    userCard.Card = transformedCard;
                    userCard.ValidTill = DateTime.MinValue;
                    userCard.CardToken = string.Empty;
                    UserCardsRepository.Save(userCard);

                    var entryDate = DateTime.Now;
                    var user = UsersRepository.GetUser(userCard.UserId);
                    // Access groups are read from the revision that is current at entryDate, and
                    // the new entries are added to that same revision.
                    var accessRevision = AccessRevisionsRepository.GetCurrentByUserId(user.Id, entryDate);
                    var accessGroups = AccessGroupsRepository.GetUserAccessGroupsByRevisionId(accessRevision.Id);

                    // An AccessGroupId of 0 makes the card inherit every group of the user's main
                    // card, giving one entry per group id; otherwise it gets a single entry for
                    // its own group.
                    if (userCard.AccessGroupId == 0)
                    {
                        var accessGroupIds = new List<int>();
                        var userAccessGroups = AccessGroupsRepository.GetUserAccessGroupsForMainCard(userCard.UserId, entryDate);
                        accessGroupIds = userAccessGroups.Select(g => g.Aid).ToList();
                        foreach (var accessGroupId in accessGroupIds)
                        {
                            accessGroups.Add(new UserAccessGroup()
                            {
                                Uid = user.Id,
                                Aid = accessGroupId,
                                CardNumber = userCard.Card,
                                AccessRevisionId = accessRevision.Id
                            });
                        }
                    }
                    else
                    {
                        accessGroups.Add(new UserAccessGroup()
                        {
                            Uid = user.Id,
                            Aid = userCard.AccessGroupId,
                            CardNumber = userCard.Card,
                            AccessRevisionId = accessRevision.Id
                        });
                    }

                    // The whole list, including the entries already in the revision, is written
                    // back for that revision.
                    AccessGroupsRepository.UpdateUserAccessGroups(accessRevision.Id, accessGroups);
                }

                // Removal happens whether or not a number was stored, so a new exchange must start
                // with SetUserMobileCard.
                CodeksConfigManager.TokenToUserCard.Remove(request.UserCardToken);
                CodeksConfigManager.TokenToRSAKey.Remove(request.UserCardToken);
                CodeksConfigManager.TokenToTimeStarted.Remove(request.UserCardToken);

                SaveTraceMessage(ServiceIds.SET_ENCRYPTED_USERCARD, TraceAction.Edit, typeof(UserCard), userCard.Id);

                return response;
            }
        }

        [HttpPost]
        public string GetUnusedCardNumber()
        {
            // Unlike the two card endpoints this one is not marked AllowAnonymous; it returns the
            // repository's value unchanged.
            return UserCardsRepository.GetUnusedCardNumber();
        }

        /// <summary>
        /// Loads the MobileCardKey from the key file, decrypts the data with it and returns its
        /// first four bytes as an unsigned little-endian number in decimal text. It returns an
        /// empty string when the key cannot be loaded.
        /// </summary>
        private string TransformedCard(byte[] cardEncrypted)
        {
            var key = new FentevoCryptoKey();
            if (KeysHandling.LoadKey(CodeksConfigManager.GetCryptoKeyFileLocation(), KeyTypes.MobileCardKey, ref key))
            {
                var decryptedArray = Crypto.DecryptCardData(cardEncrypted, key.keyData);
                // Byte 0 is the lowest byte, so the bytes 0x01, 0x02, 0x00, 0x00 give 0x0201 = 513
                // and the result is "513". Bytes after index 3 are ignored, and fewer than four
                // bytes throw an IndexOutOfRangeException.
                var reversedArray = ((uint)decryptedArray[3] << 24) + ((uint)decryptedArray[2] << 16) + ((uint)decryptedArray[1] << 8) + decryptedArray[0];
                var decryptedCard = reversedArray.ToString();

                return decryptedCard;
            }

            return string.Empty;
        }
    }
}
