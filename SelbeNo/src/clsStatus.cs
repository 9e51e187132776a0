/*
 * Keeps the local Status table of a SQL Server Compact database: one row per document ID holding
 * its extra value, state, company, code, counter, saved time and queue ID. An instance holds the
 * fields of one record. Setting Current or calling ReadStatus loads a row, and Update,
 * UpdateState, SetSaved and IncrementCounter then write back to the row named by sCurrent. Lookups
 * share one data reader: StartLookup reads one row ahead, and NextMatch copies that row into the
 * fields before advancing. Reset, Delete, Clean and CheckStatus also clear linked Items, Options,
 * Details and Scans rows. The split reset and the status check post XML to a remote service and
 * act on its reply.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data;
using System.Windows.Forms;
using System.Xml;
using System.Data.SqlServerCe;

namespace SelbeNo
{
    public class clsStatus
    {
        #region Public Declarations
        /// <summary>
        /// State values are stored in the State column as their integer, so changing a number here
        /// changes how existing rows are read.
        /// </summary>
        public enum eState
        {
            eStateUnknown = 0,
            eStateNew = 1,
            eStateInProcess = 2,
            eStateSaved = 3,
            eStateComplete = 4,
            eStatePosted = 5,
            eStateImported = 6,
            eStateError = 7,
            eStateQueued = 8
        }
        /// <summary>
        /// Sortable 24-hour format used for every Saved value written to SQL, unlike the 12-hour
        /// display format in SavedString.
        /// </summary>
        private const string SaveDateFormat = "yyyy-MM-dd HH:mm:ss";
        #endregion

        #region Private Declarations
        #region Public Columns
        /// <summary>
        /// Column names used by InfoView: iID holds ID cast to int, and Status is a text column
        /// added after the fill.
        /// </summary>
        public static readonly string ColSID = "ID";
        public static readonly string ColIID = "iID";
        public static readonly string ColEXTRA = "Extra";
        public static readonly string ColEXTRACOUNT = "ExtraCount";
        public static readonly string ColSTATE = "State";
        public static readonly string ColSTATUS = "Status";
        #endregion
        /// <summary>
        /// ID of the record that the Update methods, UpdateState, SetSaved and the default Reset
        /// and DeleteSubTables act on; set by the Current setter, SetFields and Add.
        /// </summary>
        private string sCurrent;
        private string sView;
        /// <summary>
        /// One reader is shared by ReadStatus and the lookup methods, so a ReadStatus call replaces
        /// whatever reader a lookup had assigned.
        /// </summary>
        private SqlCeDataReader dr;
        /// <summary>
        /// bEOF is true once no row is waiting in the reader; bActive records whether StartLookup
        /// left a reader open for CloseLookup.
        /// </summary>
        private bool bEOF;
        private bool bActive;
        private gclsDatabase db;
        private int CmdResponse;
        private bool bStatusComplete;
        private bool bStatusPosted;
        #endregion
        #region Public Attributes
        public string ID;
        public string Extra;
        /// <summary>
        /// iExtra is the count written to ExtraCount, and cExtra holds the extra values that Add
        /// saves to Options; Clear resets both.
        /// </summary>
        private int iExtra;
        private List<string> cExtra;
        public eState State;
        public string Company;
        public string Code;
        public int Counter;
        public DateTime Saved;
        public string QueueID;
        #endregion

        #region Public Properties
        //make comparisons without the split extension
        public string BaseID { get { return ID.Substring(0, 9); } }
        #endregion

        #region Utility Functions

        //If the Extra is empty, clear the list of additional values.
        //Add the value to the new list.
        //Update the count of values.
        public void AddExtra(string value)
        {
            // Example: with Extra empty, AddExtra("A") then AddExtra("B") leaves Extra "A", cExtra
            // [A, B] and iExtra 2; Extra keeps the first value.
            if (Extra.Length == 0)
            {
                Extra = value;
                cExtra.Clear();
            }
            cExtra.Add(value);
            iExtra = cExtra.Count;
        }

        public int IncrementCounter()
        {
            // The counter is persisted at once against sCurrent, so a current record must be
            // loaded or added first.
            Counter++;
            Update("Counter", Counter);
            return Counter;
        }

        public void AutoID()
        {
            // The ID is the last digit of the year, then two-digit month, day, hour and minute,
            // which gives nine digits for a four-digit year.
            ID = DateTime.Now.Year.ToString().Substring(3) + DateTime.Now.Month.ToString().PadLeft(2, '0') +
                DateTime.Now.Day.ToString().PadLeft(2, '0') + DateTime.Now.Hour.ToString().PadLeft(2, '0') +
                DateTime.Now.Minute.ToString().PadLeft(2, '0');

            while (true)
            {
                CmdResponse = db.ExecuteScalerInteger("SELECT COUNT(*) FROM Status WHERE ID=" + ID);
                if (CmdResponse == 0) // found a unique ID
                    break;

                // On a clash the ID is parsed as a number, raised by one and padded back to nine
                // digits, e.g. 012312359 becomes 012312360; the loop repeats until no row has that
                // ID.
                ID = Convert.ToString(Convert.ToInt32(ID) + 1).PadLeft(9, '0');
            }
        }
        public string SavedString
        {
            get
            {
                // Display form with a 12-hour clock and an AM/PM marker.
                return Saved.ToString("yyyy/MM/dd hh:mm:ss tt");
            }
        }
        public string Current
        {
            get
            {
                return sCurrent;
            }
            set
            {
                // Assigning Current loads that record straight away, replacing every field and the
                // options context.
                sCurrent = value;
                ReadStatus();
            }
        }

        public string View
        {
            get { return sView; }
        }

        public bool StatusComplete
        {
            get { return bStatusComplete; }
            set { bStatusComplete = value; }
        }

        /// <summary>
        /// Flips the flag that InfoView uses to include Complete records and returns the new value.
        /// </summary>
        public bool SwitchStatusComplete()
        {
            bStatusComplete = !bStatusComplete;
            return bStatusComplete;

        }

        public bool StatusPosted
        {
            get { return bStatusPosted; }
            set { bStatusPosted = value; }
        }

        /// <summary>
        /// Flips the flag that InfoView uses to include Posted and Imported records and returns the
        /// new value.
        /// </summary>
        public bool SwitchStatusPosted()
        {
            bStatusPosted = !bStatusPosted;
            return bStatusPosted;

        }

        public bool ReadStatus()
        {
            return ReadStatus(string.Empty);
        }

        public bool ReadStatus(string ID)
        {
            string cMatch;

            // An empty argument means reload the current record.
            if (ID.Length == 0)
                cMatch = sCurrent;
            else
                cMatch = ID;

            dr = db.ExecuteReader("SELECT * FROM Status WHERE ID='" + SqlText(cMatch) + "'");
            // Fields are cleared before the read, so a missing row leaves the instance empty and
            // the method returns false.
            Clear();
            if (!dr.Read())
            {
                dr.Close();
                return false;
            }
            SetFields();
            dr.Close();
            // On a hit, the options for this ID are read and the item list is moved to its next
            // item, so callers get the whole document context, not just the status row.
            GlobalInfo.Options.ID = this.ID;
            GlobalInfo.Options.Read();
            GlobalInfo.Items.SetNextItem();
            return true;
        }

        private void SetFields()
        {
            ID = dr["ID"].ToString();
            Extra = dr["Extra"].ToString();
            State = (eState)Convert.ToInt32(dr["State"]);
            Company = dr["Company"].ToString();
            Code = dr["Code"].ToString();
            Counter = Convert.ToInt32(dr["Counter"]);
            Saved = Convert.ToDateTime(dr["Saved"]);
            QueueID = dr["QueueID"].ToString();

            // Keeps sCurrent in step with the loaded row so later Update calls target it.
            sCurrent = ID;
        }

        public void Clear()
        {
            ID = string.Empty;
            Extra = string.Empty;
            iExtra = 0;
            cExtra.Clear();
            State = eState.eStateUnknown;
            Company = string.Empty;
            Code = string.Empty;
            Counter = 0;
            // Saved defaults to the current time.
            Saved = DateTime.Now;
            QueueID = string.Empty;
        }

        public eState UpdateState
        {
            set
            {
                // Write-only: the row is updated only when the state actually changes, so a
                // repeated value causes no write.
                if (State != value)
                {
                    State = value;
                    string cText = "UPDATE Status SET State=" + ((int)State).ToString() + " WHERE ID='" + SqlText(sCurrent) + "'";
                    ExecuteNonQuery(cText);
                }
            }
        }

        public void SetSaved()
        {
            State = eState.eStateSaved;
            Saved = DateTime.Now;
            // The saved time and the Saved state are written together in one statement.
            string cText = "UPDATE Status SET Saved='" + Saved.ToString(SaveDateFormat) + "', State=" + ((int)State).ToString() + " WHERE ID='" + SqlText(sCurrent) + "'";
            ExecuteNonQuery(cText);
        }

        public bool Add()
        {
            bool bDone = false;

            string cText = "INSERT INTO Status (ID, Extra, ExtraCount, State, Company, Code, Counter, Saved, QueueID) ";
            // The Saved column gets the current time, not the Saved field.
            cText += "values ('" + SqlText(ID) + "', '" + SqlText(Extra) + "', " + iExtra.ToString() + ", " + ((int)State).ToString() + ", '";
            cText += SqlText(Company) + "', '" + SqlText(Code) + "', " + Counter.ToString() + ", '" + DateTime.Now.ToString(SaveDateFormat) + "','" + SqlText(QueueID) + "')";

            // sCurrent is set before the insert, so later updates address the new row.
            sCurrent = ID;
            bDone = ExecuteNonQuery(cText);

            GlobalInfo.Options.ID = ID;

            // Each extra value is saved as an Extra option numbered from 1 in list order, e.g. [A,
            // B] stores A at 1 and B at 2.
            for (int Counter = 1; Counter <= cExtra.Count; Counter++)
            {
                GlobalInfo.Options.SaveOption("Extra", cExtra[Counter - 1].ToString(), Counter, clsOptions.eYesNo.Yes);
            }

            return bDone;
        }

        public bool AddIfNew()
        {
            // A duplicate ID shows an error and is not inserted.
            if (db.ExecuteScalerInteger("SELECT COUNT(*) FROM Status WHERE ID = '" + SqlText(ID) + "'") > 0)
            {
                Window.mBoxError("Status ID '" + ID + "' already exists in local database.");
                return false;
            }

            return Add();
        }

        public bool FindByExtra(string value)
        {
            // Counts records that are neither Complete nor Posted and have an Extra option with
            // the given subcode; any nonzero count means found.
            CmdResponse = db.ExecuteScalerInteger("SELECT COUNT(*) " +
                                               "FROM Status INNER JOIN Options ON Status.ID = Options.ID " +
                                               "WHERE (((Status.State)<>" + ((int)eState.eStateComplete).ToString() + " AND (Status.State)<>" + ((int)eState.eStatePosted).ToString() + ") AND " +
                                               "((Options.Code)='Extra') AND " +
                                               "((Options.SubCode)='" + SqlText(value) + " '))");
            if (CmdResponse != 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        public bool FindIDByExtra(string value, ref string ID)
        {
            // Passes the ID of a matching open record out through the ref argument; a null or
            // empty result gives an empty ID and false.
            string cID = db.ExecuteScalerString("SELECT Status.ID " +
                                               "FROM Status INNER JOIN Options ON Status.ID = Options.ID " +
                                               "WHERE (((Status.State)<>" + ((int)eState.eStateComplete).ToString() + " AND (Status.State)<>" + ((int)eState.eStatePosted).ToString() + ") AND " +
                                               "((Options.Code)='Extra') AND " +
                                               "((Options.SubCode)='" + SqlText(value) + " '))");
            if (cID == null)
            {
                ID = string.Empty;
                return false;
            }
            else if (cID == "")
            {
                ID = string.Empty;
                return false;
            }

            ID = cID;
            return true;
        }

        public DataTable InfoView()
        {
            sView = "Info";

            string cText = "SELECT CAST(ID AS int) AS " + ColIID + ", ID, Extra, ExtraCount, State FROM Status";
            string cWhere = string.Empty;

            // With both flags false the query gets WHERE State<>4 AND State <> 5 AND State <> 6,
            // which hides Complete, Posted and Imported records; Imported is always hidden
            // together with Posted.
            if (!bStatusComplete)
            {
                cWhere += " WHERE State<>" + ((int)eState.eStateComplete).ToString();
            }

            if (!bStatusPosted)
            {
                cWhere += (cWhere.Length == 0 ? " WHERE " : " AND") + " State <> " + ((int)eState.eStatePosted).ToString() +
                    " AND State <> " + ((int)eState.eStateImported).ToString();
            }

            cText += cWhere + " ORDER BY ID";

            SqlCeDataAdapter adap = null;
            adap = new SqlCeDataAdapter(cText, db.Connection);

            DataSet ds = new DataSet();

            try
            {
                // A fill failure is reported but not rethrown.
                adap.Fill(ds, sView);
            }

            catch (Exception e)
            {
                db.DisplayError(ColSTATUS, cText, e.Message);
            }

            // The Status text column is added after the fill and set for each row from its numeric
            // State.
            ds.Tables[sView].Columns.Add(ColSTATUS, System.Type.GetType("System.String"));

            DataRow dr = null;
            foreach (DataRow drRow in  ds.Tables[sView].Rows)
            {
                dr = drRow;
                dr[ColEXTRA] = gmdlChecks.ReformBasedOnProgram(dr[ColEXTRA].ToString());
                // Records with more than one extra value get (+) after the reformatted first
                // value.
                if (Convert.ToInt32(dr[ColEXTRACOUNT]) > 1)
                {
                    dr[ColEXTRA] += "(+)";
                }
                dr[ColSTATUS] = StateString((eState)Convert.ToInt32(dr[ColSTATE]));
            }

            // ExtraCount and State are dropped once used, so the returned table holds iID, ID,
            // Extra and Status.
            ds.Tables[sView].Columns.Remove(ColEXTRACOUNT);
            ds.Tables[sView].Columns.Remove(ColSTATE);

            return ds.Tables[sView];
        }

        public string StateString()
        {
            return StateString(State);
        }

        public string StateString(eState State)
        {
            // Any value outside the named states, including eStateUnknown, maps to Unknown.
            switch (State)
            {
                case eState.eStateComplete:
                    return "Complete";
                case eState.eStateError:
                    return "Error";
                case eState.eStateInProcess:
                    return "In Process";
                case eState.eStateNew:
                    return "New";
                case eState.eStatePosted:
                    return "Posted";
                case eState.eStateSaved:
                    return "Saved";
                case eState.eStateImported:
                    return "Imported";
                case eState.eStateQueued:
                    return "Queued";
                default:
                    return "Unknown";
            }
        }

        public string Title()
        {
            string cTitle = GlobalInfo.gblSystem;

            // Example: with HeaderID set and ID 000000123, the title is the system name followed
            // by ": 000000123".
            if (GlobalInfo.Info.HeaderID)
                cTitle = cTitle + ": " + ID;

            return cTitle;
        }

        public string Header()
        {
            // Parts are joined with " - ": the ID when HeaderID is set, then the reformatted Extra
            // when HeaderExtra is set and Extra is not empty, then the tare/pack string when a
            // detail level is set.
            string cHeader = string.Empty;

            if (GlobalInfo.Info.HeaderID)
                cHeader = ID;

            if (GlobalInfo.Info.HeaderExtra)
            {
                if (Extra.Length > 0)
                {
                    if (cHeader.Length > 0)
                        cHeader = cHeader + " - ";
                    cHeader += gmdlChecks.ReformBasedOnProgram(Extra);
                }
            }

            if (GlobalInfo.Info.Detail != gclsInfo.eDetail.eDetailNone)
            {
                cHeader = cHeader + " - " + GlobalInfo.Options.TarePackString();
            }

            return cHeader;
        }


        public bool LookupAll()
        {
            return StartLookup("SELECT * FROM Status");
        }

        public bool LookUpByState(eState State)
        {
            return StartLookup("SELECT * FROM Status WHERE State = " + ((int)State).ToString());
        }

        private bool StartLookup(string cText)
        {
            dr = db.ExecuteReader(cText);

            // Reads one row ahead, so the return value and bEOF show whether any row matched; an
            // empty result closes the reader at once.
            bEOF = !dr.Read();

            if (bEOF)
            {
                dr.Close();
                bActive = false;
            }
            else
            {
                bActive = true;
            }
            return !bEOF;
        }

        public string NextMatch()
        {
            if (bEOF)
                return string.Empty;

            // Copies the row already read, then advances; after the last row bEOF turns true and
            // the next call returns an empty string.
            SetFields();
            bEOF = !dr.Read();

            return ID;
        }

        public bool EOF()
        {
            return bEOF;
        }

        public bool Active()
        {
            return bActive;
        }

        public void CloseLookup()
        {
            // The reader is closed only when a lookup left it open.
            if (bActive)
            {
                dr.Close();
            }
            bActive = false;
        }

        public bool Update(string Field, int Value)
        {
            // Field goes into the SQL as a column name exactly as given; only the value and the ID
            // are quoted.
            string cText = "UPDATE Status SET " + Field + "=" + Value.ToString() + " WHERE ID='" + SqlText(sCurrent) + "'";
            return ExecuteNonQuery(cText);
        }

        public bool Update(string Field, string Value)
        {
            string cText = "UPDATE Status SET " + Field + "='" + SqlText(Value) + "' WHERE ID='" + SqlText(sCurrent) + "'";
            return ExecuteNonQuery(cText);
        }

        public bool CreateTable()
        {
            // The constructor later checks the ID, Company and Code columns and adds QueueID when
            // it is absent.
            string cText = "CREATE TABLE Status (ID nvarchar (20), Extra nvarchar (30), ExtraCount tinyint,  State int, Company nvarchar (4), Code nvarchar(20), Counter int, Saved datetime, QueueID nvarchar(36))";
            return ExecuteNonQuery(cText);
        }

        public void Reset()
        {
            Reset(string.Empty);
        }
        public void Reset(string ID)
        {
            string cCurrentID = ID;
            // Falls back to the current record when no ID is passed.
            if (string.IsNullOrEmpty(cCurrentID))
                cCurrentID = sCurrent;

            // ResetSplit reads the counted quantities, so it has to run before the Items rows are
            // zeroed below.
            if (GlobalInfo.Options.IsSplit())
                ResetSplit();

            string cText = "UPDATE Items SET Counted=0, CountedFlag=0, ScanQty=0, KitCounted=0, LastUpdate=NULL WHERE ID='" + SqlText(cCurrentID) + "'";
            ExecuteNonQuery(cText);

            GlobalInfo.Scans.ResetPlates(cCurrentID);

            // Options flagged Permanent=1 survive the reset; the others are removed and the
            // options are read again.
            cText = "DELETE FROM Options WHERE ID='" + SqlText(cCurrentID) + "' AND Permanent<>1";
            ExecuteNonQuery(cText);
            GlobalInfo.Options.Read();

            DeleteSubTables(cCurrentID);

            cText = "UPDATE Status SET State=" + ((int)eState.eStateInProcess).ToString() +
                ", Counter=0 WHERE ID='" + SqlText(cCurrentID) + "'";
            ExecuteNonQuery(cText);

            // The in-memory fields are set to match the row just written, even when an explicit ID
            // was passed.
            Counter = 0;
            State = eState.eStateInProcess;
        }

        private void ResetSplit()
        {
            // Starts an item lookup with LookUpCounted(false); when it yields no rows, nothing is
            // posted.
            GlobalInfo.Items.LookUpCounted(false);
            if (GlobalInfo.Items.EOF())
                return;

            GlobalInfo.gblMessage.ShowMessage("Resetting picks..");

            gclsXML XMLPost = new gclsXML("SplitPick");
            XMLPost.AddTag("System", GlobalInfo.gblSystem);
            XMLPost.AddTag("ID", GlobalInfo.Status.BaseID);
            XMLPost.AddTag("Split", GlobalInfo.Options.Split);

            while (! GlobalInfo.Items.EOF())
            {
                XMLPost.AddLevel("Pick");
                XMLPost.AddTag("Line", GlobalInfo.Items.Line);
                // Quantities are negated, e.g. Counted 5 is posted as -5.
                XMLPost.AddTag("Quantity", (-GlobalInfo.Items.Counted).ToString());
                XMLPost.EndLevel();

                GlobalInfo.Items.NextMatch();

            }
            XMLPost.Close();

            string cResponse = GlobalInfo.SYSPRO.Post("EDISPP", XMLPost.XMLString);

            GlobalInfo.gblMessage.HideMessage();
            // An empty response ends the reset without a message.
            if (cResponse.Length == 0)
                return;

            XmlDocument ReceivedXML = new XmlDocument();
            ReceivedXML.XmlResolver = null;

            try
            {
                // A load failure is swallowed; the document then has no SplitPick node, and the
                // default error text below is shown.
                ReceivedXML.Load(new System.IO.StringReader(cResponse));
            }
            catch
            {
            }

            string cErrors = "Invalid Information Returned";
            XmlNode Node = null;

            foreach (XmlNode Node_loopVariable in ReceivedXML.ChildNodes)
            {
                Node = Node_loopVariable;
                if (Node.Name == "SplitPick")
                {
                    XmlElement NodeElement = null;

                    // Finding a SplitPick node clears the default error; if several Error elements
                    // exist, the text of the last one is kept.
                    cErrors = string.Empty;
                    foreach (XmlNode NodeElement_loopVariable in Node.ChildNodes)
                    {
                        NodeElement = (XmlElement)NodeElement_loopVariable;

                        if (NodeElement.Name == "Error")
                        {
                            cErrors = NodeElement.InnerText;
                        }
                    }
                }
            }

            if (cErrors.Length != 0)
                MessageBox.Show(cErrors, "Pick Reset", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);

        }

        public void Delete()
        {
            Delete(string.Empty);
        }
        public void Delete(string Identifier)
        {
            string cCurrentID = Identifier;
            // Defaults to the ID field rather than sCurrent; the two are equal after ReadStatus,
            // SetFields or Add.
            if (string.IsNullOrEmpty(cCurrentID))
                cCurrentID = ID;

            string cID = " WHERE ID='" + SqlText(cCurrentID) + "'";

            // Removes the status row, its items and all of its options including permanent ones,
            // then its Details and Scans.
            string cText = "DELETE FROM Status" + cID;
            ExecuteNonQuery(cText);

            cText = "DELETE FROM Items" + cID;
            ExecuteNonQuery(cText);

            cText = "DELETE FROM Options" + cID;
            ExecuteNonQuery(cText);
            DeleteSubTables(cCurrentID);
        }

        private void DeleteSubTables()
        {
            DeleteSubTables(string.Empty);
        }
        private void DeleteSubTables(string ID)
        {
            string cCurrentID = ID;
            // An empty argument means sCurrent, so both tables are cleared for the current record.
            if (cCurrentID.Length == 0)
                cCurrentID = sCurrent;

            string cID = " WHERE ID='" + SqlText(cCurrentID) + "'";
            string cText = "DELETE FROM Details" + cID;
            ExecuteNonQuery(cText);
            cText = "DELETE FROM Scans" + cID;
            ExecuteNonQuery(cText);
        }

        public List<string> RemoveAll()
        {
            List<string> cID = new List<string>();

            // NextMatch loads each row into the fields, so Delete and the returned list use that
            // row's ID; every record is removed whatever its state.
            LookupAll();
            while (!EOF())
            {
                NextMatch();
                Delete();
                cID.Add(ID);
            }

            GlobalInfo.Info.Cleaned = DateTime.Now;

            db.Shrink();
            return cID;
        }

        public List<string> Clean()
        {
            return Clean(eState.eStatePosted);
        }

        public List<string> Clean(eState State)
        {
            return Clean(State, -1);
        }
        public List<string> Clean(eState State, int Days)
        {
            GlobalInfo.gblMessage.ShowMessage("Cleaning local data");

            List<string> cID = new List<string>();

            // -1 means use the configured CleanDays and also stamp Cleaned; 0 deletes every record
            // in the state regardless of age.
            int nClean = Days == -1 ? GlobalInfo.Info.CleanDays : Days;
            LookUpByState(State);

            while (!bEOF)
            {
                NextMatch();
                if (Days != 0)
                {
                    // Records saved within nClean whole days are kept, e.g. with nClean 7 a record
                    // saved 3 days ago stays and one saved 10 days ago is deleted.
                    if ((DateTime.Now - Saved).Days <= nClean)
                        continue;
                }
                Delete();
                cID.Add(ID);
            }

            if (Days == -1)
                GlobalInfo.Info.Cleaned = DateTime.Now;

            db.Shrink();
            GlobalInfo.gblMessage.HideMessage();
            return cID;
        }

        public void CheckStatus()
        {
            var XMLPost = new gclsXML("Status");
            XMLPost.AddTag("System", GlobalInfo.gblSystem);
            XMLPost.AddHandheld();

            LookupAll();
            if (bEOF)
                return;

            // Every local ID is added to the request as its own Reference level.
            while (!bEOF)
            {
                NextMatch();

                XMLPost.AddLevel("Reference");
                XMLPost.AddTag("ID", ID);
                XMLPost.EndLevel();
            }

            XMLPost.Close();

            GlobalInfo.gblMessage.ShowMessage("Checking Local Data");
            string cResponse = GlobalInfo.SYSPRO.Post("EDIGCQ", XMLPost.XMLString);
            if (cResponse.Length == 0)
            {
                GlobalInfo.gblMessage.HideMessage();
                return;
            }

            XmlDocument ReceivedXML = new XmlDocument();
            ReceivedXML.XmlResolver = null;
            try
            {
                // Replies that cannot be parsed are ignored after the message is hidden.
                ReceivedXML.LoadXml(cResponse);
            }
            catch
            {
                GlobalInfo.gblMessage.HideMessage();
                return;
            }

            string cID = string.Empty;
            string cStatus = string.Empty;
            string cHandheld = string.Empty;
            bool bDelete = false;
            XmlNode Node = null;

            foreach (XmlNode Node_loopVariable in ReceivedXML.ChildNodes)
            {
                Node = Node_loopVariable;
                if (Node.Name == "QueryResults")
                {
                    foreach (XmlNode ItemNode in Node.ChildNodes)
                    {
                        if (ItemNode.Name == "Item")
                        {
                            // Fields are reset for each Item so values from the previous item
                            // never carry over.
                            cID = string.Empty;
                            cStatus = string.Empty;
                            cHandheld = string.Empty;
                            bDelete = false;
                            foreach (XmlNode FieldNode in ItemNode.ChildNodes)
                            {
                                switch (FieldNode.Name)
                                {
                                    case "StatusCode":
                                        cStatus = FieldNode.InnerText;
                                        break;
                                    case "ID":
                                        cID = FieldNode.InnerText;
                                        break;
                                    case "Handheld":
                                        cHandheld = FieldNode.InnerText;
                                        break;
                                }
                            }

                            // ReadStatus confirms that the ID exists locally and loads it; IDs not
                            // found are skipped.
                            if (ReadStatus(cID))
                            {
                                if (cHandheld.Length > 0)
                                {
                                    // A record whose reply names a different handheld user is
                                    // deleted locally.
                                    if (cHandheld != gmdlUtility.DeviceUserName)
                                        bDelete = true;
                                }
                                if (cStatus.Length > 0)
                                {
                                    // IndexOf matches when the status code is a substring of
                                    // "CRI", so C, R, I, CR, RI and CRI all mark the record for
                                    // deletion.
                                    if ("CRI".IndexOf(cStatus) != -1)
                                        bDelete = true;
                                }
                                if (bDelete)
                                    Delete(cID);
                            }
                        }
                    }
                }
            }
            db.Shrink();
            GlobalInfo.gblMessage.HideMessage();
        }

        public bool ClearTable()
        {
            string cText = "DELETE FROM Status";
            return ExecuteNonQuery(cText);
        }

        public void ToXML(gclsXML XML)
        {
            // Exports only the current record's row.
            db.ToXML(XML, "Status", "SELECT * FROM Status WHERE ID = '" + SqlText(sCurrent) + "'");
        }

        public bool FromXML(XmlNode Node)
        {
            // Only attributes with the listed names are copied; others are ignored, and absent
            // ones keep the values set by Clear.
            Clear();

            XmlAttribute Attribute = null;

            foreach (XmlAttribute Attribute_loopVariable in Node.Attributes)
            {
                Attribute = Attribute_loopVariable;

                switch (Attribute.Name)
                {
                    case "ID":
                        ID = Attribute.InnerText;
                        break;
                    case "Extra":
                        Extra = Attribute.InnerText;
                        break;
                    case "ExtraCount":
                        iExtra = Convert.ToInt32(Attribute.InnerText);
                        break;
                    case "State":
                        State = (eState)Convert.ToInt32(Attribute.InnerText);
                        break;
                    case "Company":
                        Company = Attribute.InnerText;
                        break;
                    case "Code":
                        Code = Attribute.InnerText;
                        break;
                    case "Counter":
                        Counter = Convert.ToInt32(Attribute.InnerText);
                        break;
                    case "Saved":
                        Saved = Convert.ToDateTime(Attribute.InnerText);
                        break;
                    case "QueueID":
                        QueueID = Attribute.InnerText;
                        break;
                }
            }
            // The built record is inserted only when its ID is not already present.
            return AddIfNew();
        }
        #endregion
        #region Private Utility Functions

        private bool ExecuteNonQuery(string cText)
        {
            // Returns true only when exactly one row was affected; on a database exception the
            // error is shown and false is returned.
            CmdResponse = db.ExecuteNonQuery(cText);
            if (db.Exception)
            {
                CmdResponse = 0;
                db.DisplayError("Status");
            }
            return CmdResponse == 1;
        }

        private static string SqlText(string cValue)
        {
            // Doubles single quotes for SQL string literals; null becomes an empty string.
            return cValue == null ? string.Empty : cValue.Replace("'", "''");
        }
        #endregion
        #region Public Utility Functions

        public bool SplitID(string FullID, ref string ID, ref string Split)
        {
            string[] cVals;

            if (FullID.Length == 0)
            {
                ID = string.Empty;
                Split = string.Empty;
                return false;
            }

            // Example: "123/5" gives ID 000000123 and Split 0005 and returns true; "123" alone
            // gives an empty Split and false.
            cVals = FullID.Split('/');
            ID = cVals[0].PadLeft(9, '0');
            if (cVals.GetLength(0) > 1)
            {
                Split = cVals[1].PadLeft(4, '0');
            }
            else
            {
                Split = string.Empty;
            }
            return Split.Length > 0;
        }
        #endregion
        #region Constructors
        public clsStatus(gclsDatabase dbClass)
        {
            db = dbClass;
            // Creates the table when it is missing, checks the ID, Company and Code columns with
            // CheckColumn, and adds a 36-character QueueID column when absent.
            if (!db.TableExists("Status"))
                CreateTable();
            db.CheckColumn("Status", "ID", 9, 20);
            db.CheckColumn("Status", "Company", 1, 4);
            db.CheckColumn("Status", "Code", 10, 20);

            if (!db.ColumnExists("Status", "QueueID", "nvarchar"))
                db.Add("Status", "QueueID", 36);
            cExtra = new List<string>();
        }
        #endregion
    }
}
