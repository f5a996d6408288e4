using System.Linq;
using System.Windows.Forms;

namespace Velnerio.User2
{
    // After sign-up: the first company (with its financial year and system accounts, as AddEditCompanyForm adds them);
    // then back to the login window.
    public class AddFirstCompanyForm : AddEditCompanyForm
    {
        public AddFirstCompanyForm()
        {
            this.Text = "Your Company - VelneRio";
        }

        protected override void Saved()
        {
            MessageBox.Show("Company saved. Please log in.", "VelneRio", MessageBoxButtons.OK, MessageBoxIcon.Information);
            var login = Application.OpenForms.OfType<LoginForm>().FirstOrDefault() ?? new LoginForm();
            login.Show();
            this.Close();
        }
    }
}
