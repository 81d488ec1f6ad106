using BrareMex.NetStd.Lockers.MobileApp.Models.Core;
using System.Collections.Generic;

namespace BrareMex.NetStd.Lockers.MobileApp.ViewModels
{
	/// <summary>
	/// A group of lockers for list binding, labelled by its header.
	/// </summary>
	public class LockerList : List<LockerOwnership>
	{
		public string Header { get; set; }
		public LockerList(List<LockerOwnership> lockers) : base(lockers) { }
	}
}
