/*
 * View model state for an app link: the link, its apiary and a domain-validity flag, plus two
 * translated messages filled in from the apiary.
 */
using BrareMex.NetStd.Lockers.MobileApp.Factories;
using BrareMex.NetStd.Lockers.MobileApp.Models;
using BrareMex.NetStd.Lockers.MobileApp.Models.Core;
using CommunityToolkit.Mvvm.ComponentModel;
using Newtonsoft.Json;
using System;

namespace BrareMex.NetStd.Lockers.MobileApp.ViewModels
{
	public partial class AppLinkViewModel : AbstractViewModel
	{
		[ObservableProperty]
		private Uri appLink;

		/// <summary>
		/// Changing this also raises change notices for both message properties, because they are
		/// computed from it and have no backing field.
		/// </summary>
		[ObservableProperty]
		[NotifyPropertyChangedFor(nameof(ContentText))]
		[NotifyPropertyChangedFor(nameof(ContentSubText))]
		private Apiary apiary;

		[ObservableProperty]
		bool isDomainValid;
		/// <summary>
		/// Apiary null formats as empty.
		/// </summary>
		public string ContentText => string.Format(TranslationFactory.Translate("applink_content"), Apiary?.Name);
		/// <summary>
		/// Like ContentText, a null apiary leaves the customer-name slot empty.
		/// </summary>
		public string ContentSubText => string.Format(TranslationFactory.Translate("applink_domaininvalid"), Apiary?.CustomerName);
	}
}
