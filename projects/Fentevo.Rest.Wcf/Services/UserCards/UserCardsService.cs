/*
 * Runs a two-step mobile card enrollment. SetUserMobileCard finds a card by its token, creates a
 * fresh RSA key pair and returns the public half. It stores the key pair, the card id and a start
 * time in shared dictionaries on CodeksConfigManager, keyed by that token. SetEncryptedUserCard
 * must follow with the same token: it reads those entries, decrypts the submitted card, turns it
 * into a card number through TransformedCard, saves it, adds it to the user's current access
 * revision, and then removes all three entries.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Linq;
using System.Text;
using Fentevo.Application.Repositories;
using Fentevo.DAL;
using Fentevo.CustomCryptoKeys;
using Fentevo.Domain;
using Fentevo.Application.Managers;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Utils;
using Fentevo.FentevoLib.Utils;

namespace Fentevo.Rest.Services.UserCards
{
  public class UserCardsService : ServiceBase, IUserCardsService
  {
		/// <summary>
		/// Passes false as the base class's validate flag.
		/// </summary>
		public UserCardsService(): base(false)
		{
		}

    public UserCardsService(bool validate): base(validate)
    {
    }

    public UserCardsServiceResponse SetUserMobileCard(UserCardsServiceRequest request)
		{
			using (LockManager.Locker.UpgradableReadLock())
			{
				GetLogger().LogMessage(Message.SystemDiagnosticMessage, "SetUserMobileCard IN", "");

				UserCardsServiceResponse response = new UserCardsServiceResponse();

				if (string.IsNullOrEmpty(request.UserCardToken))
				{
					response.Status = UserCardsServiceResponse.StatusUserIdNotDefined;
					response.Message = "No UserId was sent";

					return response;
				}

				UserCard userCard = UserCardsRepository.GetByToken(request.UserCardToken);
				
				if(userCard == null)
				{
					response.Status = UserCardsServiceResponse.StatusUserNotFound;
					response.Message = "No UserCard with token " + request.UserCardToken + " found";

					return response;
				}

				// A new provider holds a newly generated key pair, so every call hands out a
				// different key.
				RSACryptoServiceProvider RSA = new RSACryptoServiceProvider();

				RSA.ExportParameters(false);

				// false exports only the public parameters; the client receives this XML as UTF-8
				// bytes encoded in base64.
				string PublicKeyXML = RSA.ToXmlString(false);

				byte[] rsaKey = UTF8Encoding.UTF8.GetBytes(PublicKeyXML);

				string b64 = Convert.ToBase64String(rsaKey);

				response.EncryptionKey = b64;

				// The card id is only added and never replaced, while the key and start time below
				// are overwritten, so calling again for the same token replaces any key handed out
				// earlier.
				if (!CodeksConfigManager.TokenToUserCard.ContainsKey(userCard.CardToken))
				{
					CodeksConfigManager.TokenToUserCard.Add(userCard.CardToken, userCard.Id);
				}

				if (CodeksConfigManager.TokenToRSAKey.ContainsKey(userCard.CardToken))
				{
					// true includes the private parameters, which SetEncryptedUserCard needs for
					// decryption.
					CodeksConfigManager.TokenToRSAKey[userCard.CardToken] = RSA.ToXmlString(true);
				}
				else
				{
					CodeksConfigManager.TokenToRSAKey.Add(userCard.CardToken, RSA.ToXmlString(true));
				}

				if (CodeksConfigManager.TokenToTimeStarted.ContainsKey(userCard.CardToken))
				{
					CodeksConfigManager.TokenToTimeStarted[userCard.CardToken] = DateTime.Now;
				}
				else
				{
					CodeksConfigManager.TokenToTimeStarted.Add(userCard.CardToken, DateTime.Now);
				}

				SaveTraceMessage(ServiceIds.SetUserMobileCard, TraceAction.Edit, typeof(UserCard), userCard.Id);

				return response;
			}
		}

    public UserCardsServiceResponse SetEncryptedUserCard(UserCardsServiceRequest request)
    {
			using (LockManager.Locker.UpgradableReadLock())
			{
				UserCardsServiceResponse response = new UserCardsServiceResponse();
				string publicKeyXML;
				int userCardId;

				// All three must hold: a non-empty token for which SetUserMobileCard stored both a
				// key and a card id.
				if (string.IsNullOrEmpty(request.UserCardToken)
					|| !CodeksConfigManager.TokenToRSAKey.TryGetValue(request.UserCardToken, out publicKeyXML)
					|| !CodeksConfigManager.TokenToUserCard.TryGetValue(request.UserCardToken, out userCardId))
				{
					response.Status = UserCardsServiceResponse.StatusUserNotFound;
					response.Message = "No UserCard with token " + request.UserCardToken + " found";

					return response;
				}
				UserCard userCard = UserCardsRepository.GetById(userCardId);

				RSACryptoServiceProvider RSA = new RSACryptoServiceProvider();

				// publicKeyXML holds the full key pair stored by SetUserMobileCard, so Decrypt can
				// use its private key.
				RSA.FromXmlString(publicKeyXML);

				// This check runs before the removals at the end, so a request without card data
				// keeps the token's entries for a retry.
				if (string.IsNullOrEmpty(request.CardEncrypted))
				{
					response.Status = UserCardsServiceResponse.StatusCardNotProvided;
					response.Message = "No card provided in request";

					return response;
				}

				byte[] cardBytes = Convert.FromBase64String(request.CardEncrypted);
				// false selects PKCS#1 v1.5 padding rather than OAEP, so the client must encrypt
				// with the same scheme.
				byte[] decryptedCard = RSA.Decrypt(cardBytes, false);
				string transformedCard = TransformedCard(decryptedCard);

				// An empty result, which TransformedCard returns when the mobile card key cannot
				// be loaded, skips the save and the access update; the token entries are still
				// removed and the response keeps its success status.
				if (!string.IsNullOrEmpty(transformedCard))
				{
					userCard.Card = transformedCard;
					userCard.ValidTill = DateTime.MinValue;
					userCard.CardToken = string.Empty;

					UserCardsRepository.Save(userCard);

					DateTime forDate = DateTime.Now;
					User user = UsersRepository.GetUser(userCard.UserId);

					// New entries are appended to the groups of the revision current at forDate,
					// so the user's existing groups are written back unchanged.
					AccessRevision revision = AccessRevisionsRepository.GetCurrentByUserId(user.Id, forDate);

					List<UserAccessGroup> accessGroups = AccessGroupsRepository.GetUserAccessGroupsByRevisionId(revision.Id);

					// AccessGroupId 0 copies every group of the user's main card: a main card in
					// groups 3 and 7 yields two new entries carrying this card's number, while a
					// nonzero id yields exactly one.
					if (userCard.AccessGroupId == 0)
					{
						List<int> mainCardAccessGroups = new List<int>();
						List<UserAccessGroup> accessesForMainCard = AccessGroupsRepository.GetUserAccessGroupsForMainCard(userCard.UserId, forDate);

						mainCardAccessGroups = accessesForMainCard.Select(g => g.Aid).ToList();

						foreach (int group in mainCardAccessGroups)
						{
							accessGroups.Add(new UserAccessGroup()
							{
								Uid = user.Id,
								Aid = group,
								CardNumber = userCard.Card,
								AccessRevisionId = revision.Id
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
							AccessRevisionId = revision.Id
						});
					}

					AccessGroupsRepository.UpdateUserAccessGroups(revision.Id, accessGroups);
				}

				// Removing the entries means a token can be used to decrypt only once.
				CodeksConfigManager.TokenToUserCard.Remove(request.UserCardToken);
				CodeksConfigManager.TokenToRSAKey.Remove(request.UserCardToken);
				CodeksConfigManager.TokenToTimeStarted.Remove(request.UserCardToken);

				SaveTraceMessage(ServiceIds.SetEncryptedUserCard, TraceAction.Edit, typeof(UserCard), userCard.Id);

				return response;
			}
		}

		/// <summary>
		/// Decrypts the RSA-decrypted bytes a second time with the mobile card key from the crypto
		/// key file. It reads the first four bytes as a little-endian unsigned number, so bytes
		/// 0x39 0x30 0x00 0x00 give "12345". Returns empty when the key does not load.
		/// </summary>
		private string TransformedCard(byte[] cardEncrypted)
		{
			FentevoCryptoKey key = new FentevoCryptoKey();
			if (KeysHandling.LoadKey(CodeksConfigManager.GetCryptoKeyFileLocation(), KeyTypes.MobileCardKey, ref key))
			{
				var decrypted = FentevoLib.Utils.Crypto.DecryptCardData(cardEncrypted, key.keyData);
				uint first = ((uint)decrypted[3] << 24) + ((uint)decrypted[2] << 16) + ((uint)decrypted[1] << 8) + decrypted[0];

				return first.ToString();
			}
			return string.Empty;
		}

    /// <summary>
    /// Delegates to the repository and takes no lock.
    /// </summary>
    public string GetUnusedCardNumber()
    {
      return UserCardsRepository.GetUnusedCardNumber();
    }
  }
}
