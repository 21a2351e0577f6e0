/*
 * A license key form that makes and checks keys of the form "L ddd-L ddd-L ddd-L ccc-company"
 * (written without spaces). Each of the first three groups is a letter and three digits, and each
 * has one check digit from generateCheckSum. The fourth group is a random letter followed by those
 * three check digits. btnGenerate_Click builds the first four groups. btnVerifyCode_Click
 * recomputes the check digits and, on a match, saves the verified flag and company name to
 * DataImportSetup.xml and opens frmMain.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using eAttendance.Core;

namespace OracleDataImport
{
    public class VerifyKey : Form
    {
        string character;
        /// <summary>
        /// Holds the fourth key group last built by btnGenerate_Click.
        /// </summary>
        string checksum;
        string numeric;

        private TextBox textBox1;
        private Button btnGenerate;
        private Button btnVerifyCode;
        private TextBox txtCode;
        private TextBox textBox3;
        private Label label1;
        private IContainer components = null;

        public VerifyKey()
        {
            InitializeComponent();
        }

        private string[] getCode()
        {
            string charCode;
            
            Random random = new Random();
            // Next's upper bound is exclusive, so the letter is A to Z and each digit below is 0
            // to 8.
            int charCodeNumber = random.Next(0, 26);
            charCode = ((char)(65+charCodeNumber)).ToString();

            int p1 = random.Next(0, 9);
            int p2 = random.Next(0, 9);
            int p3 = random.Next(0, 9);

            int checksum = generateCheckSum(charCodeNumber, p1, p2, p3);

            string[] arrKey = { (charCode + p1.ToString() + p2.ToString() + p3.ToString()), (checksum.ToString()) };

            return arrKey;
        }

        /// <summary>
        /// Weights the digits 2,1,2,1,2 and adds the digits of each product. It reduces the sum to
        /// one digit and returns 10 minus it. For letter D (3) with 1,2,3: 13 splits to 1,3, giving
        /// 2+3+2+2+6=15, then 6, returning 4. The first digit is at least 1, so the result is
        /// always 1 to 9, one character.
        /// </summary>
        private int generateCheckSum(int charCodeNumber,int p1,int p2,int p3)
        {
            charCodeNumber = charCodeNumber + 10;
            int i1 = (int)(charCodeNumber / 10);
            int i2 = (int)(charCodeNumber % 10);

            int[] epArr = { i1, i2, p1, p2, p3 };

            int x=2;
            int checksum = 0;
            foreach (int y in epArr)
            {
                int xy = 0;
                int v = y * x;
                if (v > 9)
                {
                    int c1 = v % 10;
                    int c2 = (int)(v / 10);

                    xy = c1 + c2;
                }
                else {
                    xy = v;
                }
                checksum = checksum + xy;

                x = (x == 2) ? 1 : 2;
            }
            if (checksum > 9)
            {
                checksum = generateSingleDigit(checksum);
            }
            checksum = 10 - checksum;

            return checksum;
        }

        /// <summary>
        /// Adds decimal digits repeatedly until one digit remains, e.g. 99 → 18 → 9.
        /// </summary>
        private int generateSingleDigit(int number)
        {
            int checksum = 0;
            if (number  > 9)
            {
                int c1 = number % 10;
                int c2 = (int)(number / 10);
                checksum = c1 + c2;

                checksum = generateSingleDigit(checksum);
            }
            else {
                checksum = number;
            }

            return checksum;
        }

        private void btnGenerate_Click(object sender, EventArgs e)
        {
            string[] key1 = getCode();
            // Spaces the calls so each Random in getCode is created at a different moment.
            Thread.Sleep(20);
            string[] key2 = getCode();
            Thread.Sleep(20);
            string[] key3 = getCode();

            
            // This letter is decoration only; verification copies it from the entered key instead
            // of checking it.
            Random random = new Random();
            int charCodeNumber = random.Next(0, 26);
            char charCheckSum = (char)(65 + charCodeNumber);

            checksum = charCheckSum+key1[1]+key2[1]+key3[1];

            textBox1.Text = key1[0] + "-" + key2[0] + "-" + key3[0] + "-" + checksum;

        }

        private void btnVerifyCode_Click(object sender, EventArgs e)
        {
            try
            {
                if (txtCode.Text != "")
                {
                    string code = "";
                    // Five groups are needed; arr[4] is the company name, which the generated key
                    // lacks and must be appended.
                    string[] arr = txtCode.Text.Split('-');
                    string chksum = arr[3];
                    string cmpnyName = arr[4];

                    string val = "";
                    for (int i = 0; i < 3; i++)
                    {
                        val = arr[i];

                        char alpha = val[0];
                        // Undoes the A=65 offset used in getCode.
                        int alphacode = (int)alpha - 65;
                        int v1code = Convert.ToInt32(val[1].ToString());
                        int v2code = Convert.ToInt32(val[2].ToString());
                        int v3code = Convert.ToInt32(val[3].ToString());


                        int cksum = generateCheckSum(alphacode, v1code, v2code, v3code);
                        code = code + cksum.ToString();
                    }

                    // Prefixing the entered group's own first letter makes the comparison test
                    // only the three check digits.
                    code = chksum[0] + code.ToString();
                    if (chksum == code)
                    {
                        ReadWriteSetup rws = new ReadWriteSetup(Application.StartupPath + "\\" + "DataImportSetup.xml");
                        rws.dbConnector.IsCodeVerified = "True";
                        rws.dbConnector.CompanyName = cmpnyName.ToString();
                        rws.WriteVerifyCodeToXML(Application.StartupPath + "\\" + "DataImportSetup.xml");

                        frmMain main = new frmMain();
                        main.Show();
                        this.Hide();
                    }
                    else
                        MessageBox.Show("Not Valid key...! Contact to Vendor.");

                }
                else
                {
                    MessageBox.Show("Please enter valid key");
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Not Valid key...! Contact to Vendor.");
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// textBox1, btnGenerate and textBox3 are hidden, so the user sees only the code box and
        /// Verify Code.
        /// </summary>
        private void InitializeComponent()
        {
            this.textBox1 = new TextBox();
            this.btnGenerate = new Button();
            this.btnVerifyCode = new Button();
            this.txtCode = new TextBox();
            this.textBox3 = new TextBox();
            this.label1 = new Label();
            this.SuspendLayout();
            // 
            // textBox1
            // 
            this.textBox1.Location = new Point(12, 165);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new Size(394, 20);
            this.textBox1.TabIndex = 0;
            this.textBox1.Visible = false;
            // 
            // btnGenerate
            // 
            this.btnGenerate.Location = new Point(33, 191);
            this.btnGenerate.Name = "btnGenerate";
            this.btnGenerate.Size = new Size(127, 43);
            this.btnGenerate.TabIndex = 1;
            this.btnGenerate.Text = "Generate";
            this.btnGenerate.UseVisualStyleBackColor = true;
            this.btnGenerate.Visible = false;
            this.btnGenerate.Click += new EventHandler(this.btnGenerate_Click);
            // 
            // btnVerifyCode
            // 
            this.btnVerifyCode.Location = new Point(82, 70);
            this.btnVerifyCode.Name = "btnVerifyCode";
            this.btnVerifyCode.Size = new Size(127, 43);
            this.btnVerifyCode.TabIndex = 2;
            this.btnVerifyCode.Text = "Verify Code";
            this.btnVerifyCode.UseVisualStyleBackColor = true;
            this.btnVerifyCode.Click += new EventHandler(this.btnVerifyCode_Click);
            // 
            // txtCode
            // 
            this.txtCode.Location = new Point(82, 29);
            this.txtCode.Name = "txtCode";
            this.txtCode.Size = new Size(299, 20);
            this.txtCode.TabIndex = 3;
            // 
            // textBox3
            // 
            this.textBox3.Location = new Point(12, 240);
            this.textBox3.Name = "textBox3";
            this.textBox3.Size = new Size(244, 20);
            this.textBox3.TabIndex = 4;
            this.textBox3.Visible = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(35, 32);
            this.label1.Name = "label1";
            this.label1.Size = new Size(32, 13);
            this.label1.TabIndex = 5;
            this.label1.Text = "Code";
            // 
            // VerifyKey
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(453, 146);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBox3);
            this.Controls.Add(this.txtCode);
            this.Controls.Add(this.btnVerifyCode);
            this.Controls.Add(this.btnGenerate);
            this.Controls.Add(this.textBox1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "VerifyKey";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "VerifyKey";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
