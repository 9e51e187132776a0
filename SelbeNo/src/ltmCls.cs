/*
 * Wraps calls to the LTM SOAP service and turns each XML reply into a pass/fail result plus a
 * message. Each public call resets the shared status fields, records in Routine which service it
 * used, then hands the reply string to CheckXML. CheckXML looks for a top-level NewDataSet element
 * and dispatches on Routine. Assign and unassign replies only yield a status and a message, while
 * review replies are also written row by row to an XML file in the system directory.
 */
using System.Xml;
using System;
using SelbeNo.My;

namespace SelbeNo
{
	public class ltmCls
	{
		#region Variables

		/// <summary>
		/// Generated service proxy, whose Url is set through Server or URL.
		/// </summary>
		private ltmwebservice.LTMSolomon LTMws;

		/// <summary>
		/// Holds the raw XML reply after a call, then is overwritten by the text of any
		/// return_message element while the reply is parsed.
		/// </summary>
		private string sReturnMessage;
		private string sErrorString;
		/// <summary>
		/// Starts false on every call and only becomes true when a parsed error_status element
		/// holds exactly "0"; CheckXML returns it.
		/// </summary>
		private bool bStatus;
		/// <summary>
		/// Tells CheckXML which parser applies; every call except Hello sets it before CheckXML
		/// runs.
		/// </summary>
		private Service Routine;

		#endregion

		#region Constructor

		public ltmCls()
		{
			// Created first because setting Server below writes to the proxy's Url.
			LTMws = new ltmwebservice.LTMSolomon();
			sPath = GlobalInfo.Info.FindInfoString("LTMServer");
			if (sPath.Length == 0)
			{
				sPath = "http://ltmwebservice/";
			}
			Server = sPath;

		}

		#endregion

		#region Properties

		private string sPath = string.Empty;
		public string Server
		{
			get
			{
				return sPath;
			}
			set
			{
				sPath = value;
				if (sPath.Length > 0)
				{
					if (!sPath.EndsWith("/"))
					{
						sPath = sPath + "/";
					}
					try
					{
						LTMws.Url = sPath + "LTMSolomon.asmx";
					}
					catch
					{
						// A Url the proxy rejects clears the stored path, so Server then reads as
						// empty.
						sPath = string.Empty;
					}
				}
			}
		}

		/// <summary>
		/// Reads and writes the proxy Url directly, adding no slash or page name and leaving Server
		/// unchanged.
		/// </summary>
		public string URL
		{
            get
            {
                return LTMws.Url;
            }
            set
            {
                LTMws.Url = value;
            }
		}

		public string ReturnMessage
		{
			get
			{
				return sReturnMessage;
			}
		}

		public string ErrorString
		{
			get
			{
				return sErrorString;
			}
		}

		#endregion

		#region Public Routines

		/// <summary>
		/// Returns false when the call throws, with the reason in ErrorString.
		/// </summary>
		public bool Hello()
		{

			sReturnMessage = string.Empty;
			sErrorString = string.Empty;
			bStatus = false;
			try
			{
				// The service reply is converted to a bool; bStatus is only the false fallback for
				// the catch.
				return Convert.ToBoolean(LTMws.Hello());
			}
			catch (Exception Ex)
			{
				sErrorString = Ex.Message;
				return bStatus;
			}
		}

		public bool AssignIC(string LoadNum, int UnitNum, string ICNum, string ScannerUser, string DeviceName, bool OilTest, string Assign_IC, string CoilType)
		{
			bStatus = false;
			sReturnMessage = string.Empty;
			sErrorString = string.Empty;
			Routine = Service.AssignIC;
			// Any exception is swallowed, leaving sReturnMessage empty so that CheckXML reports
			// "Invalid Information Returned" and returns false.
			try
			{
				sReturnMessage = LTMws.AssignIC(LoadNum, UnitNum, ICNum, ScannerUser, DeviceName, OilTest, Assign_IC,CoilType);
			}
			catch
			{
			}

			return CheckXML(sReturnMessage);
		}

		public bool UnassignIC(string ICNum, string Unassign_IC, string ScannerUser, string DeviceName)
		{
			bStatus = false;
			sReturnMessage = string.Empty;
			sErrorString = string.Empty;
			Routine = Service.UnassignIC;
			try
			{
				sReturnMessage = LTMws.UnAssignIC(ICNum, Unassign_IC, ScannerUser, DeviceName);
			}
			catch
			{
			}

			return CheckXML(sReturnMessage);
		}

		public bool ReviewLoad(string LoadNum)
		{
			bStatus = false;
			sReturnMessage = string.Empty;
			sErrorString = string.Empty;
			Routine = Service.ReviewLoad;
			try
			{
				sReturnMessage = LTMws.ReviewLoad(LoadNum);
			}
			catch (Exception Ex)
			{
                string sEx = Ex.Message;
			}
            return CheckXML(sReturnMessage);
		}

        public bool ReviewUnit(string ICNum, string SerialNum)
        {
            bStatus = false;
            sReturnMessage = string.Empty;
            sErrorString = string.Empty;
            // An empty IC number selects the serial parser, so the reply is written to the serial
            // file instead of the unit file.
            if (ICNum.Length > 0)
            {
                Routine = Service.ReviewUnit;
            }
            else
            {
                Routine = Service.ReviewSerial;
            }
            try
            {
                sReturnMessage = LTMws.ReviewUnit(ICNum, SerialNum);
            }
            catch
            {
            }

            return CheckXML(sReturnMessage);
        }


		#endregion

		#region Private Routines

		/// <summary>
		/// Returns false with the error string set when the reply is empty, is not well-formed XML,
		/// or has no top-level NewDataSet element. Otherwise it clears the error and the parser
		/// chosen by Routine decides bStatus.
		/// </summary>
		private bool CheckXML(string xmlReturn)
		{
			if (xmlReturn.Length == 0)
			{
				sErrorString = "Invalid Information Returned";
				return false;
			}

			XmlDocument doc = new XmlDocument();
			// With no resolver, DTDs or external entities named in the reply are not fetched.
			doc.XmlResolver = null;

			try
			{
                doc.Load(new System.IO.StringReader(xmlReturn));
			}
			catch
			{
				sErrorString = "Invalid Information Returned";
				return false;
			}

			sErrorString = "Invalid Information Returned";
			foreach (XmlNode sn in doc.ChildNodes)
			{
				if (sn.Name == "NewDataSet")
				{
					sErrorString = string.Empty;
					switch (Routine)
					{
						case Service.AssignIC:
							CheckBasic(sn);
							break;

						case Service.UnassignIC:
							CheckBasic(sn);
							break;

						case Service.ReviewLoad:
							CheckLoad(sn);
							break;

						case Service.ReviewUnit:
							CheckUnit(sn);
							break;

						case Service.ReviewSerial:
							CheckSerial(sn);
							break;

					}

				}
			}

			return bStatus;
		}

		/// <summary>
		/// Scans the child elements of each row. With several rows, the last error_status and
		/// return_message seen win: rows with status 0 then 1 give false.
		/// </summary>
		private void CheckBasic(XmlNode DataSet)
		{
			foreach (XmlNode sn in DataSet.ChildNodes)
			{
				foreach(XmlNode cn in sn.ChildNodes)
				{
					switch (cn.Name)
					{
						case "error_status":
							bStatus = (cn.InnerText == "0");
							break;
                        case "return_message":
                            sReturnMessage = cn.InnerText;
                            break;
					}

				}

			}

		}

		private void CheckLoad(XmlNode DataSet)
		{
			bool bSetupXML = true;

            gclsXML fil = new gclsXML();

			foreach (XmlNode sn in DataSet.ChildNodes)
			{
				foreach (XmlNode cn in sn.ChildNodes)
				{
					switch (cn.Name)
					{
						case "error_status":
							bStatus = (cn.InnerText == "0");
							break;
                        case "return_message":
                            sReturnMessage = cn.InnerText;
                            break;
					}

				}

				// The output file, header, stylesheet reference and Load level are created on the
				// first row only, so an empty data set opens no file.
				if (bSetupXML)
				{
					fil.File = new System.IO.StreamWriter(gmdlMain.SystemDir + "LTMLoad.xml");
                    fil.AddVersion();
                    fil.AddXSL("Query" + System.IO.Path.DirectorySeparatorChar + "LTMLoad.xsl");
                    fil.AddLevel("Load");
					bSetupXML = false;
				}

				fil.Add(sn.OuterXml);
			}

			fil.Close();
		}

		/// <summary>
		/// Same as CheckLoad, but writes LTMUnit.xml with the LTMUnit.xsl stylesheet under a Units
		/// level.
		/// </summary>
		private void CheckUnit(XmlNode DataSet)
		{
			bool bSetupXML = true;

            gclsXML fil = new gclsXML();

			foreach (XmlNode sn in DataSet.ChildNodes)
			{
				foreach (XmlNode cn in sn.ChildNodes)
				{
					switch (cn.Name)
					{
						case "error_status":
							bStatus = (cn.InnerText == "0");
							break;
                        case "return_message":
                            sReturnMessage = cn.InnerText;
                            break;
					}

				}

				if (bSetupXML)
				{
                    fil.File = new System.IO.StreamWriter(gmdlMain.SystemDir + "LTMUnit.xml");
                    fil.AddVersion();
                    fil.AddXSL("Query" + System.IO.Path.DirectorySeparatorChar + "LTMUnit.xsl");
                    fil.AddLevel("Units");
                    bSetupXML = false;
				}

                fil.Add(sn.OuterXml);
			}

            fil.Close();
		}

        /// <summary>
        /// Same as CheckLoad, but writes LTMSerial.xml with the LTMSerial.xsl stylesheet under a
        /// Serials level.
        /// </summary>
        private void CheckSerial(XmlNode DataSet)
        {
            bool bSetupXML = true;

            gclsXML fil = new gclsXML();

            foreach (XmlNode sn in DataSet.ChildNodes)
            {
                foreach (XmlNode cn in sn.ChildNodes)
                {
                    switch (cn.Name)
                    {
                        case "error_status":
                            bStatus = (cn.InnerText == "0");
                            break;
                        case "return_message":
                            sReturnMessage = cn.InnerText;
                            break;
                    }

                }

                if (bSetupXML)
                {
                    fil.File = new System.IO.StreamWriter(gmdlMain.SystemDir + "LTMSerial.xml");
                    fil.AddVersion();
                    fil.AddXSL("Query" + System.IO.Path.DirectorySeparatorChar + "LTMSerial.xsl");
                    fil.AddLevel("Serials");
                    bSetupXML = false;
                }

                fil.Add(sn.OuterXml);
            }

            fil.Close();
        }

		#endregion

		/// <summary>
		/// Selects the reply parser in CheckXML; AssignIC and UnassignIC share CheckBasic.
		/// </summary>
		private enum Service
		{
			AssignIC,
			UnassignIC,
			ReviewLoad,
			ReviewUnit,
			ReviewSerial
		}
	}

}
