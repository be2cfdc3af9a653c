/*
 * Carries the registration dialog's fields and outcome flags, and CreateLicenseInfoFromModel turns
 * the fields into a LicenseInfo.
 */
using Prism.Interactivity.InteractionRequest;
using TelvoTra.Infrastructure.Manager;

namespace TelvoTra.Infrastructure.Notifications
{
    /// <summary>
    /// 入力ウィンドウ表示要求に使用する、表示イベント受け取り時の処理内容を設定するクラス
    /// </summary>
    public class RegistrationNotification : Notification
    {
        /// <summary>
        /// ユーザ
        /// </summary>
        public string MailAddress { get; set; }

        public string Name { get; set; }

        public string Company { get; set; }

        public string RegistrationKey { get; set; }


        /// <summary>
        /// 入力ウィンドウ登録キャンセル結果かどうか
        /// </summary>
        public bool isCancelled { get; set; }

        /// <summary>
        /// When this is true, RegistrationUtility takes the key path whatever isCancelled holds.
        /// </summary>
        public bool isKeyRegistered { get; set; }

        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public RegistrationNotification()
        {
            // A dialog that closes without changing these flags counts as cancelled with no key,
            // so the registration callback only publishes its closing event.
            isCancelled = true;
            isKeyRegistered = false;
        }
    }

    public static class RegistrationNotificationExtensions
    {
        public static LicenseInfo CreateLicenseInfoFromModel(this RegistrationNotification obj)
        {
            return new LicenseInfo
            {
                Name = obj.Name,
                Email = obj.MailAddress,
                CompanyName = obj.Company,
                ValidationCode = obj.RegistrationKey
            };
        }
    }
}
