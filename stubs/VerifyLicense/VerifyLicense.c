/*
 * Stand-in for the native "VerifyLicense" library that 040 (Fentevo.VerifyLicenseNet) calls
 * through P/Invoke. The real verifier is not to be had; this one refuses every serial and every
 * activation, makes no key and decodes nothing, so the licence check stays in force: no licence
 * is ever valid and hasValidCoreProductLicense stays false.
 */

static int verifier;
static const char empty[] = "";

void *CreateVerify(void) { return &verifier; }

int VerifySerial(void *verify, const char *serial) { return 0; }
int VerifyActivation(void *verify, const char *data, const char *signature) { return 0; }
int CanActivate(void *verify) { return 0; }

const char *MyKey(void *verify) { return empty; }
const char *Convert(void *verify, const char *data, const char *key, int decode) { return empty; }
const char *GetMyMessage(void *verify) { return empty; }
const char *GetDeObfMessage(void *verify) { return empty; }
const char *GetFirstActivatedDate(void *verify) { return empty; }
const char *MP(void *verify, const char *str) { return empty; }
const char *PrepareChallange(void *verify, const char *mac, const char *processorId, const char *serial, const char *date, int deactivation) { return empty; }
const char *CombineChallengeAndData(void *verify, const char *challenge, const char *data, const char *time, int deactivation) { return empty; }
const char *MyDate(void *verify, const char *binDate) { return empty; }
const char *ConvertBinToBase32(void *verify, const char *binNumber) { return empty; }
const char *ConvertBase32ToBin(void *verify, const char *number) { return empty; }

int GetAppNum(void *verify) { return -2; }
int GetLicenseNum(void *verify) { return 0; }
int GetLicVersion(void *verify) { return 0; }
int GetDBNum(void *verify) { return 0; }
int GetYear(void *verify) { return 0; }
int GetMonth(void *verify) { return 0; }
int GetDay(void *verify) { return 0; }
int GetItemsLimit(void *verify) { return 0; }
unsigned char ToMyChar(void *verify, int i) { return 0; }
int FromMyChar(void *verify, int i) { return 0; }
int GetMacFromChallenge(void *verify, const char *challenge, const char *serial, const char *date) { return 0; }
