/*
 * The XML shape of one user menu entry sent at login. Entries nest through Submenu to form a tree,
 * and every field except Submenu is written as an attribute.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using static Fentevo.Domain.AdminRight;

namespace Fentevo.Rest.Services.AddonModules.UsersLogin
{
    [XmlRoot("jam_users_menu_item")]
    public class UserMenuItem
    {
        /// <summary>
        /// Type on menu item: core - standard codeks url, app - client app url, addon - addon url
        /// </summary>
        public enum UserMenuItemType
        {
            core = 0,
            app = 1,
            addon = 2
        }

        [XmlAttribute("name")]
        public string Name { get; set; }
        [XmlAttribute("position")]
        public int Position { get; set; }
        [XmlAttribute("url")]
        public string Url { get; set; }
        [XmlAttribute("type")]
        public string Type { get; set; }

        [XmlAttribute("disableditem")]
        public bool Disabled { get; set; }
        [XmlAttribute("actionname")]
        public MenuActions ActionName { get; set; }
        /// <summary>
        /// Child items repeat as submenu elements directly inside this one; a null list writes no
        /// children.
        /// </summary>
        [XmlElement("submenu")]
        public List<UserMenuItem> Submenu { get; set; }

        /// <summary>
        /// A new item starts disabled, with an empty Type and ActionName unknown, so it shows as
        /// enabled only once a caller sets Disabled to false.
        /// </summary>
        public UserMenuItem()
        {
            Type = string.Empty;
            ActionName = MenuActions.unknown;
            Disabled = true;
        }
    }
}
