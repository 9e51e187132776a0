/*
 * Builds up to ten custom form fields from program settings and adds a textbox for each to a
 * control chain. It then reports whether any field was filled, clears the fields and writes them
 * into an XML request. Setup must run first; until it does, the other methods do nothing or return
 * false.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using SelbeNo.myControls;

namespace SelbeNo
{
    public class gclsCFF
    {
        struct CFFInfo
        {
            public string Type;
            public string Name;
            public string Description;
            public myTextbox tbCFF;
        };
        List<CFFInfo> CFFList;

        /// <summary>
        /// Slots 0 to 9 are read from the settings keys CFFType, CFFName and CFFDesc with the slot
        /// number appended. A slot gets a textbox only when all three values are non-empty, so slot
        /// 3 can be used while slot 2 is skipped. Calling Setup again replaces the list.
        /// </summary>
        public void Setup(ControlChain cChain)
        {
            CFFList = new List<CFFInfo> { };

            string Type = null;
            string Name = null;
            string Desc = null;

            // Currently limiting CFF's to 10 so we can use index to pull correct one 0-9
            for (int i = 0; i <= 9; i++)
            {
                Type = GlobalInfo.Info.FindInfoString("CFFType" + i.ToString(), string.Empty, GlobalInfo.gblProgram);
                Name = GlobalInfo.Info.FindInfoString("CFFName" + i.ToString(), string.Empty, GlobalInfo.gblProgram);
                Desc = GlobalInfo.Info.FindInfoString("CFFDesc" + i.ToString(), string.Empty, GlobalInfo.gblProgram);
                if (Type.Length > 0 && Name.Length > 0 && Desc.Length > 0)
                {
                    CFFInfo aCff = new CFFInfo();
                    aCff.Type = Type;
                    aCff.Name = Name;
                    aCff.Description = Desc;
                    aCff.tbCFF = cChain.CreateTB(eFieldType.Other, "CFF" + i, Desc);
                    CFFList.Add(aCff);
                }
            }
        }

        /// <summary>
        /// True as soon as any field holds non-blank text.
        /// </summary>
        public bool Valid()
        {
            if (CFFList != null)
            {
                foreach (CFFInfo aCff in CFFList)
                {
                    if (aCff.tbCFF.Text.Trim().Length > 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public void Clear()
        {
            if (CFFList != null)
            {
                foreach (CFFInfo aCff in CFFList)
                {
                    aCff.tbCFF.Clear();
                    aCff.tbCFF.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Writes nothing when there are no fields. Otherwise it writes one CustomFormField per
        /// field, empty ones included, with the text trimmed.
        /// </summary>
        public void AddXML(gclsXML p)
        {
            if (CFFList == null) return;
            if (CFFList.Count == 0) return;

            p.AddLevel("CustomFormFields");

            foreach (CFFInfo aCff in CFFList)
            {
                p.AddLevel("CustomFormField");
                p.AddTag("CFFType", aCff.Type);
                p.AddTag("CFFName", aCff.Name);
                p.AddTag("Info", aCff.tbCFF.Text.Trim());
                p.EndLevel();
            }

            p.EndLevel();
        }

    }
}
