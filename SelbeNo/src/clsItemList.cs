/*
 * Keeps a list of plate and stock-code entries in step with a WinForms ListBox. Each add appends a
 * display string to the box and stores the row index the box returns on the entry, so later
 * updates and removals can find that row. A plate already present is rejected. A stock entry
 * matching on code, lot and serial is either summed or rejected. Remove shifts the stored row
 * indexes down so they still match the box after a row is taken out, and Clear empties only the
 * entry list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SelbeNo
{
	internal class clsItemList
	{
		public int Count
		{
			get { return ListItems.Count; }
		}
		/// <summary>
		/// Entries in insertion order; each ListItem field holds that entry's row in List.
		/// </summary>
		public List<ListItemDetail> ListItems = new List<ListItemDetail>();
		/// <summary>
		/// Must be assigned before any add, since both add methods write rows into it.
		/// </summary>
		public ListBox List;

		public enum eItemType
		{
			StockCode,
			Plate
		}

		/// <summary>
		/// Returns false for a plate that is already listed, leaving the existing entry and its
		/// quantity unchanged.
		/// </summary>
		public bool AddPlateToList(string Plate, decimal Quantity)
		{
			ListItemDetail Plt = null;
			int Position = -1;

			//See if this plate has already been added
			for (int Index = 0, loopTo = ListItems.Count - 1; Index <= loopTo; Index++)
			{
				Plt = ListItems[Index];

				if (Plt.Type == ListItemDetail.eItemType.Plate && Plt.Plate == Plate)
				{
					Position = Index;
					// Pushing Index past loopTo ends the loop at the first match.
					Index = ListItems.Count;
				}
			}

			if (Position > -1)
			{
				return false;
			}

			Plt = new ListItemDetail();
			Plt.Type = ListItemDetail.eItemType.Plate;
			Plt.Plate = Plate;
			Plt.Quantity = Quantity;
			// ListBox.Items.Add returns the new row's index, which Remove and AddStockToList later
			// use to address this row.
			Plt.ListItem = List.Items.Add(FormDisplay(Plt));

			ListItems.Add(Plt);
			return true;
		}

		/// <summary>
		/// Sum decides whether a duplicate code/lot/serial adds to the existing quantity or is
		/// rejected. User1 to User5 are only stored on new entries, so summing keeps the first
		/// entry's values.
		/// </summary>
		public bool AddStockToList(string StockCode, decimal Quantity, string Lot, string Serial,
			bool Sum, string User1, string User2, string User3, string User4, string User5)
		{
			ListItemDetail Stk = null;
			int position = -1;

			for (int Index = 0, loopTo = ListItems.Count - 1; Index <= loopTo; Index++)
			{
				Stk = ListItems[Index];

				if (Stk.Type == ListItemDetail.eItemType.StockCode && Stk.StockCode == StockCode && Stk.Lot == Lot && Stk.Serial == Serial)
				{
					position = Index;
					Index = ListItems.Count;
				}
			}

			if (position > -1)
			{
				if (Sum)
				{
					// The loop stops at the match, so Stk is still the matched entry here; it is
					// taken out and reinserted at the same position with the new total, e.g. 5
					// plus 3 gives 8.
					ListItems.RemoveAt(position);
					Stk.Quantity = Stk.Quantity + Quantity;
					// Overwriting the row at ListItem keeps the box row in place rather than
					// appending a new one.
					List.Items[Stk.ListItem] = FormDisplay(Stk);
					ListItems.Insert(position, Stk);
				}
				else
				{
					return false;
				}
			}
			else
			{
				Stk = new ListItemDetail();
				Stk.Type = ListItemDetail.eItemType.StockCode;
				Stk.StockCode = StockCode;
				Stk.Quantity = Quantity;
				Stk.Lot = Lot;
				Stk.Serial = Serial;
				Stk.ListItem = List.Items.Add(FormDisplay(Stk));
				Stk.User1 = User1;
				Stk.User2 = User2;
				Stk.User3 = User3;
				Stk.User4 = User4;
				Stk.User5 = User5;

				ListItems.Add(Stk);
			}

			return true;
		}

		public void Clear()
		{
			ListItems.Clear();
		}

		/// <summary>
		/// Position is a ListBox row index. Entries above it are decremented so they still point at
		/// their rows once the box row is removed, e.g. rows 0,1,2 with 1 removed leave the last
		/// entry at 1. If no entry has that row, iRemove stays -1 and RemoveAt throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public void Remove(int Position)
		{
			ListItemDetail Information = null;
			int iRemove = -1;

			for (int i = 0, loopTo = ListItems.Count - 1; i <= loopTo; i++)
			{
				Information = ListItems[i];

				if (Information.ListItem == Position)
				{
					iRemove = i;
				}

				if (Information.ListItem > Position)
				{
					ListItems.RemoveAt(i);
					Information.ListItem -= 1;
					ListItems.Insert(i, Information);
				}
			}

			ListItems.RemoveAt(iRemove);
		}

		/// <summary>
		/// Builds "P: plate" for plates or "S: code / qty", adding " / lot" and " / serial" only
		/// when non-empty, e.g. "S: ABC / 2 / L1".
		/// </summary>
		private string FormDisplay(ListItemDetail Item)
		{
			string Display;

			if (Item.Type == ListItemDetail.eItemType.Plate)
			{
				Display = "P: " + Item.Plate;
			}
			else
			{
				Display = "S: " + Item.StockCode + " / " + Item.Quantity;

				if (!string.IsNullOrEmpty(Item.Lot))
				{
					Display = Display + " / " + Item.Lot;
				}

				if (!string.IsNullOrEmpty(Item.Serial))
				{
					Display = Display + " / " + Item.Serial;
				}
			}

			return Display;
		}


	}

	/// <summary>
	/// Plain data record for one list entry; clsItemList never sets Warehouse or Bin.
	/// </summary>
	public class ListItemDetail
	{
		public enum eItemType
		{
			StockCode,
			Plate
		}

		public eItemType Type;
		public string Plate;
		public string StockCode;
		public string Warehouse;
		public string Bin;
		public decimal Quantity;
		public string Lot;
		public string Serial;
		/// <summary>
		/// Row index of this entry in the owning ListBox.
		/// </summary>
		public int ListItem;
		public string User1;
		public string User2;
		public string User3;
		public string User4;
		public string User5;
	}
}
