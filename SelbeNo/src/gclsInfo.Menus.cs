using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace SelbeNo
{
    /// <summary>
    /// The program menus and what the licence and the employee allow.
    /// </summary>
    public partial class gclsInfo
    {
        private string lclModules;
        private string lclSpecial;
        private int lclIssue;
        private int lclStartMenu;

        /// <summary>
        /// The menu buttons in the order HandheldConfig.xml lists them.
        /// </summary>
        public SortedList<int, ModuleStruct> ModuleList = new SortedList<int, ModuleStruct>();

        private void ReadMenus()
        {
            lclModules = FindInfoString("Modules");
            lclSpecial = FindInfoString("Special");
            lclIssue = FindInfoInteger("Issue", string.Empty, eProgram.eUnknown, 0);
            lclStartMenu = FindInfoInteger("InitialMenu", string.Empty, eProgram.eUnknown, 0);
        }

        /// <summary>
        /// The menu shown first (the server's InitialMenu, which gmdlSettings saves).
        /// </summary>
        public int StartMenu
        {
            get { return lclStartMenu; }
            set { lclStartMenu = value; }
        }

        /// <summary>
        /// The licensed modules: one character per GlobalInfo.gblAllow… code, "Y" at position
        /// code - 1 when the module may be used.
        /// </summary>
        public string Modules
        {
            get { return lclModules; }
            set
            {
                lclModules = value;
                SaveInfo("Modules", value);
            }
        }

        public string Special
        {
            get { return lclSpecial; }
            set
            {
                lclSpecial = value;
                SaveInfo("Special", value);
            }
        }

        public int Issue
        {
            get { return lclIssue; }
            set
            {
                lclIssue = value;
                SaveInfo("Issue", value);
            }
        }

        /// <summary>
        /// Whether the module with this GlobalInfo.gblAllow… code is licensed and, when the
        /// employee has a module list of its own, allowed to the employee.
        /// </summary>
        public bool Authorized(int Code)
        {
            if (!Allows(Modules, Code))
                return false;
            return string.IsNullOrEmpty(EmployeeModules) || Allows(EmployeeModules, Code);
        }

        private static bool Allows(string List, int Code)
        {
            return Code > 0 && List != null && List.Length >= Code && char.ToUpper(List[Code - 1]) == 'Y';
        }

        /// <summary>
        /// Builds the menu buttons from HandheldConfig.xml in the system folder (fetched with the
        /// settings): one Module element a button, with the attributes Program (an eProgram name
        /// or number), Name, Icon, Menu, NextMenu, CustomCode and Authorize (a gblAllow… code; a
        /// button without one is always active), and the module's settings as a Settings child.
        /// </summary>
        public void SetModuleList()
        {
            ModuleList.Clear();
            string fileName = gmdlMain.StartingSystemDir + "HandheldConfig.xml";
            if (!File.Exists(fileName))
                return;
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.Load(fileName);
            }
            catch (Exception ex)
            {
                gmdlUtility.WriteLog("gclsInfo.SetModuleList: " + ex.Message);
                return;
            }
            foreach (XmlNode node in doc.DocumentElement.SelectNodes("Module"))
            {
                ModuleStruct module = new ModuleStruct();
                module.pCode = (eProgram)Enum.Parse(typeof(eProgram), Attribute(node, "Program", "eUnknown"), true);
                module.Name = Attribute(node, "Name", module.pCode.ToString());
                module.Icon = Attribute(node, "Icon", string.Empty);
                module.Menu = Convert.ToInt32(Attribute(node, "Menu", "0"));
                module.NextMenu = Convert.ToInt32(Attribute(node, "NextMenu", "0"));
                module.CustomCode = Convert.ToInt32(Attribute(node, "CustomCode", "0"));
                XmlNode settings = node.SelectSingleNode("Settings");
                module.Settings = settings == null ? string.Empty : settings.OuterXml;
                string authorize = Attribute(node, "Authorize", string.Empty);
                module.Active = authorize.Length == 0 || Authorized(Convert.ToInt32(authorize));
                ModuleList.Add(ModuleList.Count, module);
            }
        }

        private static string Attribute(XmlNode Node, string Name, string Default)
        {
            XmlAttribute attribute = Node.Attributes[Name];
            return attribute == null ? Default : attribute.Value;
        }

        public void ClearModuleList()
        {
            ModuleList.Clear();
        }

        /// <summary>
        /// The number of active buttons on the menu.
        /// </summary>
        public int ActiveModules(int Menu)
        {
            int count = 0;
            foreach (ModuleStruct module in ModuleList.Values)
            {
                if (module.Menu == Menu && module.Active)
                    count++;
            }
            return count;
        }
    }
}
