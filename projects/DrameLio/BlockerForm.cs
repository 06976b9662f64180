/*
 * Runs the hardware and users tabs of the Blocker form: button states, controller address and
 * network changes, loading users, groups and the program's single timetable, editing users and
 * groups, granting groups access to places, and sending tables to controllers. Editing shares two
 * pieces of state. LastAdminAction holds the add or edit in progress and picks which buttons
 * setHardwareTabButtons and SetUsersTabButtons enable. CurrentBlockerState is set to UpdatingEdits
 * while loaders and selection handlers fill controls, so UserDataChanged, which acts only in
 * Ready, ignores those filled-in values. Saves and end-of-edit handlers reset LastAdminAction to
 * None and call the matching button method again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Castle.ActiveRecord;
using log4net;
using GemBox.Spreadsheet;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.CustomComponents;
using Fentevo.Domain;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Utils;
using Translations = Fentevo.FentevoLib.Translations;
using PelmeRia;
using PelmeRia.Manager;
using FentevoObject = Fentevo.DomainMapper.FentevoObject;
using System.Text.RegularExpressions;
using Fentevo.Application;
using Fentevo.DomainMapper;

namespace DrameLio
{
    public partial class Blocker : Form
    {
        /// <summary>
        /// Sets every hardware-tab button from LastAdminAction. During an update or add, the
        /// buttons that change the tree's structure are disabled and only save and cancel, plus the
        /// finder buttons when adding, stay usable. With no action, the buttons follow the selected
        /// tree node.
        /// </summary>
        private void setHardwareTabButtons()
        {
            switch (LastAdminAction)
            {               
                // While a controller is being updated, changing its address is the only structural
                // action allowed alongside save and cancel.
                case AdminActions.UpdateController:
                    btnFindControlelrs.Enabled = false;
                    btnFindCommunication.Enabled = false;
                    btnAddController.Enabled = false;
                    btnNet.Enabled = false;
                    btnAddReader.Enabled = false;
                    btnRemoveController.Enabled = false;
                    btnRemoveReader.Enabled = false;
                    btnChangeControllerAddress.Enabled = true;
                    btnHwSave.Enabled = true;
                    btnHwCancel.Enabled = true;
                    break;

                case AdminActions.UpdateCommunication:
                case AdminActions.UpdateReader:
                    btnFindControlelrs.Enabled = false;
                    btnFindCommunication.Enabled = false;
                    btnAddController.Enabled = false;
                    btnAddReader.Enabled = false;
                    btnRemoveController.Enabled = false;
                    btnRemoveReader.Enabled = false;
                    btnChangeControllerAddress.Enabled = false;
                    btnHwSave.Enabled = true;
                    btnHwCancel.Enabled = true;
                    btnNet.Enabled = false;
                    break;

                // Adding a controller keeps the find buttons on so a controller can be searched
                // for before saving.
                case AdminActions.AddController:
                    btnFindControlelrs.Enabled = true;
                    btnFindCommunication.Enabled = true;
                    btnAddController.Enabled = false;
                    btnAddReader.Enabled = false;
                    btnRemoveController.Enabled = false;
                    btnRemoveReader.Enabled = false;
                    btnChangeControllerAddress.Enabled = false;
                    btnHwSave.Enabled = true;
                    btnHwCancel.Enabled = true;
                    btnNet.Enabled = false;
                    break;

                // This case leaves btnNet in whatever state it already had.
                case AdminActions.AddReader:
                    btnFindControlelrs.Enabled = true;
                    btnFindCommunication.Enabled = true;
                    btnAddController.Enabled = false;
                    btnAddReader.Enabled = false;
                    btnRemoveController.Enabled = false;
                    btnRemoveReader.Enabled = false;
                    btnChangeControllerAddress.Enabled = false;
                    btnHwSave.Enabled = true;
                    btnHwCancel.Enabled = true;
                    break;

                case AdminActions.None:
                default:
                    btnFindControlelrs.Enabled = true;
                    btnFindCommunication.Enabled = true;
                    btnAddController.Enabled = true;
                    btnChangeControllerAddress.Enabled = false;

                    // The type check is an exact match on the node's Tag, so it runs only after
                    // SelectedNode has been confirmed non-null.
                    if (treeHardware.SelectedNode != null && treeHardware.SelectedNode.Tag.GetType() == typeof(Controller))
                    {
                        btnRemoveController.Enabled = true;
                        btnAddReader.Enabled = true;

                        Controller selectedController = (Controller)treeHardware.SelectedNode.Tag;
                        // The network settings button is offered only for controllers whose Type
                        // appears in FentevoDevices.V9NetControllers.
                        if (FentevoDevices.V9NetControllers.Contains(selectedController.Type))
                        {
                            btnNet.Enabled = true;
                        }
                        else
                        {
                            btnNet.Enabled = false;
                        }
                    }
                    else
                    {
                        btnRemoveController.Enabled = false;
                        btnAddReader.Enabled = false;
                    }

                    if (treeHardware.SelectedNode != null && treeHardware.SelectedNode.Tag.GetType() == typeof(Reader))
                    {
                        btnRemoveReader.Enabled = true;
                    }
                    else
                    {
                        btnRemoveReader.Enabled = false;
                    }

                    // Save and cancel only make sense while an edit is in progress, so they are
                    // off in the idle state.
                    btnHwSave.Enabled = false;
                    btnHwCancel.Enabled = false;
                    break;
            }
        }

        /// <summary>
        /// Sends a change-address operation to the selected controller, then saves the hardware
        /// tab. The status timer is paused for the whole exchange and restarted at the end.
        /// </summary>
        private void btnChangeControllerAddress_Click(object sender, EventArgs e)
        {
            Controller c = GetSelectedController();
            // Stopping the status timer keeps its periodic handler from running while the
            // operation is waiting on the controller.
            timerHardwareStatus.Stop();

            FentevoData jData = new FentevoData();
            jData.Add("Address", nudControlerAddress.Value.ToString());

            FentevoOperationChangeAddress op = new FentevoOperationChangeAddress(Convert.ToInt32(nudControlerAddress.Value));
            // The operation is started on the thread pool with a 10000 timeout argument, and the
            // handler waits for it to finish before it saves.
            Task.Run(() => HardwareManager.Instance.FENVIRO.ExecuteOperation(c.Id, op, 10000)).Wait();

            // Calling the save handler with null arguments reuses its save logic after the address
            // has been changed on the device.
            btnHwSave_Click(null, null);

            timerHardwareStatus.Start();
        }

        /// <summary>
        /// Resolves the controller for the selected tree node. A controller node returns its own
        /// Tag. A reader node returns its parent node's Tag, because readers sit under their
        /// controller. Any other Tag type gives null. SelectedNode must be non-null.
        /// </summary>
        private Controller GetSelectedController()
        {
            if (treeHardware.SelectedNode.Tag.GetType() == typeof(Controller))
            {
                Controller result = (Controller)treeHardware.SelectedNode.Tag;
                return result;
            }
            else if (treeHardware.SelectedNode.Tag.GetType() == typeof(Reader))
            {
                Reader reader = (Reader)treeHardware.SelectedNode.Tag;
                Controller c = (Controller)treeHardware.SelectedNode.Parent.Tag;
                return c;
            }
            return null;
        }

        /// <summary>
        /// Opens the network settings dialog for the selected controller with the status timer
        /// paused. On OK it reloads the hardware tree and tries to select the node whose Id matches
        /// the edited controller.
        /// </summary>
        private void btnNet_Click(object sender, EventArgs e)
        {
            timerHardwareStatus.Stop();

            Controller c = GetSelectedController();

            BlockerNetSettings frmSettings = new BlockerNetSettings(c);
            if (frmSettings.ShowDialog() == DialogResult.OK)
            {
                // The timer is restarted before LoadHardware so polling resumes against the
                // reloaded tree.
                timerHardwareStatus.Start();
                LoadHardware();
                foreach (TreeNode nC in treeHardware.Nodes)
                {
                    foreach (TreeNode nR in nC.Nodes)
                    {
                        if (((Controller)nR.Tag).Id == c.Id)
                        {
                            treeHardware.SelectedNode = nR;
                            break;
                        }
                    }
                }
            }
            else
            {
                timerHardwareStatus.Start();
            }
        }
        /// <summary>
        /// Reloads all users into the user list and the event-filter combo, then selects the first
        /// user so the edit fields show that user's data.
        /// </summary>
        private void LoadUsers()
        {
            // UpdatingEdits makes UserDataChanged ignore the field clearing and refilling below.
            // Without it, loading would look like a user edit.
            CurrentBlockerState = EditorState.UpdatingEdits;

            log.Debug("Loading users...");

            txtUserFirstName.Text = string.Empty;
            txtUserLastName.Text = string.Empty;
            mtxtUserCard.Text = string.Empty;

            Users = FentevoObjectCollection<User>.GetAll();
            // The filter combo binds to a selection wrapper over the same Users list, showing each
            // user by LastAndFirstName, so its items match lstUsers.
            EventsFilterUserSelections = new ListSelectionWrapper<User>(Users, "LastAndFirstName");

			cmbSelectedUsers.DataSource = EventsFilterUserSelections;
			cmbSelectedUsers.DisplayMemberSingleItem = "Name";
			cmbSelectedUsers.DisplayMember = "NameConcatenated";
            cmbSelectedUsers.ValueMember = "Selected";
            cmbSelectedUsers.DataBindings.DefaultDataSourceUpdateMode = DataSourceUpdateMode.OnPropertyChanged;

            lstUsers.Items.Clear();

            lstUsers.BeginUpdate();
            foreach (var u in Users)
            {
                lstUsers.Items.Add(u);
            }
            lstUsers.EndUpdate();

            // Setting index 0 fires lstUsers_SelectedIndexChanged, which fills the edit fields. An
            // empty list instead disables the user data box, because there is nothing to edit.
            if (lstUsers.Items.Count > 0)
            {
                lstUsers.SelectedIndex = 0;
            }
            else
            {
                grbUserData.Enabled = false;
            }

            CurrentBlockerState = EditorState.Ready;
        }

        /// <summary>
        /// Loads access groups into both the group list view and the user's group combo in one
        /// pass, so both hold the same group objects.
        /// </summary>
        private void LoadGroups()
        {
			CurrentBlockerState = EditorState.UpdatingEdits;
            log.Debug("Loading groups...");

            Groups = FentevoObjectCollection<AccessesCollection>.GetAll();
            // At least one group must always exist. If none are stored, a default with a
            // translated name is created and saved first. RemoveGroups keeps the same rule.
            if (Groups.Count == 0)
            {
                AccessesCollection defaultGroup = AccessGroupsRepository.Add(Translations.TranslationManager.Translate("blk_group_of_users", "Group of users", language), AccessCollectionType.Standard);
                Groups.Add(defaultGroup);
            }

            ddlInGroup.Items.Clear();
            ddlInGroup.BeginUpdate();

            lstGroups.Items.Clear();
            lstGroups.BeginUpdate();
            foreach (var g in Groups)
            {
                ListViewItem lItem = new ListViewItem(g.Name);
                lItem.Tag = g;
                lItem.ToolTipText = "Right click to set access to places...";
                lstGroups.Items.Add(lItem);

                ddlInGroup.Items.Add(g);
            }
            // The single column is sized to the list width minus 15 so the names fill the view.
            lstGroups.Columns[0].Width = lstGroups.Width - 15;
            lstGroups.EndUpdate();

            ddlInGroup.EndUpdate();
            if (ddlInGroup.Items.Count > 0)
            {
                ddlInGroup.SelectedIndex = 0;
            }

            CurrentBlockerState = EditorState.Ready;
        }

        /// <summary>
        /// Makes sure the program's one timetable and its one interval exist, creating each by name
        /// if it is missing, and leaves the timetable in BlockerTimetable for the access code.
        /// </summary>
        private void LoadTimetable()
        {
            log.Debug("Loading timetable...");

            var matching = new[]
            {
                NHibernate.Criterion.Restrictions.Eq("Deleted", false),
                NHibernate.Criterion.Restrictions.Eq("Name", TimetableName)
            };

            // The lookup is by Name equal to TimetableName. When several match, the first is used.
            Timetable[] timetables = FentevoObjectCollection<Timetable>.GetAllByProperty("Name", TimetableName).ToArray();
            if (timetables.Count() < 1)
            {
                // Only one timetable for this program
                BlockerTimetable = new Timetable();
                BlockerTimetable.Name = TimetableName;

                // The saved Id is kept on BlockerTimetable, because later accesses reference it
                // through BlockerTimetable.Id.
                BlockerTimetable.Id = TimetablesRepository.Save(BlockerTimetable);
            }
            else
            {
                BlockerTimetable = timetables[0];
            }

            var matching1 = new[]
            {
                NHibernate.Criterion.Restrictions.Eq("Deleted", false),
                NHibernate.Criterion.Restrictions.Eq("Name", IntervalName)
            };

            // The interval is found by IntervalName in the same way. An existing one is used as
            // is.
            Interval[] intervals = FentevoObjectCollection<Interval>.GetAllByProperty("Name", IntervalName).ToArray();
            if (intervals.Count() < 1)
            {
                // Only one interval for this program
                Interval interval = new Interval();
                interval.Type = IntervalTypes.Timetable;
                interval.Name = IntervalName;
                interval.Memo = "DO NOT CHANGE!!! Interval for Blocker program";
                interval.Monday = true;
                interval.Tuesday = true;
                interval.Wednesday = true;
                interval.Thursday = true;
                interval.Friday = true;
                interval.Saturday = true;
                interval.Sunday = true;
                // The minute range 0 to 1439 covers a whole day, 00:00 to 23:59 (23 × 60 + 59 =
                // 1439). Together with all seven days, the interval is always active.
                interval.StartMin = 0;
                interval.StopMin = 1439;

                // The interval is attached to the timetable created or found above, so that
                // timetable has to be resolved first.
                interval.Id = TimetablesRepository.CreateInterval(BlockerTimetable.Id, interval);
            }
            else
            {
                Interval interval = intervals[0];
            }            
        }

		#region Buttons
		/// <summary>
		/// Starts adding a user. A plain string placeholder goes into the user list, and btnUsrSave
		/// later tells it apart from real User items by its type.
		/// </summary>
		private void btnAddUser_Click(object sender, EventArgs e)
		{
			string newUser = "New user";
			lstUsers.Items.Add(newUser);
			lstUsers.SelectedItem = newUser;

            mtxtUserCard.Text = string.Empty;
            txtUserFirstName.Text = "New";
            txtUserLastName.Text = "User";
            ckbKeypadCode.Checked = false;

			LastAdminAction = AdminActions.AddUser;
			// Locking the users, groups and places boxes keeps the selection from moving away from
			// the placeholder until the add is saved.
			grbUsers.Enabled = false;
            grbGroups.Enabled = false;
            grbPlaces.Enabled = false;
			grbUserData.Enabled = true;

			SetUsersTabButtons();
		}

		/// <summary>
		/// Saves an add or an update, chosen by the type of the selected list item. A string is the
		/// add placeholder and a User is an existing user. Card numbers must stay unique: the save
		/// is skipped if another user already holds the card. In every case the boxes are
		/// re-enabled and the action resets to None.
		/// </summary>
		private void btnUsrSave_Click(object sender, EventArgs e)
		{
			if (LastAdminAction == AdminActions.AddUser || LastAdminAction == AdminActions.UpdateUser)
			{
				int selIndex = lstUsers.SelectedIndex;

				// This lookup drives the uniqueness check for both branches.
				var userByCardNumber = UsersRepository.FindByCardNumber(mtxtUserCard.Text);

				if (lstUsers.SelectedItem.GetType() == typeof(string))
				{
					// A new user is created only when no stored user (Id > 0) has this card.
					// Otherwise nothing is written.
					if (userByCardNumber != null && userByCardNumber.Id > 0)
					{
					}
					else
					{
						User newU = BlockerRepository.AddBlockerUser(txtUserFirstName.Text, txtUserLastName.Text, mtxtUserCard.Text, 
                            (AccessesCollection)ddlInGroup.SelectedItem, ckbKeypadCode.Checked);

						LoadUsers();
						lstUsers.SelectedItem = newU;
					}
				}
				else if (lstUsers.SelectedItem.GetType() == typeof(User))
				{
					User u = (User)lstUsers.SelectedItem;

                    // An update passes when the card is unused or belongs to this same user.
                    // Example: user 7 keeps card "1234" and the lookup returns user 7, so the save
                    // goes ahead.
                    if (userByCardNumber == null || userByCardNumber.Id == u.Id)
                    {
					    u.Firstname = txtUserFirstName.Text;
					    u.Lastname = txtUserLastName.Text;
					    u.Card = mtxtUserCard.Text;
                        u.UseKeypad = ckbKeypadCode.Checked;

                        // The update takes a list of group ids, but the form assigns at most one,
                        // the group chosen in the combo. No selection sends an empty list.
                        List<int> gg = new List<int>();

                        if (ddlInGroup.SelectedItem != null)
                        {
                            AccessesCollection selectedG = (AccessesCollection)ddlInGroup.SelectedItem;
                            gg.Add(selectedG.Id);
                        }

						UsersRepository.Update(u, gg);

						LoadUsers();
						lstUsers.SelectedItem = u;
					}
					else
					{
					}
				}
			}
			// These lines run even when a duplicate card blocked the save, so edit mode always
			// ends here.
			grbUsers.Enabled = true;
            grbGroups.Enabled = true;
            grbPlaces.Enabled = true;

			LastAdminAction = AdminActions.None;
			SetUsersTabButtons();
		}

		/// <summary>
		/// Shows the selected user's data and group. The placeholder string leaves the fields
		/// untouched.
		/// </summary>
		private void lstUsers_SelectedIndexChanged(object sender, EventArgs e)
		{
			// UpdatingEdits keeps the field assignments below from being treated as user edits by
			// UserDataChanged.
			CurrentBlockerState = EditorState.UpdatingEdits;

			SetUsersTabButtons();
			if (lstUsers.SelectedItem != null && lstUsers.SelectedItem.GetType() == typeof(User))
			{
				grbUserData.Enabled = true;
				User u = (User)lstUsers.SelectedItem;
				mtxtUserCard.Text = u.Card;
				txtUserFirstName.Text = u.Firstname;
				txtUserLastName.Text = u.Lastname;
                ckbKeypadCode.Checked = u.UseKeypad;
                // Gets the user's groups valid at the current time and reloads each one by Id
                // through AccessGroupsRepository.Get.
                List<AccessesCollection> ua = AccessGroupsRepository.GetAccessCollectionsByUserId(u.Id, DateTime.Now).Select(g => AccessGroupsRepository.Get(g.Id)).ToList();

                if (ua.Count > 0)
                {
                    // The combo selects an item only if ua[0] equals one of its items, which come
                    // from LoadGroups. Only the first group is shown, and no groups clears the
                    // selection with -1.
                    ddlInGroup.SelectedItem = ua[0];
                }
                else
                {
                    ddlInGroup.SelectedIndex = -1;
                }
            }

            CurrentBlockerState = EditorState.Ready;
		}

		/// <summary>
		/// Deletes the selected user after confirmation and reloads the list.
		/// </summary>
		private void btnUsrRemove_Click(object sender, EventArgs e)
		{
			if (lstUsers.Items.Count > 0)
			{
				// The cast relies on SetUsersTabButtons enabling this button only when a real User
				// is selected.
				User u = (User)lstUsers.SelectedItem;
				if (MessageBox.Show(Translations.TranslationManager.Translate("takit_confirm_user_delete", "Do you realy want to delete user", language) + "\r\n" + u, Translations.TranslationManager.Translate("blk_remove_user", "Remove user", language), MessageBoxButtons.YesNo) == DialogResult.Yes)
				{
					UsersRepository.Delete(u.Id);

					LoadUsers();

					LastAdminAction = AdminActions.None;
					SetUsersTabButtons();
				}
			}
		}

        /// <summary>
        /// Adds an unsaved group row and opens its name for in-place editing. The row's null Tag
        /// marks it as new for lstGroups_SubItemEndEditing.
        /// </summary>
        private void btnGroupAdd_Click(object sender, EventArgs e)
        {
			ListViewItem newItem = new ListViewItem("New group");
			lstGroups.Items.Add(newItem);

			LastAdminAction = AdminActions.AddGroup;
			SetUsersTabButtons();

			grbUserData.Enabled = false;

			lstGroups.StartEditing(txtGroupName, newItem, 0);
        }

        /// <summary>
        /// Clicking a group cell opens that cell's editor for renaming, taking the editor from
        /// Editors by sub-item index. It uses the AddGroup action so the same buttons are locked as
        /// for a new group.
        /// </summary>
        private void lstGroups_SubItemClicked(object sender, SubItemEventArgs e)
        {
            LastAdminAction = AdminActions.AddGroup;
            SetUsersTabButtons();

            grbUserData.Enabled = false;

            lstGroups.StartEditing(Editors[e.SubItem], e.Item, e.SubItem);
        }

        /// <summary>
        /// Ends an in-place group edit. On commit, a null Tag creates the group and a group Tag
        /// renames it. On cancel, an unsaved row is dropped. Either way the action resets to None.
        /// </summary>
        private void lstGroups_SubItemEndEditing(object sender, SubItemEndEditingEventArgs e)
        {
			if (!e.Cancel)
			{
				// A new group is saved and added to the user's group combo so it can be chosen
				// right away.
				if (e.Item.Tag == null)
				{
					AccessesCollection newG = AccessGroupsRepository.Add(e.DisplayText, AccessCollectionType.Standard);
					e.Item.Tag = newG;
                    ddlInGroup.Items.Add(newG);
				}
				else if (e.Item.Tag.GetType() == typeof(AccessesCollection))
				{
					AccessesCollection g = (AccessesCollection)e.Item.Tag;
					AccessesCollection updateG = AccessGroupsRepository.Update(g.Id, e.DisplayText, AccessCollectionType.Standard);
					e.Item.Tag = updateG;

                    // The TextChanged handler is detached while the combo item is swapped, so
                    // replacing the renamed group does not trigger UserDataChanged and put the
                    // form into user-edit mode.
                    ddlInGroup.TextChanged -= UserDataChanged;

                    int i = ddlInGroup.Items.IndexOf(g);
					ddlInGroup.Items[i] = updateG;

                    ddlInGroup.TextChanged += UserDataChanged;
                }

                // The edited row is reselected, which also refreshes the context-menu checks
                // through lstGroups_SelectedIndexChanged.
                lstGroups.SelectedItems.Clear();
                lstGroups.SelectedIndices.Add(lstGroups.Items.IndexOf(e.Item));

                grbUsers.Enabled = true;
                grbGroups.Enabled = true;
                grbPlaces.Enabled = true;

                LastAdminAction = AdminActions.None;
                SetUsersTabButtons();
            }
			else 
			{
			    // Only a row without a saved group is removed. A cancelled rename keeps its row.
			    if (e.Item.Tag == null)
			    {
				    e.Item.Remove();
                }

			    // User data editing comes back only if a real user is selected, not the add
			    // placeholder.
			    grbUserData.Enabled = lstUsers.SelectedItem is User;
			    LastAdminAction = AdminActions.None;
			    SetUsersTabButtons();
            }
        }

        private void btnGroupRemove_Click(object sender, EventArgs e)
        {
			RemoveGroups(lstGroups.SelectedItems);
        }

        /// <summary>
        /// Deletes the given groups, asking for each one unless noAsk is set. Each confirmed group
        /// is removed from the store, the list view and the user's group combo.
        /// </summary>
        private void RemoveGroups(ListView.SelectedListViewItemCollection GroupsToDelete, bool noAsk = false)
		{
			// At least one group has to remain. Example: with 3 groups, selecting all 3 is
			// refused, while selecting 2 is allowed.
			if (lstGroups.Items.Count == 1 || GroupsToDelete.Count == lstGroups.Items.Count)
			{
				string message = Translations.TranslationManager.Translate("blk_all_group_delete_warning", "Can't delete all groups. You must have at least one group.", language);
				MessageBox.Show(message, btnGroupRemove.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			foreach (ListViewItem i in GroupsToDelete)
			{
				string msg = Translations.TranslationManager.Translate("blk_ask_group_delete", "Do you realy want to delete group", language);
				if (noAsk || MessageBox.Show(msg + " " + i.Text + "?", btnGroupRemove.Text, MessageBoxButtons.YesNo) == DialogResult.Yes)
				{
					AccessesCollection g = (AccessesCollection)i.Tag;
					AccessGroupsRepository.Delete(g.Id);
					i.Remove();
					ddlInGroup.Items.Remove(g);
				}
			}
		}

		/// <summary>
		/// Handles edits to the user fields. Only in Ready does it put the form into update mode,
		/// locking the other boxes and enabling save and cancel. Programmatic fills made during
		/// UpdatingEdits pass through with no effect.
		/// </summary>
		private void UserDataChanged(object sender, EventArgs e)
		{
            if (CurrentBlockerState == EditorState.Ready)
            {

                IsUserDataChanged = true;


                grbGroups.Enabled = false;
                grbUsers.Enabled = false;
                grbPlaces.Enabled = false;

                LastAdminAction = AdminActions.UpdateUser;
                SetUsersTabButtons();
            }
        }

        /// <summary>
        /// SelectAll is posted with BeginInvoke, so it runs after the masked card box has finished
        /// handling the focus change.
        /// </summary>
        private void UserCardFocus(object sender, EventArgs e)
        {
            this.BeginInvoke((MethodInvoker)(() => { ((MaskedTextBox)sender).SelectAll(); } ));
        }

        /// <summary>
        /// Checking a place in the group context menu grants the selected group access to it on the
        /// program's timetable, under the group's current revision (where the table send reads
        /// group accesses). Unchecking removes every access the group has to that place.
        /// </summary>
        void ToolStripMenuItem1_CheckedChanged(object sender, EventArgs e)
		{
			ToolStripMenuItem ctrl = (ToolStripMenuItem)sender;
			Place p = (Place)ctrl.Tag;
			AccessesCollection group = (AccessesCollection)lstGroups.SelectedItems[0].Tag;
			if (ctrl.Checked)
			{
				Access access = new Access();
				access.AccessGroup = group.Id;
				// The access is tied to the group's revision that is current now.
				access.AccessRevisionId = AccessRevisionsRepository.GetCurrentByGroupId(group.Id, DateTime.Now).Id;
				access.PlaceId = p.Id;
				access.TimetableId = BlockerTimetable.Id;
				access.Action = 1;
				List<int> affectedIds = new List<int>();
				AccessGroupsRepository.AddAccess(access);
			}
			else
			{
				// Every access the group has to this place at the current time is deleted, not
				// only the one created by a check.
				List<Access> accesses = AccessGroupsRepository.GetAccessesForGroup(group.Id, DateTime.Now, new List<int> { p.Id });
				foreach (Access a in accesses)
				{
					AccessGroupsRepository.DeleteAccess(a);
				}
			}
		}

        /// <summary>
        /// Syncs the places context menu with the selected group. Each place item is checked when
        /// the group has an access to that place now.
        /// </summary>
        private void lstGroups_SelectedIndexChanged(object sender, EventArgs e)
        {
            CurrentBlockerState = EditorState.UpdatingEdits;

            SetUsersTabButtons();

            ListView.SelectedListViewItemCollection selection = lstGroups.SelectedItems;
			if (selection != null && selection.Count > 0)
			{
				AccessesCollection g = (AccessesCollection)selection[0].Tag;
				List<int> placeIds = new List<int>();
				foreach (Access a in AccessGroupsRepository.GetAccessesForGroup(g.Id, DateTime.Now))
				{
					placeIds.Add(a.PlaceId);
				}
				foreach (ToolStripMenuItem t in contextMenuGroups.Items)
				{
					Place p = (Place)t.Tag;
					int i = lstPlaces.Items.IndexOf(p);
					// The handler is detached while Checked is set, so syncing the menu does not
					// add or delete accesses.
					t.CheckedChanged -= ToolStripMenuItem1_CheckedChanged;

					if (placeIds.Contains(p.Id))
					{
						t.Checked = true;
					}
					else
					{
						t.Checked = false;
					}

					t.CheckedChanged += ToolStripMenuItem1_CheckedChanged;
				}
			}

            CurrentBlockerState = EditorState.Ready;
        }


        /// <summary>
        /// Sends user tables for all loaded controllers, then polls the background task reports
        /// every 500 ms until none are Working or Waiting. Failures are listed by task name in an
        /// error dialog.
        /// </summary>
        private void btnSendTables_Click(object sender, EventArgs e)
		{
			// The ids of every controller in Controllers are sent, not only the selected one.
			List<int> controllerIds = new List<int>();
			foreach (Controller c in Controllers)
			{
				controllerIds.Add(c.Id);
			}
			if (hm != null)
			{
				if (!hm.WorkInProgress)
				{
					this.Cursor = Cursors.WaitCursor;
					UpdateStatusText(Translations.TranslationManager.Translate("blk_sending_data_to_controllers_please_wait", "Sending data to controllers. Please wait...", language));
					// The task starts only when hm is set and WorkInProgress is false. The two
					// else branches below only report why nothing was sent.
					hm.StartTask_SendUsersForPlaces(false, true, false, false, controllerIds, this);

					List<BackgroundTaskReport> reports = BackgroundTaskManager.GetTaskReports();
					int busyTasks = 0;
					foreach (BackgroundTaskReport r in reports)
					{
						if (r.TaskStatus == BackgroundTaskReport.Status.Working || r.TaskStatus == BackgroundTaskReport.Status.Waiting)
						{
							busyTasks++;
						}
					}

					int errorCounter = 0;
					string err_names = string.Empty;
					// The loop runs at least once, so the status text and one poll happen even
					// when no task was busy at the start.
					do
					{
						Translations.TranslationManager.Translate("blk_sending_tables_operations_in_progress", "Sending tables... Operations in progress:", language);
						UpdateStatusText(Translations.TranslationManager.Translate("blk_sending_tables_operations_in_progress", "Sending tables... Operations in progress:", language) + " " + busyTasks);
						Thread.Sleep(500);
						busyTasks = 0;
						reports = BackgroundTaskManager.GetTaskReports();
						foreach (BackgroundTaskReport r in reports)
						{
							if (r.TaskStatus == BackgroundTaskReport.Status.Working || r.TaskStatus == BackgroundTaskReport.Status.Waiting)
							{
								busyTasks++;
							}
							// Failed and FailedWithException reports both count as errors, and
							// their names are collected for the message.
							if (r.TaskStatus == BackgroundTaskReport.Status.Failed || r.TaskStatus == BackgroundTaskReport.Status.FailedWithException)
							{
								errorCounter++;
								err_names += r.Name + "\r\n";
							}
						}
					} while (busyTasks > 0);

					this.Cursor = Cursors.Default;

					// Any counted error switches the final dialog from the success message to the
					// failure list.
					if (errorCounter > 0)
					{
						string message = Translations.TranslationManager.Translate("blk_some_send_operations_failed", "Some send operations failed:", language) + "\r\n \r\n" + err_names;
						MessageBox.Show(message, Translations.TranslationManager.Translate("mm_send_tables", "Send tables", language), MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
					else
					{
                        Translations.TranslationManager.Translate("blk_tables_succesfuly_send_to_all_controllers", "Tables successfuly sent to all controllers.", language);
						MessageBox.Show(Translations.TranslationManager.Translate("blk_tables_succesfuly_send_to_all_controllers", "Tables successfuly sent to all controllers.", language), Translations.TranslationManager.Translate("mm_send_tables", "Send tables", language), MessageBoxButtons.OK, MessageBoxIcon.Information);
					}
					UpdateStatusText(Translations.TranslationManager.Translate("blk_sending_data_finished", "Sending data finished.", language));
				}
				else
				{
					UpdateStatusText(Translations.TranslationManager.Translate("blk_cant_send_tables_at_moment_hardware_manager_is_busy", "Can't send tables at the moment. Hardware manager is busy.", language));
					MessageBox.Show(Translations.TranslationManager.Translate("blk_cant_send_tables_at_moment_hardware_manager_is_busy", "Can't send tables at the moment. Hardware manager is busy.", language), Translations.TranslationManager.Translate("mm_send_tables", "Send tables", language), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
			else
			{
				UpdateStatusText(Translations.TranslationManager.Translate("blk_cant_send_tables_at_moment_hardware_manager_is_not_active", "Can't send tables at the moment. Hardware manager not active.", language));
				MessageBox.Show(Translations.TranslationManager.Translate("blk_cant_send_tables_at_moment_hardware_manager_is_not_active", "Can't send tables at the moment. Hardware manager not active.", language), Translations.TranslationManager.Translate("mm_send_tables", "Send tables", language), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		#endregion

		#region Enable buttons

		/// <summary>
		/// Sets the users-tab buttons. Defaults come from whether groups exist and whether a real
		/// User is selected, then the switch on LastAdminAction overrides them.
		/// </summary>
		private void SetUsersTabButtons()
		{
			// This is true whenever the group list has items, whether or not one is selected.
			bool isGroupSelected = lstGroups.Items.Count > 0;
			btnAddUser.Enabled = isGroupSelected;
            btnGroupRemove.Enabled = isGroupSelected;

			bool isSelected = (lstUsers.Items.Count > 0 && lstUsers.SelectedItem != null && lstUsers.SelectedItem.GetType() == typeof(User));
			btnUsrRemove.Enabled = isSelected;

			switch (LastAdminAction)
			{
				// Save and cancel stay off while a group is being edited, because group edits end
				// through the in-place editor's end-editing event.
				case AdminActions.AddGroup:
					btnAddUser.Enabled = false;
					btnGroupAdd.Enabled = false;
					btnImport.Enabled = false;
					btnReadCards.Enabled = false;
                    btnGroupRemove.Enabled = false;
					btnUsrRemove.Enabled = false;
					btnUsrCancel.Enabled = false;
					btnUsrSave.Enabled = false;
					break;

				case AdminActions.AddUser:
				case AdminActions.UpdateUser:
					btnAddUser.Enabled = false;
					btnGroupAdd.Enabled = false;
					btnImport.Enabled = false;
					btnReadCards.Enabled = false;
                    btnGroupRemove.Enabled = false;
					btnUsrRemove.Enabled = false;
					btnUsrCancel.Enabled = true;
					btnUsrSave.Enabled = true;
					break;

				// In the idle state, reading cards and removing a user need a real User selected,
				// not the add placeholder.
				case AdminActions.None:
				default:
					btnAddUser.Enabled = true;
					btnGroupAdd.Enabled = true;
					btnImport.Enabled = true;
					btnReadCards.Enabled = isSelected;
                    btnGroupRemove.Enabled = true;
					btnUsrRemove.Enabled = isSelected;
					btnUsrCancel.Enabled = false;
					btnUsrSave.Enabled = false;
					break;
			} 
		}
		#endregion
    }
}
