using System;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace SelbeNo
{
    /// <summary>
    /// The signed-in employee (kept in the store so that the next sign-in can be matched without
    /// the server) and the passwords that guard single functions.
    /// </summary>
    public partial class gclsInfo
    {
        private string lclEmployee;
        private string lclEmployeeName;
        private string lclEmployeeHash;
        private string lclEmployeeModules;
        private string lclEmployeeOperator;
        private string lclEmployeePassword;
        private eEmployeeCheck lclEmployeeCheck;
        private bool lclEmployeeScanOnly;

        private void ReadEmployee()
        {
            lclEmployee = FindInfoString("Employee");
            lclEmployeeName = FindInfoString("EmployeeName");
            lclEmployeeHash = FindInfoString("EmployeeHash");
            lclEmployeeModules = FindInfoString("EmployeeModules");
            lclEmployeeOperator = FindInfoString("EmployeeOperator");
            lclEmployeePassword = HexToAscii(FindInfoString("EmployeePassword"));
            lclEmployeeCheck = ParseEnum(FindInfoString("EmployeeCheck"), string.Empty, eEmployeeCheck.eNone);
            lclEmployeeScanOnly = IsYes("EmployeeScanOnly");
        }

        public string Employee
        {
            get { return lclEmployee; }
            set
            {
                lclEmployee = value;
                SaveInfo("Employee", value, true);
            }
        }

        public string EmployeeName
        {
            get { return lclEmployeeName; }
            set
            {
                lclEmployeeName = value;
                SaveInfo("EmployeeName", value, true);
            }
        }

        /// <summary>
        /// The server's hash of the employee's code and password (see CreateHashCode).
        /// </summary>
        public string EmployeeHash
        {
            get { return lclEmployeeHash; }
            set
            {
                lclEmployeeHash = value;
                SaveInfo("EmployeeHash", value, true);
            }
        }

        /// <summary>
        /// The modules the employee may use, in the form of Modules; empty: no limit of its own.
        /// </summary>
        public string EmployeeModules
        {
            get { return lclEmployeeModules; }
            set
            {
                lclEmployeeModules = value;
                SaveInfo("EmployeeModules", value, true);
            }
        }

        /// <summary>
        /// The server operator the employee works as, when it has one of its own.
        /// </summary>
        public string EmployeeOperator
        {
            get { return lclEmployeeOperator; }
            set
            {
                lclEmployeeOperator = value;
                SaveInfo("EmployeeOperator", value, true);
            }
        }

        public string EmployeePassword
        {
            get { return lclEmployeePassword; }
            set
            {
                lclEmployeePassword = value;
                SaveInfo("EmployeePassword", AsciiToHex(value), true);
            }
        }

        /// <summary>
        /// Whether the employee signs in, and how: Request only asks for the code, Verify checks
        /// it with the server.
        /// </summary>
        public eEmployeeCheck EmployeeCheck
        {
            get { return lclEmployeeCheck; }
        }

        /// <summary>
        /// Sets EmployeeCheck from the server's text ("Request", "Verify", anything else: none).
        /// </summary>
        public string setEmployeeCheck
        {
            set
            {
                lclEmployeeCheck = ParseEnum(value, string.Empty, eEmployeeCheck.eNone);
                SaveInfo("EmployeeCheck", value);
            }
        }

        /// <summary>
        /// Whether the employee code may only be scanned, not typed.
        /// </summary>
        public bool EmployeeScanOnly
        {
            get { return lclEmployeeScanOnly; }
            set
            {
                lclEmployeeScanOnly = value;
                SaveInfo("EmployeeScanOnly", eProgram.eUnknown, value);
            }
        }

        /// <summary>
        /// Makes the server client log on as the employee's own operator when the employee has
        /// one, else as the operator of the connection settings.
        /// </summary>
        public void CheckForEmployeeOperator()
        {
            if (GlobalInfo.SYSPRO == null)
                return;
            if (!string.IsNullOrEmpty(EmployeeOperator))
            {
                GlobalInfo.SYSPRO.OperatorCode = EmployeeOperator;
                GlobalInfo.SYSPRO.OperatorPassword = EmployeePassword;
            }
            else
            {
                GlobalInfo.SYSPRO.OperatorCode = OperatorCode;
                GlobalInfo.SYSPRO.OperatorPassword = OperatorPassword;
            }
        }

        /// <summary>
        /// The hash that the server gives for a value and a key: HMAC-SHA256 of Value keyed by
        /// Key (both UTF-8), as upper-case hexadecimal. The employee sign-in compares it with the
        /// server's hash of the code and password; the registration check with the server's
        /// return code for its date and time.
        /// </summary>
        public string CreateHashCode(string Value, string Key)
        {
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(Key ?? string.Empty)))
            {
                byte[] hash = hmac.ComputeHash(Encoding.UTF8.GetBytes(Value ?? string.Empty));
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash)
                    sb.Append(b.ToString("X2"));
                return sb.ToString();
            }
        }

        /// <summary>
        /// Whether the server set a password for the function.
        /// </summary>
        public bool PasswordExists(string Function)
        {
            return FindInfoString("Password", Function).Length > 0;
        }

        public bool CheckPassword(string Function, string Message)
        {
            return CheckPassword(Function, Message, false);
        }

        /// <summary>
        /// Asks for the function's password when the server set one (saved as "hash" or
        /// "hash/code": the hash of the code, or of the function when there is no code, and the
        /// password). With no password set, Confirm asks Message as a yes/no question, else the
        /// function is allowed.
        /// </summary>
        public bool CheckPassword(string Function, string Message, bool Confirm)
        {
            string saved = FindInfoString("Password", Function);
            if (saved.Length == 0)
            {
                if (!Confirm)
                    return true;
                return MessageBoxF.Show(Message, GlobalInfo.gblSystemName, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes;
            }
            string hash = saved;
            string user = Function;
            int slash = saved.IndexOf('/');
            if (slash >= 0)
            {
                hash = saved.Substring(0, slash);
                user = saved.Substring(slash + 1);
            }
            string entered = My.MyProject.Forms.InputForm.GetInput(Message);
            if (string.IsNullOrEmpty(entered))
                return false;
            if (CreateHashCode(user, entered) == hash)
                return true;
            Window.mBoxError("Invalid password", Message);
            return false;
        }

        /// <summary>
        /// CheckPassword for callers that continue through callbacks: Yes runs when the function
        /// is allowed, No when it is not.
        /// </summary>
        public void CheckPasswordAsync(string Function, string Message, bool Confirm, Action Yes, Action No)
        {
            if (CheckPassword(Function, Message, Confirm))
                Yes();
            else
                No();
        }

        /// <summary>
        /// Asks for the password a posting script requires (Password): its Message is shown
        /// first, then the password is asked for under Prompt; true when the one entered matches.
        /// </summary>
        public bool RequestPassword(string Title, string Password, string Prompt, string Message)
        {
            if (string.IsNullOrEmpty(Title))
                Title = GlobalInfo.gblSystemName;
            if (!string.IsNullOrEmpty(Message))
                Window.mBox(Message, Title);
            string entered = My.MyProject.Forms.InputForm.GetInput(string.IsNullOrEmpty(Prompt) ? "Password" : Prompt);
            if (string.IsNullOrEmpty(entered))
                return false;
            if (entered == Password)
                return true;
            Window.mBoxError("Invalid password", Title);
            return false;
        }
    }
}
