/*
 * Holds a user's display name, designation and department as plain settable strings, with no logic
 * of its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Acr.UserDialogs;
using Telerik.XamarinForms.DataControls.ListView;

namespace PelraVel.Views
{
	public class MenuPageViewModel
	{
		/// <summary>
		/// All three properties stay null until a caller assigns them.
		/// </summary>
		public string UserDisplayName { set; get; }
		public string UserDesignation { set; get; }
		public string UserDepartment  { set; get; }
		
	}

}
