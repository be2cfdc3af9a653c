/*
 * Runs the user registration dialog. It refreshes the deep validation, prefills a
 * RegistrationNotification from the stored license details, publishes ShowRegisterDialogEvent and
 * raises the request. The callback follows the dialog result: an entered key is saved, checked
 * online and then kept or removed; a submission without a key sends the user details to the
 * service; a cancel does neither. Every path ends by publishing ShowStartViewEvent.
 */
using Prism.Events;
using Prism.Interactivity.InteractionRequest;
using System.Threading.Tasks;
using System.Windows;
using TelvoTra.Infrastructure.Interfaces;
using TelvoTra.Infrastructure.Manager.UserTracking.Events;
using TelvoTra.Infrastructure.Notifications;

namespace TelvoTra.Infrastructure.Manager
{
    public class RegistrationUtility
    {
        public static async Task InputNotificationExecute(
            IEventAggregator ea, IRegistration registration, InteractionRequest<RegistrationNotification> inputNotificationRequest
            )
        {
            var notification = new RegistrationNotification { Title = "ユーザー登録情報" };

            // 入力ウィンドウに値を渡す
            await registration.isRegistered(doDeepValidation: true);
            // The awaited check above is kept only for its side effects, and the fields are filled
            // whenever license details exist, even with an unvalidated code.
            var info = registration.GetLicenseInfo();
            if (info != null)
            {
                notification.Name = info.Name;
                notification.MailAddress = info.Email;
                notification.Company = info.CompanyName;
                notification.RegistrationKey = info.ValidationCode;
            }

            ea.GetEvent<ShowRegisterDialogEvent>().Publish(); // ウインドウ表示運用の都合でイベント発行はここに
            inputNotificationRequest.Raise(notification, async result => // ウィンドウ表示
            {
                // A key entry takes precedence over isCancelled. The key is saved before the check
                // because, in LicenseManager, isRegistered reads the code from the registry.
                if (result.isKeyRegistered)
                {
                    var newlic = result.CreateLicenseInfoFromModel();
                    // 認証キー更新
                    registration.RegistRegistry(newlic);

                    // 入力した認証キーが正しいか確認
                    var registResult = await registration.isRegistered(doDeepValidation: true);
                    if (registResult)
                    {
                        ea.GetEvent<UserUpdatedEvent>().Publish(newlic);
                        ea.GetEvent<RegisterEvent>().Publish(true);
                        MessageBox.Show(@"レジストレーションキーが正しく設定されました", @"ご登録ありがとうございます", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    else
                    {
                        // 認証キーが間違っている場合は削除
                        newlic.ValidationCode = null;
                        // Only the code is removed; the non-empty name, mail address and company
                        // just entered stay stored.
                        registration.RegistRegistry(newlic); // 認証キーを削除して保存
                        ea.GetEvent<RegisterEvent>().Publish(null);

                        MessageBox.Show(@"入力されたレジストレーションキーが不正です", @"登録未完了", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
                else
                if (!result.isCancelled)
                {
                    // The confirmation message appears whether or not RegistLicenseInfo reports
                    // success.
                    var newlic = result.CreateLicenseInfoFromModel(); 
                    ea.GetEvent<RequestRegisterKeyEvent>().Publish(newlic); 
                    await registration.RegistLicenseInfo(newlic).ConfigureAwait(false); // ユーザー情報送信
                    MessageBox.Show("ユーザー登録を行いました。\nご指定のメールアドレスにレジストレーションキーが送付されますのでご確認ください。", @"登録完了", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }

                ea.GetEvent<ShowStartViewEvent>().Publish(); // ウインドウ表示運用の都合でイベント発行はここに
            });
        }
    }
}
