/*
 * Collects a four-part code for a locker ownership, with flags for disconnecting the client and
 * clearing the owner on close, and exposes the joined code; CodeFinish raises CodeFinished for any
 * listeners.
 */
using BrareMex.NetStd.Lockers.MobileApp.Factories;
using BrareMex.NetStd.Lockers.MobileApp.Models;
using BrareMex.NetStd.Lockers.MobileApp.Models.Core;
using CommunityToolkit.Mvvm.ComponentModel;
using System;

namespace BrareMex.NetStd.Lockers.MobileApp.ViewModels
{
	public partial class CodeViewModel: AbstractViewModel
	{
		[ObservableProperty]
		LockerOwnership locker;
		[ObservableProperty]
		bool disconnectClientOnClose;
		[ObservableProperty]
		bool clearOwner;
		[ObservableProperty]
		string code1;
		[ObservableProperty]
		string code2;
		[ObservableProperty]
		string code3;
		[ObservableProperty]
		string code4;

		public event EventHandler CodeFinished;
		public void CodeFinish()
		{
			CodeFinished?.Invoke(this, new EventArgs());
		}

		/// <summary>
		/// String concatenation treats null parts as empty, so after ResetCode this yields an empty
		/// string.
		/// </summary>
		public string Code => Code1 + Code2 + Code3 + Code4;

		public void ResetCode()
		{
			Code1 = null;
			Code2 = null;
			Code3 = null;
			Code4 = null;
		}
	}
}
