/*
 * Shows one locker ownership in a popup and, on submit, posts the bound object so its custom name
 * is saved, closing only when the post succeeds.
 */
using System;
using Xamarin.Forms.Xaml;
using BrareMex.NetStd.Lockers.MobileApp.Models.Core;
using BrareMex.NetStd.Lockers.MobileApp.Factories;
using BrareMex.NetStd.Lockers.MobileApp.Jobs;

namespace BrareMex.NetStd.Lockers.MobileApp.Views.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LockerDetail : AbstractPopup
    {
        public LockerOwnership Model;
        public LockerDetail(LockerOwnership model)
        {
            InitializeComponent();
            Model = model;
            BindingContext = Model;
        }

        private async void SubmitEditLocker_Clicked(object sender, EventArgs e)
        {
            // The whole ownership object is posted, as the binding context holds the view's edits.
            var res = await new SyncJob().Post("Locker", "CustomName", Model);
            if (res)
            {
                Close();
                return;
            }
            // On failure the popup stays open with its edits.
            ToastFactory.ToastError(TranslationFactory.Translate("error_occurred"));
        }
    }
}
