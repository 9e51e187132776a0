// Stand-in for the ERP server, for runs and tests on this machine (not part of the program): the
// registration check (always refused), the employee check and the handheld parameters.
using System;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace ErpStandIn
{
    internal partial class BusinessObjects
    {
        /// <summary>
        /// EDIGRC: the stand-in registers no device. The refusal comes as a Message, which
        /// clsSysproBase.RegistrationCheck reads as a failed registration.
        /// </summary>
        private XElement RegistrationCheck(Request R)
        {
            DateTime Now = DateTime.Now;
            string Device = ErpData.Tag(R.Xml, "Handheld");
            return new XElement("RegistrationCheck",
                new XElement("SystemDate", Now.ToString("yyyy-MM-dd")),
                new XElement("SystemTime", Now.ToString("HH:mm:ss")),
                new XElement("DeviceName", Device),
                new XElement("Message", "Device '" + Device + "' is not registered: the ERP stand-in registers no device"));
        }

        /// <summary>
        /// EDISCE: the employee's record. The password hash is the data file's own (Hash), as the
        /// ERP keeps it; the stand-in makes none.
        /// </summary>
        private XElement EmployeeCheck(Request R)
        {
            string Code = ErpData.Tag(R.Xml, "Employee");
            XElement Employee = Data.Find("Employees", "Code", Code);
            if (Employee == null)
                return new XElement("EmployeeReturn", new XElement("Error", "Employee '" + Code + "' not found"));
            byte[] Password = Encoding.ASCII.GetBytes(ErpData.Text(Employee, "Password"));
            return new XElement("EmployeeReturn",
                new XElement("Employee", ErpData.Text(Employee, "Code")),
                new XElement("Name", ErpData.Text(Employee, "Name")),
                new XElement("Hash", ErpData.Text(Employee, "Hash")),
                new XElement("Modules", ErpData.Text(Employee, "Modules")),
                new XElement("Language", ErpData.Text(Employee, "Language")),
                new XElement("Operator", ErpData.Text(Employee, "Operator")),
                new XElement("Password", string.Concat(Password.Select(b => b.ToString("X2")))),
                new XElement("Scale", ErpData.Text(Employee, "Scale")),
                new XElement("Level", ErpData.Text(Employee, "Level")),
                new XElement("ReceivingBin", ErpData.Text(Employee, "ReceivingBin")),
                new XElement("ShippingBin", ErpData.Text(Employee, "ShippingBin")));
        }

        /// <summary>
        /// EDISCP: the parameters set for the handhelds (the data file's HandheldParameters).
        /// </summary>
        private XElement HandheldParameters(Request R)
        {
            XElement Parameters = Data.Section("HandheldParameters").Element("Parameters");
            if (Parameters == null)
                return new XElement("HandheldParameters", new XElement("Error", "No handheld parameters are set up"));
            return new XElement("HandheldParameters", new XElement(Parameters));
        }
    }
}
