using System.Collections.Generic;

namespace SelbeNo
{
    /// <summary>
    /// The document handling of one batch program (Receiving, Shipping, Stock Take and the others
    /// opened on gfrmMain). GlobalInfo.OpenDatabases creates the one for the chosen program as
    /// GlobalInfo.Individual; gfrmMain, gfrmNew, Retrieved, mdlRecall and gfrmItems work through it.
    /// </summary>
    public interface IIndividualSystem
    {
        /// <summary>
        /// Sets the shared names, direction and item columns of the program.
        /// </summary>
        void Settings();

        bool RetrieveNew();

        /// <summary>
        /// Asks for, or creates, one new document from the checked entries in cNew and loads it.
        /// </summary>
        bool RetrieveNew(List<string> cNew);

        bool RetrieveAndLoad(string XMLFile);

        /// <summary>
        /// Loads a document file from the server; Update merges it into the current document.
        /// </summary>
        bool RetrieveAndLoad(string XMLFile, bool Update);

        /// <summary>
        /// Checks the form of an entry; Item may come back reformatted.
        /// </summary>
        bool Validate(ref string Item);

        /// <summary>
        /// Validates an entry and checks it with the server before it is added to a new document;
        /// bClear starts a new document, so nothing is compared with the previous entry.
        /// </summary>
        bool Check(ref string Item, bool bClear);

        /// <summary>
        /// The field type of the document entry.
        /// </summary>
        eFieldType EntryType();

        eFieldType EntryType(eEntryType NewEntryType);

        /// <summary>
        /// True when the program posts in its own way, so the items screen skips the standard
        /// save, post and print.
        /// </summary>
        bool AlternatePost();

        /// <summary>
        /// Makes the next retrieve update the current document instead of loading a new one.
        /// </summary>
        bool Update { get; set; }
    }
}
