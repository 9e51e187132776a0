using System;
using System.Windows.Forms;
using SelbeNo.myControls;

namespace SelbeNo
{
    /// <summary>
    /// A gfrmInputMany prompt for a weight: beside the entry box a scale button reads the weight
    /// from the chosen scale into it. The weight may still be typed.
    /// </summary>
    public class gfrmInputManyWeightItem : gfrmInputManyItem
    {
        public gfrmInputManyWeightItem(string prompt, bool required, string defaultValue, eFieldType fieldType, Action<string> onAccept, Action onCancel = null)
            : base(prompt, required, defaultValue, fieldType, onAccept, onCancel)
        {
        }

        internal override void AddEntry(LinearLayoutPanel llRow, int ht)
        {
            WeightButton btnWeight = new WeightButton(tbEntry);
            btnWeight.Name = "btnWeight";
            llRow.AddControl(tbEntry, LinearLayoutPanel.LayoutModes.Percent, 45, LinearLayoutPanel.LayoutModes.Fixed, ht);
            llRow.AddControl(btnWeight, LinearLayoutPanel.LayoutModes.Percent, 15, LinearLayoutPanel.LayoutModes.Fixed, ht);
        }
    }
}
