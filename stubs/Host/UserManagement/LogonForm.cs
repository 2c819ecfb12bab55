// Stand-in for the host's logon dialog (Dionex.Chromeleon.UserManager.UserInterface): a plain form
// with user, password and role that logs on through the user-management stand-in.
namespace Dionex.Chromeleon.UserManager.UserInterface
{
    using System;
    using System.Linq;
    using System.Windows.Forms;
    using Dionex.Chromeleon.Common.Core;
    using Dionex.Chromeleon.Common.UserManagement.Core;
    using Dionex.Chromeleon.Common.UserManagement.Data;
    using Dionex.Chromeleon.Common.UserManagement.Logon;

    public static class UserInterface
    {
        /// <summary>Shows the logon form until the user logs on or cancels.</summary>
        public static void DoLogonDialog()
        {
            using (var form = new LogonForm())
            {
                form.ShowDialog();
            }
        }
    }

    public class LogonForm : Form
    {
        private readonly ComboBox m_User = new ComboBox { Name = "User", Left = 90, Top = 12, Width = 180 };
        private readonly TextBox m_Password = new TextBox { Name = "Password", Left = 90, Top = 42, Width = 180, UseSystemPasswordChar = true };
        private readonly ComboBox m_Role = new ComboBox { Name = "Role", Left = 90, Top = 72, Width = 180, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly Label m_Error = new Label { Name = "Error", Left = 12, Top = 102, Width = 260, Height = 32 };

        public LogonForm()
        {
            Text = "Logon";
            ClientSize = new System.Drawing.Size(284, 170);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            var ok = new Button { Name = "OK", Text = "OK", Left = 110, Top = 138 };
            var cancel = new Button { Name = "Cancel", Text = "Cancel", Left = 195, Top = 138, DialogResult = DialogResult.Cancel };
            m_User.Items.AddRange(LogonData.UserList.Where(u => !u.IsRetired && u.IsInteractive).Select(u => u.Name).ToArray<object>());
            m_User.TextChanged += (s, e) => FillRoles();
            ok.Click += OnOk;
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.AddRange(new Control[]
            {
                new Label { Text = "User", Left = 12, Top = 15, Width = 70 }, m_User,
                new Label { Text = "Password", Left = 12, Top = 45, Width = 70 }, m_Password,
                new Label { Text = "Role", Left = 12, Top = 75, Width = 70 }, m_Role,
                m_Error, ok, cancel
            });
        }

        private void FillRoles()
        {
            m_Role.Items.Clear();
            var user = LogonData.FindFullUserData(m_User.Text);
            if (user == null)
            {
                return;
            }
            var roles = LogonData.AllRoles.Where(r => user.IsRoleMember(r.Id)).ToList();
            m_Role.Items.AddRange(roles.Select(r => r.Name).ToArray<object>());
            m_Role.SelectedIndex = Math.Max(0, roles.FindIndex(r => r.Id == user.DefaultRole));
        }

        private void OnOk(object sender, EventArgs e)
        {
            try
            {
                Role role = LogonData.AllRoles.FirstOrDefault(r => r.Name == (string)m_Role.SelectedItem);
                LogonData.ApplicationType = UserManagementApplicationType.Client;
                LogonData.DoLogon(m_User.Text, m_Password.Text, role, Application.ProductName, false);
                DialogResult = DialogResult.OK;
            }
            catch (UserManagementException ex)
            {
                m_Error.Text = ex.Message;
                m_Password.SelectAll();
            }
        }
    }
}
