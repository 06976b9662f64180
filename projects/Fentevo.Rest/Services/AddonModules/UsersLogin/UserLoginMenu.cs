using Fentevo.Application.Managers;
using Fentevo.FentevoLib.Utils;

namespace Fentevo.Rest.Services.AddonModules.UsersLogin;

public partial class UserLoginController
{
	/// <summary>
	/// The employee's menu: the addons and apps that open from the users' login page, each enabled
	/// when its licence is held (as the admin menu of LoginController lists them).
	/// </summary>
	private List<UserMenuItem> fillUserMenuItem(Domain.User user)
	{
		var menu = new List<UserMenuItem>();
		int position = 1;

		foreach (FentevoAddonsItem addon in FentevoAddonsNumber.AddonsList.Where(a => a.AddonNumber > 0 && !string.IsNullOrEmpty(a.StartUrl)))
		{
			menu.Add(new UserMenuItem
			{
				Name = addon.Name,
				Position = position++,
				Url = addon.StartUrl,
				Type = UserMenuItem.UserMenuItemType.addon.ToString(),
				Disabled = !CodeksConfigManager.haveLicense(FentevoApplicationNumber.CodeksAddons, addon.AddonNumber),
			});
		}

		foreach (FentevoAppsItem app in FentevoAppsNumber.AppsList.Where(a => a.AppNumber > 0 && !string.IsNullOrEmpty(a.StartUrl)))
		{
			menu.Add(new UserMenuItem
			{
				Name = app.Name,
				Position = position++,
				Url = app.StartUrl,
				Type = UserMenuItem.UserMenuItemType.app.ToString(),
				Disabled = !CodeksConfigManager.haveLicense(FentevoApplicationNumber.CodeksApps, app.AppNumber),
			});
		}

		return menu;
	}
}
