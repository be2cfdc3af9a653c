/*
 * Stores and checks a user's license details in the current user's registry and against an HTTP
 * license service. WindowsFlow uses its own subkey, and every other type shares the Studio one.
 * isRegistered needs a stored validation code and, on deep validation, has ValidateCode ask the
 * service's confirm endpoint; Initialize runs that check and keeps the answer in isValid.
 * RegistLicenseInfo writes the registry first and then, for WindowsFlow alone, posts the details
 * as a user registration.
 */
using Microsoft.Win32;
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Net.Http;
using TelvoTra.Infrastructure.Interfaces;


namespace TelvoTra.Infrastructure.Manager
{
    public class LicenseManager : IRegistration
    {
        /// <summary>
        /// RegistUser posts registrations to this address unchanged, and isRegistered appends
        /// /confirm to it for code checks.
        /// </summary>
        private const string LAMBDA_URL = "https://license-api.example/prod/user";
        private const string LAMBDA_KEY = "YOUR_API_KEY";
        /// <summary>
        /// Parent path under HKEY_CURRENT_USER; REG_STUDIO or REG_FLOW is appended to it to form
        /// the subkey.
        /// </summary>
        private const string REG_ROOT = @"SOFTWARE\Dorrafen\";
        private const string REG_STUDIO = "Studio";
        private const string REG_FLOW = "Flow";
        private const string RKEY_EMAIL = "MailAddress";
        private const string RKEY_NAME = "Name";
        private const string RKEY_CNAME = "CompanyName";
        private const string RKEY_ID = "ValidationCode";
        private const string RKEY_CID = "ClientId";


        /// <summary>
        /// WindowsPlayer makes isRegistered return true without any check, and WindowsFlow alone
        /// selects the Flow subkey and sends registrations.
        /// </summary>
        public LicenseType licenseType { get; internal set; }

        public LicenseManager(LicenseType licenseType)
        {
            this.licenseType = licenseType;
        }

        /// <summary>
        /// Stays false until Initialize, ValidateCode or a successful RegistUser sets it.
        /// </summary>
        public bool isValid { get; internal set; }

        public async Task Initialize()
        {
            var result = await this.isRegistered(doDeepValidation: true).ConfigureAwait(false);
            isValid = result;
        }

        /// <summary>
        /// Checks in order: WindowsPlayer gives true; a missing subkey or an empty stored code
        /// gives false; without doDeepValidation a stored code is enough; otherwise the service's
        /// verdict is returned, and a failed request counts as false.
        /// </summary>
        public async Task<bool> isRegistered(bool doDeepValidation = false, bool handleBusyCursor = true)
        {
            if (licenseType == LicenseType.WindowsPlayer)
            {
                return true;
            }

            var info = GetLicenseInfo();
            if (info == null)
            {
                // レジストリにユーザー名がない場合
                return false;
            }
            if (string.IsNullOrEmpty(info.ValidationCode))
            {
                // ユーザー認証コードがnullか空文字の場合
                return false;
            }

            if (doDeepValidation)
            {
                var url = LAMBDA_URL + "/confirm";

                try
                {
                    // The finally block restores the default cursor on every exit from the try.
                    Cursor.Current = Cursors.WaitCursor;

                    // ユーザー認証コードが有効かネットワーク通信を行って確認する
                    var ret = await ValidateCode(url, LAMBDA_KEY, info.ValidationCode).ConfigureAwait(false);
                    return ret;
                }
                finally
                {
                    Cursor.Current = Cursors.Default;
                }
            }
            else
            {
                // ユーザー領域にユーザー名とユーザー認証コードが記録されている場合
                // true
                return true;
            }
        }

        /// <summary>
        /// Returns null only when the subkey is missing; values absent from an existing subkey come
        /// back as null fields, so isRegistered then fails on the empty code.
        /// </summary>
        public LicenseInfo GetLicenseInfo()
        {
            string key = licenseType == LicenseType.WindowsFlow ? REG_ROOT + REG_FLOW : REG_ROOT + REG_STUDIO;
            using (var rkey = Registry.CurrentUser.OpenSubKey(key))
            {
                if (rkey == null)
                {
                    // ユーザー未登録

                    return null;
                }

                var email = SafeToString(rkey.GetValue(RKEY_EMAIL));
                var name = SafeToString(rkey.GetValue(RKEY_NAME));
                var cname = SafeToString(rkey.GetValue(RKEY_CNAME));
                var id = SafeToString(rkey.GetValue(RKEY_ID));

                return new LicenseInfo
                {
                    Email = email,
                    Name = name,
                    CompanyName = cname,
                    ValidationCode = id
                };
            }

        }

        /// <summary>
        /// The first call that finds no ClientId, or an empty one, stores a new GUID, and later
        /// calls return that value. When the subkey does not exist yet, the method returns null and
        /// creates nothing, so RegistRegistry must have run first.
        /// </summary>
        public string GetClientId()
        {
            string key = licenseType == LicenseType.WindowsFlow ? REG_ROOT + REG_FLOW : REG_ROOT + REG_STUDIO;
            using (var rkey = Registry.CurrentUser.OpenSubKey(key, true))
            {
                if (rkey == null)
                {
                    // ユーザー未登録

                    return null;
                }

                var cid = SafeToString(rkey.GetValue(RKEY_CID));

                if (string.IsNullOrEmpty(cid))
                {
                    cid = Guid.NewGuid().ToString();
                    rkey.SetValue(RKEY_CID, cid);
                }

                return cid;
            }

        }

        public async Task<LicenseInfo> RegistLicenseInfo(LicenseInfo lic)
        {
            // The details stay in the registry even if the post fails or throws; the result is lic
            // on service success and null otherwise.
            RegistRegistry(lic);
            return await RegistUser(LAMBDA_URL, LAMBDA_KEY, lic).ConfigureAwait(false);
        }

        /// <summary>
        /// Creates the subkey when it is missing. An empty Email, Name or CompanyName keeps any
        /// stored value, while an empty ValidationCode removes the stored code; RegistrationUtility
        /// uses this to discard a rejected key.
        /// </summary>
        public void RegistRegistry(LicenseInfo lic)
        {
            string key = licenseType == LicenseType.WindowsFlow ? REG_ROOT + REG_FLOW : REG_ROOT + REG_STUDIO;
            var rkey = Registry.CurrentUser.OpenSubKey(key, true);
            if (rkey == null)
            {
                rkey = Registry.CurrentUser.CreateSubKey(key);
            }
            if (!string.IsNullOrEmpty(lic.Email))
            {
                rkey.SetValue(RKEY_EMAIL, lic.Email);
            }
            if (!string.IsNullOrEmpty(lic.Name))
            {
                rkey.SetValue(RKEY_NAME, lic.Name);
            }
            if (!string.IsNullOrEmpty(lic.CompanyName))
            {
                rkey.SetValue(RKEY_CNAME, lic.CompanyName);
            }
            if (!string.IsNullOrEmpty(lic.ValidationCode))
            {
                rkey.SetValue(RKEY_ID, lic.ValidationCode);
            }
            else
            {
                try
                {
                    // DeleteValue throws when the value is absent, and the empty catch turns that
                    // case into a no-op.
                    rkey.DeleteValue(RKEY_ID);
                }
                catch
                {
                }
            }
            rkey.Close();
            rkey.Dispose();
        }

        /// <summary>
        /// Non-Flow types return null without any network call. The null id, companycode and
        /// username are left out of the JSON, but category, an int, is still sent as 0. Request
        /// exceptions are not caught here.
        /// </summary>
        private async Task<LicenseInfo> RegistUser(string url, string apiKey, LicenseInfo licenseInfo)
        {
            UserRegistRequest rval = null;
            if (licenseType == LicenseType.WindowsFlow)
            {
                rval = new UserRegistRequest
                {
                    email = licenseInfo.Email,
                    name = licenseInfo.Name,
                    companyname = licenseInfo.CompanyName,
                };
            }
            else
            {
                return null;
            }

            using (var client = new System.Net.Http.HttpClient())
            {
                var content = UniHttpExtensions.CreateHttpContentFromObject(rval);

                client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("x-api-key", apiKey);
                var response = await client.PostAsync(url, content).ConfigureAwait(false);
                var result = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    var obj = await response.Content.ReadAsJsonAsync<RegistUserResponse>().ConfigureAwait(false);
                    if (obj.ok)
                    {
                        // ユーザー登録成功
                        isValid = true;

                        return licenseInfo;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// For code ABC the body is {"id":"ABC"}. Returns true only on a 2xx reply with ok true,
        /// which also sets isValid; ok false clears isValid; a non-2xx reply leaves isValid
        /// unchanged; any exception returns false.
        /// </summary>
        public async Task<bool> ValidateCode(string url, string apiKey, string code)
        {
            try
            {
                var postData = @"{""id"":""" + code + @"""}";
                using (var client = new HttpClient())
                {
                    var content = new StringContent(postData, System.Text.Encoding.UTF8, @"application/json");

                    client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                    client.DefaultRequestHeaders.Add("x-api-key", apiKey);
                    var response = await client.PostAsync(url, content).ConfigureAwait(false);
                    var result = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                    if (response.IsSuccessStatusCode)
                    {
                        var obj = await response.Content.ReadAsJsonAsync<ConfirmResponse>().ConfigureAwait(false);
                        if (obj.ok)
                        {
                            isValid = true;
                            return true;
                        }
                        else
                        {
                            isValid = false;
                        }
                    }
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// A missing registry value stays null instead of throwing.
        /// </summary>
        private static string SafeToString(object obj)
        {
            return obj?.ToString();
        }

    }
}
