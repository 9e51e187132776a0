// Stand-in for the ERP server, for runs and tests on this machine (not part of the program): the
// LTM web service (LTMSolomon.asmx, namespace http://tempuri.org/) that the LTM screens call
// through ltmCls: IC numbers assigned to the units (serial numbers) of loads. Each reply but
// Hello's is the XML of a NewDataSet whose Table rows carry error_status (0 when it went
// through) and return_message; the data is the data file's LtmLoads.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ErpStandIn
{
    internal class LtmService
    {
        private readonly ErpData Data;

        public LtmService(ErpData Data)
        {
            this.Data = Data;
        }

        public string Call(string Op, IDictionary<string, string> P)
        {
            switch (Op)
            {
                case "Hello":
                    return "true";
                case "AssignIC":
                    return AssignIC(Get(P, "LoadNum"), Get(P, "UnitNum"), Get(P, "ICNum"), Get(P, "ScannerUser"), Get(P, "OilTest"), Get(P, "Assign_IC"), Get(P, "CoilType"));
                case "UnAssignIC":
                    return UnAssignIC(Get(P, "ICNum"), Get(P, "Unassign_IC"), Get(P, "ScannerUser"));
                case "ReviewLoad":
                    return ReviewLoad(Get(P, "LoadNum"));
                case "ReviewUnit":
                    return ReviewUnit(Get(P, "ICNum"), Get(P, "SerialNum"));
                default:
                    throw new ErpException("The operation " + Op + " is not offered by LTMSolomon.asmx");
            }
        }

        private static string Get(IDictionary<string, string> P, string Name)
        {
            string Value;
            return P.TryGetValue(Name, out Value) && Value != null ? Value.Trim() : string.Empty;
        }

        private IEnumerable<XElement> Units()
        {
            return Data.Section("LtmLoads").Elements("Load").SelectMany(l => l.Elements("Unit"));
        }

        private XElement UnitWithIC(string IC)
        {
            return IC.Length == 0 ? null : Units().FirstOrDefault(u => ErpData.Text(u, "IC") == IC);
        }

        /// <summary>
        /// A unit's row: its load, line, serial, IC and coil type, with error_status 0.
        /// </summary>
        private static XElement UnitRow(XElement Unit, string Message)
        {
            return new XElement("Table",
                new XElement("load_num", ErpData.Text(Unit.Parent, "Number")),
                new XElement("unit_num", ErpData.Text(Unit, "Line")),
                new XElement("serial_num", ErpData.Text(Unit, "Serial")),
                new XElement("ic_num", ErpData.Text(Unit, "IC")),
                new XElement("coil_type", ErpData.Text(Unit, "CoilType")),
                new XElement("oil_test", ErpData.Text(Unit, "OilTest")),
                new XElement("error_status", "0"),
                new XElement("return_message", Message));
        }

        private static string DataSet(params XElement[] Rows)
        {
            return new XElement("NewDataSet", Rows).ToString(SaveOptions.DisableFormatting);
        }

        private static string Refused(string Message)
        {
            return DataSet(new XElement("Table", new XElement("error_status", "1"), new XElement("return_message", Message)));
        }

        /// <summary>
        /// Assign_IC "no" gives the serial of the load's unit as the message; "yes" assigns the
        /// IC to it, refused when the unit has one or the IC is on another unit.
        /// </summary>
        private string AssignIC(string LoadNum, string UnitNum, string IC, string User, string OilTest, string Assign, string CoilType)
        {
            XElement Load = Data.Find("LtmLoads", "Number", LoadNum);
            if (Load == null)
                return Refused("Load " + LoadNum + " not found");
            XElement Unit = Load.Elements("Unit").FirstOrDefault(u => ErpData.SameKey(ErpData.Text(u, "Line"), UnitNum));
            if (Unit == null)
                return Refused("Unit " + UnitNum + " not found on load " + LoadNum);
            if (!Assign.Equals("yes", StringComparison.OrdinalIgnoreCase))
                return DataSet(UnitRow(Unit, ErpData.Text(Unit, "Serial")));
            if (ErpData.Text(Unit, "IC").Length > 0)
                return Refused("Serial " + ErpData.Text(Unit, "Serial") + " already has IC " + ErpData.Text(Unit, "IC"));
            XElement Other = UnitWithIC(IC);
            if (Other != null)
                return Refused("IC " + IC + " is assigned to serial " + ErpData.Text(Other, "Serial"));
            Unit.SetAttributeValue("IC", IC);
            Unit.SetAttributeValue("CoilType", CoilType);
            Unit.SetAttributeValue("OilTest", OilTest.Equals("true", StringComparison.OrdinalIgnoreCase) ? "Y" : "N");
            Unit.SetAttributeValue("AssignedBy", User);
            return DataSet(UnitRow(Unit, "IC " + IC + " assigned to serial " + ErpData.Text(Unit, "Serial")));
        }

        /// <summary>
        /// Unassign_IC "no" gives the serial of the unit holding the IC as the message; "yes"
        /// takes the IC off it.
        /// </summary>
        private string UnAssignIC(string IC, string Unassign, string User)
        {
            XElement Unit = UnitWithIC(IC);
            if (Unit == null)
                return Refused("IC " + IC + " is not assigned");
            if (!Unassign.Equals("yes", StringComparison.OrdinalIgnoreCase))
                return DataSet(UnitRow(Unit, ErpData.Text(Unit, "Serial")));
            string Serial = ErpData.Text(Unit, "Serial");
            Unit.SetAttributeValue("IC", null);
            Unit.SetAttributeValue("CoilType", null);
            Unit.SetAttributeValue("OilTest", null);
            Unit.SetAttributeValue("AssignedBy", User);
            return DataSet(UnitRow(Unit, "IC " + IC + " unassigned from serial " + Serial));
        }

        /// <summary>
        /// A row for each unit of the load.
        /// </summary>
        private string ReviewLoad(string LoadNum)
        {
            XElement Load = Data.Find("LtmLoads", "Number", LoadNum);
            if (Load == null)
                return Refused("Load " + LoadNum + " not found");
            return DataSet(Load.Elements("Unit").Select(u => UnitRow(u, string.Empty)).ToArray());
        }

        /// <summary>
        /// The unit holding the IC, or with an empty IC the unit of the serial number.
        /// </summary>
        private string ReviewUnit(string IC, string SerialNum)
        {
            XElement Unit = IC.Length > 0 ? UnitWithIC(IC) : Units().FirstOrDefault(u => ErpData.SameKey(ErpData.Text(u, "Serial"), SerialNum));
            if (Unit == null)
                return Refused(IC.Length > 0 ? "IC " + IC + " is not assigned" : "Serial " + SerialNum + " not found");
            return DataSet(UnitRow(Unit, string.Empty));
        }
    }
}
