/*
 * Shows a sign-in window that compares the typed pair with the pair in Login.xml beside the
 * executable. On a match it sets the public isLoggined flag and closes, so the code that opened it
 * can read the result.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using eAttendance.Core;

namespace OracleDataImport
{
    public class frmLogin : Form
    {
        public bool isLoggined = false;

        private TextBox txtUserName;
        private TextBox txtPassword;
        private Button btnLogin;
        private Label label1;
        private Label label2;
        private IContainer components = null;

        public frmLogin()
        {
            InitializeComponent();
        }

        private void btnLogin_Click(object sender, EventArgs e)
        {
            // The file is read again on every click, so edits to Login.xml take effect without a
            // restart.
            ReadWriteSetupOnline rwLogIn = new ReadWriteSetupOnline(Application.StartupPath + "\\Login.xml");
            // The comparison is exact and case-sensitive; empty boxes match only empty stored
            // values.
            if (txtUserName.Text == rwLogIn.UserName && txtPassword.Text == rwLogIn.Password)
            {
                isLoggined = true;
                this.Close();
            }
            else
                MessageBox.Show("Invalid user name or password");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.txtUserName = new TextBox();
            this.txtPassword = new TextBox();
            this.btnLogin = new Button();
            this.label1 = new Label();
            this.label2 = new Label();
            this.SuspendLayout();
            // 
            // txtUserName
            // 
            this.txtUserName.Location = new Point(100, 29);
            this.txtUserName.Name = "txtUserName";
            this.txtUserName.Size = new Size(200, 20);
            this.txtUserName.TabIndex = 0;
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new Point(100, 62);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.Size = new Size(200, 20);
            this.txtPassword.TabIndex = 1;
            // 
            // btnLogin
            // 
            this.btnLogin.Location = new Point(100, 98);
            this.btnLogin.Name = "btnLogin";
            this.btnLogin.Size = new Size(127, 43);
            this.btnLogin.TabIndex = 2;
            this.btnLogin.Text = "Login";
            this.btnLogin.UseVisualStyleBackColor = true;
            this.btnLogin.Click += new EventHandler(this.btnLogin_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(20, 32);
            this.label1.Name = "label1";
            this.label1.Size = new Size(60, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "User Name";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(20, 65);
            this.label2.Name = "label2";
            this.label2.Size = new Size(53, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "Password";
            // 
            // frmLogin
            // 
            this.AcceptButton = this.btnLogin;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(340, 160);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnLogin);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.txtUserName);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmLogin";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Login";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
