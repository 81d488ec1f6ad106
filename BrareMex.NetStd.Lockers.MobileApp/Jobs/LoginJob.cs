/*
 * Handles sign-in, sign-out and account update against the API through one ApiJob, keeping the
 * server-issued login key in secure storage so later requests can send it. Login stores the key
 * only when the response carries a non-empty one. Logout posts that key, then removes it, calls
 * UserFactory.Reset and pops to the root page, whatever the server answered.
 */
using Acr.UserDialogs;
using BrareMex.NetStd.Lockers.MobileApp.Factories;
using BrareMex.NetStd.Lockers.MobileApp.Models.Core;
using BrareMex.NetStd.Lockers.MobileApp.ViewModels;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace BrareMex.NetStd.Lockers.MobileApp.Jobs
{
    public class LoginJob
    {
        private readonly ApiJob job;

        public LoginJob()
        {
            job = new ApiJob();
        }

        public async Task<LoginResult?> Login(LoginPageViewModel model)
        {
            // An empty login or password returns null with no request and no loading overlay.
            if (string.IsNullOrEmpty(model?.Login) || string.IsNullOrEmpty(model?.Password))
            {
                return null;
            }

            UserDialogs.Instance.ShowLoading("Connexion en cours...");
            var ret = await job.PostAsync<LoginResult>(job.GenerateUrl("Login/Index"), model!.ToDictionary());
            
            if (!string.IsNullOrEmpty(ret?.LoginKey))
            {
                await SecureStorage.SetAsync(Constants.SecureStorageLoginKey, ret!.LoginKey);
            }
            
            UserDialogs.Instance.HideLoading();
            return ret;
        }

        public async Task<bool> Logout()
        {
            UserDialogs.Instance.ShowLoading("Déconnexion...");
            var ret = await job.PostAsync(job.GenerateUrl("Login/Logout"), new LogoutPageViewModel()
            {
                LoginKey = await SecureStorageFactory.Get(Constants.SecureStorageLoginKey)
            }.ToDictionary());
            SecureStorage.Remove(Constants.SecureStorageLoginKey);
            UserFactory.Reset();
            await App.MainNavigation!.PopToRootAsync();
            UserDialogs.Instance.HideLoading();

            // True only when the logout post got a success status; the local sign-out has already
            // happened either way.
            return ret != null;
        }

        public async Task<bool> Update(LogoutPageViewModel model)
        {
            return await job.PostAsync(job.GenerateUrl("Login/Update"), model.ToDictionary()) != null;
        }
    }
}
