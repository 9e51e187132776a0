/*
 * Packs license plates into cartons and pallets through process-wide static state, and drives Post
 * to create container plates, link plates to their parents and print labels. AddPlate is the main
 * path. When CreatePlates is set and a container is empty, it creates a new carton or pallet
 * plate. It then links Plate into the carton (and the carton into the pallet on the carton's first
 * item), or straight into the pallet, counts it, and labels and resets any container that is now
 * full. CurrentQty seeds the counts from a quantity already packed, and Clear resets the run.
 */
using System.Windows.Forms;

namespace SelbeNo
{
    public class Palletize
    {
        /// <summary>
        /// Set only by AddPlateToPlate, to the level Plate was last linked into.
        /// </summary>
        public enum eLevel : int { Carton, Pallet };

        public static eLevel Level = eLevel.Carton;

        /// <summary>
        /// Items per carton; zero turns the carton level off.
        /// </summary>
        public static int PerCarton = 0;

        /// <summary>
        /// Pallet capacity, counted in cartons when PerCarton is set and in items otherwise; zero
        /// turns the pallet level off.
        /// </summary>
        public static int PerPallet = 0;

        public static int CartonCount = 0;

        /// <summary>
        /// Cartons on the open pallet, or items when cartons are off.
        /// </summary>
        public static int PalletCount = 0;

        /// <summary>
        /// Plate numbers of the open carton and pallet, emptied when that container is closed or by
        /// Clear.
        /// </summary>
        public static string CartonPlate = string.Empty;

        public static string PalletPlate = string.Empty;

        public static string CartonType = "BOX";

        public static string PalletType = "PALLET";

        public static string CartonLabel = "BOX";

        public static string PalletLabel = "PALLET";

        /// <summary>
        /// When false, AddPlate links into the existing CartonPlate and PalletPlate without
        /// creating new container plates.
        /// </summary>
        public static bool CreatePlates = false;

        /// <summary>
        /// User1 to User5 are passed to Post as extras on each created plate, and only when they
        /// are not empty.
        /// </summary>
        public static string User1 = string.Empty;

        public static string User2 = string.Empty;

        public static string User3 = string.Empty;

        public static string User4 = string.Empty;

        public static string User5 = string.Empty;

        public static string Plate = string.Empty;

        public static void Clear()
        {
            PerCarton = 0;
            PerPallet = 0;
            CartonCount = 0;
            PalletCount = 0;
            CartonPlate = string.Empty;
            PalletPlate = string.Empty;
            CreatePlates = false;
        }

        /// <summary>
        /// Rebuilds the counts for Quantity items already packed. With PerCarton 12, PerPallet 4
        /// and Quantity 30, CartonCount = 30 % 12 = 6 and PalletCount = (30 % 48 + 11) / 12 = 3.
        /// That is the two full cartons plus the partial one, from a rounded-up division. Quantity
        /// 24 gives CartonCount 0 and PalletCount 2.
        /// </summary>
        public static void CurrentQty(int Quantity)
        {
            CartonCount = 0;
            PalletCount = 0;

            if (Quantity == 0)
                return;

            if (PerCarton > 0)
            {
                CartonCount = Quantity % PerCarton;
            }

            if (PerPallet > 0)
            {
                if (PerCarton > 0)
                    PalletCount = (Quantity % (PerCarton * PerPallet) + PerCarton - 1) / PerCarton;
                else
                    PalletCount = Quantity % PerPallet;
            }
        }

        /// <summary>
        /// Posts a plate master for Post.Container with quantity 1; AddPlate reads the new plate
        /// number back from Post.ParentPlate. When Post.PostError is set, it shows the error and
        /// returns false.
        /// </summary>
        public static bool CreatePlate()
        {
            GlobalInfo.gblMessage.ShowMessage("Creating License Plates");
            if (User1.Length > 0)
                Post.AddExtra("User1", User1);

            if (User2.Length > 0)
                Post.AddExtra("User2", User2);

            if (User3.Length > 0)
                Post.AddExtra("User3", User3);

            if (User4.Length > 0)
                Post.AddExtra("User4", User4);

            if (User5.Length > 0)
                Post.AddExtra("User5", User5);

            Post.Quantity = 1;
            Post.PerformLPMaster();
            GlobalInfo.gblMessage.HideMessage();

            if (Post.PostError == true)
            {
                Window.mBoxError(Post.ErrorMessage, "Posting Error");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true at once when neither level is configured. Post.StockCode is saved first and
        /// restored after linking, because the helpers call Post.Clear in between.
        /// </summary>
        public static bool AddPlate()
        {
            if (PerCarton == 0 && PerPallet == 0)
                return true;

            var Stock = Post.StockCode;
            if (CreatePlates == true)
            {
                if (PerCarton > 0 && CartonCount == 0)
                {
                    Post.Container = CartonType;
                    Post.ParentPlate = string.Empty;
                    Post.Plate = string.Empty;

                    CreatePlate();
                    CartonPlate = Post.ParentPlate;
                }

                if (PerPallet > 0 && PalletCount == 0)
                {
                    Post.Container = PalletType;
                    Post.ParentPlate = string.Empty;
                    Post.Plate = string.Empty;

                    CreatePlate();
                    PalletPlate = Post.ParentPlate;
                }
            }

            if (PerCarton > 0)
            {
                AddPlateToCarton();
                CartonCount = CartonCount + 1;

                // CartonCount 1 means this item opened a new carton, so that carton is linked to
                // the pallet and counted on it exactly once.
                if (PerPallet > 0 && CartonCount == 1)
                {
                    AddCartonToPallet();
                    PalletCount = PalletCount + 1;
                }
            }
            else if (PerPallet > 0)
            {
                AddPlateToPallet();
                PalletCount = PalletCount + 1;
            }
            Post.StockCode = Stock;

            Post.LabelType = "LICENSE PLATE";
            // A full carton gets an EDISCL label with CartonLabel and is reset, so the next call
            // starts a new carton plate.
            if (PerCarton > 0 && PerCarton == CartonCount)
            {
                Post.Plate = CartonPlate;
                Post.LabelCode = CartonLabel;
                Post.PerformEDISCL();
                CartonCount = 0;
                CartonPlate = string.Empty;
            }

            if (PerPallet > 0 && PerPallet == PalletCount)
            {
                ClosePallet();
            }

            return true;
        }

        /// <summary>
        /// Can also close a partly filled pallet; it does nothing when pallets are off or the
        /// pallet is empty.
        /// </summary>
        public static void ClosePallet()
        {
            if (PerPallet == 0 || PalletCount == 0)
                return;

            Post.Plate = PalletPlate;
            Post.LabelCode = PalletLabel;
            Post.PerformEDISCL();
            PalletCount = 0;
            PalletPlate = string.Empty;
        }

        public static bool AddPlateToCarton()
        {
            Post.Clear();
            Post.Plate = Plate;
            Post.ParentPlate = CartonPlate;
            return PlateDetails();
        }

        public static bool AddPlateToPallet()
        {
            Post.Clear();
            Post.Plate = Plate;
            Post.ParentPlate = PalletPlate;
            return PlateDetails();
        }

        public static bool AddCartonToPallet()
        {
            Post.Clear();
            Post.Plate = CartonPlate;
            Post.ParentPlate = PalletPlate;
            return PlateDetails();
        }

        /// <summary>
        /// Chooses the link from the container plates that exist. With no carton plate, Plate goes
        /// to the pallet; with no pallet plate, Plate goes to the carton. When both exist, the
        /// carton is linked to the pallet and Level is left unchanged.
        /// </summary>
        public static bool AddPlateToPlate()
        {
            Post.Clear();
            if (CartonPlate.Length == 0)
            {
                Level = eLevel.Pallet;
                Post.ParentPlate = PalletPlate;
                Post.Plate = Plate;
            }
            else if (PalletPlate.Length == 0)
            {
                Level = eLevel.Carton;
                Post.ParentPlate = CartonPlate;
                Post.Plate = Plate;
            }
            else
            {
                Post.ParentPlate = PalletPlate;
                if (CartonPlate.Length > 0)
                    Post.Plate = CartonPlate;
            }
            return PlateDetails();
        }

        /// <summary>
        /// Unlike CreatePlate, this judges failure by a non-empty Post.ErrorMessage rather than by
        /// Post.PostError.
        /// </summary>
        public static bool PlateDetails()
        {
            GlobalInfo.gblMessage.ShowMessage("Updating License Plate");
            Post.PerformLPDetail();
            GlobalInfo.gblMessage.HideMessage();

            if (Post.ErrorMessage.Length > 0)
            {
                Window.mBoxError(Post.ErrorMessage, "Posting Error");
                return false;
            }
            return true;
        }
    }
}
