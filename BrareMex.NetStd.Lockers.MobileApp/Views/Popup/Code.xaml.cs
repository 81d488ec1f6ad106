/*
 * Collects a numeric locker code one digit per entry box, sends it over the app's shared WebSocket
 * client, and closes when the server answers. The constructor hooks the view model's finish event
 * and the client's error and open-result events, and OnDisappearing unhooks the client events.
 * Each typed digit moves focus to the next entry. Filling the last entry calls the view model's
 * CodeFinish, whose CodeFinished event sends OpenLocker and then resets the code. An invalid-code
 * error keeps the popup open for another try, while any other error, or any open result, closes
 * it.
 */
using BrareMex.NetStd.Lockers.MobileApp.Controls;
using BrareMex.NetStd.Lockers.MobileApp.Factories;
using BrareMex.NetStd.Lockers.MobileApp.Models.Core;
using BrareMex.NetStd.Lockers.MobileApp.ViewModels;
using BrareMex.NetStd.Lockers.MobileApp.WebSocket;
using BrareMex.NetStd.Lockers.MobileApp.WebSocket.Models;
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrareMex.NetStd.Lockers.MobileApp.Views.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Code : AbstractPopup
    {
        CodeViewModel model = new CodeViewModel();

        public Code(LockerOwnership locker, bool disconnectClientOnClose = false)
        {
            InitializeComponent();

            // A null locker closes the popup before any event is hooked, so the client never calls
            // back into it.
            if (locker is null)
            {
                Close();
                return;
            }

            locker.Loading = false;

            model.Locker = locker;

            model.CodeFinished += Model_CodeFinished;
            model.DisconnectClientOnClose = disconnectClientOnClose;
            BindingContext = model;

            App.client.ErrorReceived += Client_ErrorReceived;
            App.client.OpenLockerResultReceived += Client_OpenLockerResultReceived;
        }

        private void Client_OpenLockerResultReceived(bool success)
        {
            Close();
        }

        /// <summary>
        /// When the caller asked for it, the shared client is disconnected and awaited before the
        /// base close runs.
        /// </summary>
        internal async override void Close()
        {
            if (model.DisconnectClientOnClose)
                await App.client.Disconnect();

            base.Close();
        }

        private void Client_ErrorReceived(Models.Enums.WebSocketErrors error)
        {
            // Only CodeInvalid keeps the popup open: it shows a toast and refocuses the input so
            // the user can type again.
            if(error == Models.Enums.WebSocketErrors.CodeInvalid)
            {
                ToastFactory.ToastError(TranslationFactory.Translate("code_incorrect"));
                ShowKeyboard();
            }
            else Close();
        }

        private async void Model_CodeFinished(object sender, EventArgs e)
        {
            await App.client.OpenLocker(new OpenLockerWebSocketModel()
            {
                LockerOwnershipId = model.Locker.Id,
                Code = model.Code,
                ClearOwner = model.ClearOwner
            });

            await System.Threading.Tasks.Task.Delay(100);
            model.ResetCode();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            ShowKeyboard();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // A closed popup stops answering the client, so the next popup's code is not
            // handled twice.
            App.client.ErrorReceived -= Client_ErrorReceived;
            App.client.OpenLockerResultReceived -= Client_OpenLockerResultReceived;
        }

        void ShowKeyboard()
        {
            // Calling this while Code1 already has focus takes focus away instead of giving it.
            if (!Code1.IsFocused) Code1.Focus();
            else Code1.Unfocus();
        }

        private void CodeForm_Tapped(object sender, EventArgs e)
        {
            ShowKeyboard();
        }

        private void Code_TextChanged(object sender, TextChangedEventArgs e)
        {
            var codeEntry = (sender as Entry);
            if (string.IsNullOrEmpty(e.NewTextValue)) return;

            // Non-numeric input such as "a" clears the box instead of advancing.
            if (!int.TryParse(e.NewTextValue, out int value))
            {
                codeEntry.Text = string.Empty;
                return;
            }

            // Keeps only the last character, so typing "7" into a box that holds "4" leaves "7".
            if (e.NewTextValue.Length > 0) codeEntry.Text = e.NewTextValue.Substring(e.NewTextValue.Length - 1);

            // The entries are siblings in one StackLayout, and their order there is the digit
            // order of the code.
            var children = (codeEntry.Parent as StackLayout).Children;
            var nextIndex = children.IndexOf(codeEntry) + 1;

            // There is no entry after the last one, so the code is complete and handed to the view
            // model.
            if(nextIndex >= children.Count())
            {
                model.CodeFinish();
                return;
            }

            (children[nextIndex] as DefaultEntry).Focus();
        }

        private void Code_OnBackspace(object sender, EventArgs e)
        {
            var codeEntry = (sender as Entry);

            var children = (codeEntry.Parent as StackLayout).Children;
            // Backspace clears the previous box and moves focus there; on the first box it does
            // nothing.
            var backIndex = children.IndexOf(codeEntry) - 1;

            if (backIndex < 0) return;

            (children[backIndex] as DefaultEntry).Text = string.Empty;
            (children[backIndex] as DefaultEntry).Focus();
        }
    }
}
