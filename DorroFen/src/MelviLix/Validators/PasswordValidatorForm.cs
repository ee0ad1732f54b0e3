/*
 * Password confirmation dialog: clicking OK copies the typed text into Password, sets DialogResult
 * to OK and closes the form.
 */
using System;
using System.Windows.Forms;

namespace MelviLix.Validators {
  public partial class PasswordValidatorForm : Form {
    public string Password;

    public PasswordValidatorForm() {
      InitializeComponent();
    }

    private void button1_Click(object sender, EventArgs e) {
      Password = textBoxPassConfirm.Text;
      this.DialogResult = DialogResult.OK;
      this.Close();
    }
  }
}
