/*
 * Keeps transfer rules between pairs of warehouses in a local SQL Server CE table and reads back
 * the rule for one direction. The constructor takes the database wrapper, creates the
 * WhseTransfers table if it is missing and clears the row variables. To store a rule, a caller
 * clears the row variables, fills them (SetExpenseFlag turns text into a flag) and calls Add,
 * which inserts one row; ClearTable empties the table. Lookup reads the first row matching the
 * pair in either order and copies that direction's columns into the result fields, which keep
 * their values until the next Lookup.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;

namespace SelbeNo
{
    /// <summary>
    /// Warehouse transfer rules in the Info database, filled from the server's transfer list
    /// (gmdlWarehouses). Each row pairs Warehouse1 and Warehouse2 and holds the rule for each
    /// direction; Lookup finds the pair either way round and sets Allowed, Immediate, Out,
    /// ExpenseFlag and Msg for the direction asked.
    /// </summary>
    public class gclsWhseTrans
    {
        /// <summary>
        /// Stored as its int value (Allowed 0, Auto 1, NotAllowed 2) and cast back in Lookup, so
        /// reordering the members would make existing rows read back as a different flag.
        /// </summary>
        public enum eExpenseFlag
        {
            Allowed = 0,
            Auto,
            NotAllowed
        }

        // Row variables
        public string Warehouse1;
        public string Warehouse2;
        /// <summary>
        /// The OneToTwo fields govern transfers from Warehouse1 to Warehouse2 and the TwoToOne
        /// fields the reverse; Lookup chooses between them by comparing Warehouse1 with the from
        /// warehouse.
        /// </summary>
        public bool OneToTwo;
        public bool TwoToOne;
        public eExpenseFlag ExpenseOneToTwo;
        public eExpenseFlag ExpenseTwoToOne;
        public bool ImmediateOneToTwo;
        public bool ImmediateTwoToOne;
        public bool OutOneToTwo;
        public bool OutTwoToOne;
        public string MessageOneToTwo;
        public string MessageTwoToOne;

        // The rule found by Lookup, for the direction asked
        public bool Allowed;
        public bool Immediate;
        public bool Out;
        public eExpenseFlag ExpenseFlag;
        /// <summary>
        /// Starts empty, so it is not null before the first Lookup; a DBNull message column also
        /// reads back as an empty string through ToString.
        /// </summary>
        public string Msg = string.Empty;

        /// <summary>
        /// db supplies the connection for Add and Lookup; cmd is the database's own command and is
        /// used only for CREATE TABLE.
        /// </summary>
        gclsDatabase db;
        SqlCeCommand cmd;

        /// <summary>
        /// "Auto" and "NotAllowed" (any case) give their flag; anything else allows the expense.
        /// </summary>
        public eExpenseFlag SetExpenseFlag(string value)
        {
            // value must not be null. The match ignores case, so "AUTO" gives Auto, while empty or
            // unknown text such as "yes" gives Allowed.
            switch (value.ToLower())
            {
                case "auto":
                    return eExpenseFlag.Auto;
                case "notallowed":
                    return eExpenseFlag.NotAllowed;
                default:
                    return eExpenseFlag.Allowed;
            }
        }

        // Clear Record Info
        public void Clear()
        {
            // Resets every row variable to an empty row, so that fields not set for the next Add
            // do not carry over from the previous one.
            Warehouse1 = string.Empty;
            Warehouse2 = string.Empty;
            OneToTwo = false;
            TwoToOne = false;
            ExpenseOneToTwo = eExpenseFlag.Allowed;
            ExpenseTwoToOne = eExpenseFlag.Allowed;
            ImmediateOneToTwo = false;
            ImmediateTwoToOne = false;
            OutOneToTwo = false;
            OutTwoToOne = false;
            MessageOneToTwo = string.Empty;
            MessageTwoToOne = string.Empty;
        }

        public bool Add()
        {
            // Binds the current row variables as parameters on a new command over the shared
            // connection; the expense flags go in as ints.
            SqlCeCommand InsertCmd = db.Connection.CreateCommand();
            InsertCmd.CommandText = "INSERT INTO WhseTransfers (Warehouse1, Warehouse2, OneToTwo, TwoToOne, ExpenseOneToTwo, ExpenseTwoToOne, " +
                "ImmediateOneToTwo, ImmediateTwoToOne, OutOneToTwo, OutTwoToOne, MessageOneToTwo, MessageTwoToOne) VALUES (@Warehouse1, @Warehouse2, " +
                "@OneToTwo, @TwoToOne, @ExpenseOneToTwo, @ExpenseTwoToOne, @ImmediateOneToTwo, @ImmediateTwoToOne, @OutOneToTwo, @OutTwoToOne, " +
                "@MessageOneToTwo, @MessageTwoToOne)";
            InsertCmd.Parameters.AddWithValue("@Warehouse1", Warehouse1);
            InsertCmd.Parameters.AddWithValue("@Warehouse2", Warehouse2);
            InsertCmd.Parameters.AddWithValue("@OneToTwo", OneToTwo);
            InsertCmd.Parameters.AddWithValue("@TwoToOne", TwoToOne);
            InsertCmd.Parameters.AddWithValue("@ExpenseOneToTwo", (int)ExpenseOneToTwo);
            InsertCmd.Parameters.AddWithValue("@ExpenseTwoToOne", (int)ExpenseTwoToOne);
            InsertCmd.Parameters.AddWithValue("@ImmediateOneToTwo", ImmediateOneToTwo);
            InsertCmd.Parameters.AddWithValue("@ImmediateTwoToOne", ImmediateTwoToOne);
            InsertCmd.Parameters.AddWithValue("@OutOneToTwo", OutOneToTwo);
            InsertCmd.Parameters.AddWithValue("@OutTwoToOne", OutTwoToOne);
            InsertCmd.Parameters.AddWithValue("@MessageOneToTwo", MessageOneToTwo);
            InsertCmd.Parameters.AddWithValue("@MessageTwoToOne", MessageTwoToOne);
            try
            {
                InsertCmd.ExecuteNonQuery();
            }
            catch (System.Exception ex)
            {
                // A failed insert is shown with the table name and SQL text and reported as false;
                // nothing is rethrown.
                db.DisplayError("Info.WhseTransfers", InsertCmd.CommandText, ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Finds the rule for transfers from FromWhse to ToWhse, stored either way round. When no
        /// row pairs them, returns false with nothing allowed and no message.
        /// </summary>
        public bool Lookup(string FromWhse, string ToWhse)
        {
            SqlCeCommand LookupCmd = db.Connection.CreateCommand();
            // The OR makes one stored row serve both directions. Only the first matching row is
            // read.
            LookupCmd.CommandText = "SELECT * FROM WhseTransfers WHERE (Warehouse1=@FromWhse AND Warehouse2=@ToWhse) OR (Warehouse1=@ToWhse AND Warehouse2=@FromWhse)";
            LookupCmd.Parameters.AddWithValue("@FromWhse", FromWhse);
            LookupCmd.Parameters.AddWithValue("@ToWhse", ToWhse);
            SqlCeDataReader dr = LookupCmd.ExecuteReader();

            bool rval = dr.Read();
            if (rval)
            {
                // Example: a row with Warehouse1 "A" and Warehouse2 "B". Lookup("B", "A") finds it
                // through the second half of the WHERE; Warehouse1 is not "B", so the TwoToOne
                // columns are used.
                if (dr["Warehouse1"].ToString() == FromWhse)
                {
                    Allowed = Convert.ToBoolean(dr["OneToTwo"]);
                    Immediate = Convert.ToBoolean(dr["ImmediateOneToTwo"]);
                    Out = Convert.ToBoolean(dr["OutOneToTwo"]);
                    ExpenseFlag = (eExpenseFlag)Convert.ToInt32(dr["ExpenseOneToTwo"]);
                    Msg = dr["MessageOneToTwo"].ToString();
                }
                else
                {
                    Allowed = Convert.ToBoolean(dr["TwoToOne"]);
                    Immediate = Convert.ToBoolean(dr["ImmediateTwoToOne"]);
                    Out = Convert.ToBoolean(dr["OutTwoToOne"]);
                    ExpenseFlag = (eExpenseFlag)Convert.ToInt32(dr["ExpenseTwoToOne"]);
                    Msg = dr["MessageTwoToOne"].ToString();
                }
            }
            else
            {
                // With no row the transfer is not allowed. The return value tells this case apart
                // from a row that exists but disallows the direction.
                Allowed = false;
                Immediate = false;
                Out = false;
                ExpenseFlag = eExpenseFlag.Allowed;
                Msg = string.Empty;
            }
            // The reader is closed before returning, so the next command on the connection can
            // run.
            dr.Close();

            return rval;
        }

        public void CreateTable()
        {
            string queryString = "CREATE TABLE WhseTransfers (Warehouse1 nvarchar (10), Warehouse2 nvarchar (10), OneToTwo bit, TwoToOne bit, " +
                "ExpenseOneToTwo int, ExpenseTwoToOne int, ImmediateOneToTwo bit, ImmediateTwoToOne bit, OutOneToTwo bit, OutTwoToOne bit, " +
                "MessageOneToTwo nvarchar (200), MessageTwoToOne nvarchar (200))";
            try
            {
                // A failure is shown and not thrown, so the constructor still goes on to Clear.
                gmdlUtility.ExecuteNonQueryLocked(cmd, queryString);
            }
            catch (System.Exception ex)
            {
                db.DisplayError("Info.WhseTransfers", queryString, ex.Message);
            }
        }

        public void ClearTable()
        {
            db.ClearTable("WhseTransfers");
        }

        public gclsWhseTrans(gclsDatabase dbClass)
        {
            db = dbClass;
            cmd = db.Command;

            // Creating the table on first use lets Add and Lookup assume that it exists.
            if (!db.TableExists("WhseTransfers"))
            {
                CreateTable();
            }
            Clear();
        }
    }
}
