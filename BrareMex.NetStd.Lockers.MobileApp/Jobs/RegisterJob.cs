/*
 * Posts registration and phone-code requests through one ApiJob, showing a loading overlay around
 * each request and returning the deserialized RegisterResult, or null when the request or its
 * status check fails.
 */
using Acr.UserDialogs;
using BrareMex.NetStd.Lockers.MobileApp.Models.Core;
using BrareMex.NetStd.Lockers.MobileApp.ViewModels;
using BrareMex.NetStd.Lockers.MobileApp.ViewModels.Register;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrareMex.NetStd.Lockers.MobileApp.Jobs;

public class RegisterJob
{
    private readonly ApiJob job;

    public RegisterJob()
    {
        job = new ApiJob();
    }

    public async Task<RegisterResult?> Register(RegisterPageViewModel model)
    {
        UserDialogs.Instance.ShowLoading("Chargement...");
        // The form is built by hand with exactly these four fields, so any other field of the view
        // model is not sent.
        Dictionary<string, string> datas = new()
        {
            {
                "Name", model.Name
            },
            {
                "Firstname", model.Firstname
            },
            {
                "Email", model.Email
            },
            {
                "Password", model.Password
            }
        };
        RegisterResult? ret = await job.PostAsync<RegisterResult>(job.GenerateUrl("Register/Index"), datas);
        UserDialogs.Instance.HideLoading();

        return ret;
    }

    public async Task<RegisterResult?> PhoneCode(UpdatePhoneNumberViewModel model)
    {
        UserDialogs.Instance.ShowLoading("Chargement...");
        // Unlike Register, this relies on the view model's own ToDictionary for the form fields.
        RegisterResult? ret = await job.PostAsync<RegisterResult>(job.GenerateUrl("Register/PhoneCode"), model.ToDictionary());
        UserDialogs.Instance.HideLoading();
        
        return ret;
    }
}
