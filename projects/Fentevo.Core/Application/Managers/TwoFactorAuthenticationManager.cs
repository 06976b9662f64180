/*
 * Holds process-wide two-factor settings in static fields and picks the provider instance from an
 * integer code. It also deletes a stored two-factor secret document for either a user or an admin.
 */
using Fentevo.Application._2FAProviders;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Application.Repositories;
using System.Collections.Generic;
using Fentevo.Domain;

namespace Fentevo.Application.Managers {
    public class TwoFactorAuthenticationManager {
		
		/// <summary>
		/// Email and Totp take 0 and 1 after None's -1, so these are the integers setProviderType
		/// expects.
		/// </summary>
		public enum ProviderType {
			None = -1,
			Email,
			Totp
		}

		public static ITwoFactorAuthenticationProvider Provider;
        public static ProviderType CurrentProviderType;
        public static bool _2FAEnabledUsers = false;
        public static bool _2FAEnabledAdmins = false;

        /// <summary>
        /// Replaces the shared Provider with a fresh instance on each call; for example, 1 selects
        /// Totp, while any integer outside -1 to 1 still becomes CurrentProviderType but leaves
        /// Provider null.
        /// </summary>
        public static void setProviderType(int providerTypeInt) {
            CurrentProviderType = (ProviderType)providerTypeInt;

            switch (CurrentProviderType) {
                case ProviderType.None:
                    Provider = null;
                    break;
				case ProviderType.Email:
					Provider = new Fentevo.Application._2FAProviders.EmailAuthenticationProvider();
					break;
                case ProviderType.Totp:
                    Provider = new Fentevo.Application._2FAProviders.TotpAuthenticationProvider();
                    break;
                default:
                    Provider = null;
                    break;
            }
        }

        public static void removeUserSecret(int userId, bool isAdmin)
        {
            if (isAdmin)
            {
                List<AdminDocument> secrets = AdminDocumentsRepository.GetDocumentsForAdmin(userId, UserDocumentTitle.TwoFactorSecret);
                // Deletes only when exactly one secret exists; none or several leave everything in
                // place.
                if (secrets.Count == 1)
                {
                    AdminDocumentsRepository.DeleteAdminDocument(secrets[0]);
                }
            }
            else
            {
                List<UserDocument> secrets = UserDocumentsRepository.GetDocumentsForUser(userId, UserDocumentTitle.TwoFactorSecret);
                if (secrets.Count == 1)
                {
                    UserDocumentsRepository.DeleteUserDocument(secrets[0]);
                }
            }
        }
    }
}
