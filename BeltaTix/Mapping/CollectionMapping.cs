/*
 * Builds a static lookup table that pairs a property name, an XML collection path and the .NET
 * element type for each repeating child collection in the BeltaTix model. InitializeMapping fills
 * the shared Mapping list, which stays null until that method runs, and every later call replaces
 * it with a fresh list. Most property names match list properties declared on the transaction
 * classes (Voucher.LEDGERENTRIESLIST, LedgerEntry.BANKALLOCATIONSLIST,
 * InventoryEntry.BATCHALLOCATIONSLIST and so on), so renaming either side breaks the pairing.
 * Entries whose element type is string carry a two-segment path ending in the child element name.
 */
using System;
using System.Collections.Generic;
using BeltaTix.Masters;

namespace BeltaTix.Mapping
{
    /// <summary>
    /// One row of the table; rows are only built by the object initializers in InitializeMapping,
    /// so the three properties are set together and never change afterwards.
    /// </summary>
    internal class CollectionMapping
    {
        /// <summary>
        /// Key on the model side, written in upper case to match the upper-case property names such
        /// as LEDGERENTRIESLIST and ADDRESS.
        /// </summary>
        internal string PropertyName { get; set; }
        /// <summary>
        /// XML path of the collection, either a single ".LIST" element name or, for string lists,
        /// "X.LIST/X" naming the repeated child.
        /// </summary>
        internal string XmlCollectionName { get; set; }
        /// <summary>
        /// Element type of the collection: string for plain text lists, otherwise a model class
        /// from Masters or Transactions.
        /// </summary>
        internal Type ClassType { get; set; }

        /// <summary>
        /// Shared by the whole process and null until InitializeMapping is called; it is public and
        /// settable, so any code can swap the whole table.
        /// </summary>
        public static List<CollectionMapping> Mapping { get; set; }

        /// <summary>
        /// Replaces Mapping with a new list holding 39 rows, in insertion order. Rows are not
        /// checked for duplicate keys. A first-match search by XML name therefore depends on this
        /// order.
        /// </summary>
        public static void InitializeMapping()
        {
            Mapping = new List<CollectionMapping>();
            Mapping.Add(new CollectionMapping { PropertyName = "LANGUAGENAMES", XmlCollectionName = "LANGUAGENAME.LIST", ClassType = typeof(LanguageName) });
            // String-typed rows use a two-part path, here the NAME children inside NAME.LIST,
            // unlike class-typed rows that name only the .LIST element.
            Mapping.Add(new CollectionMapping { PropertyName = "NAMES", XmlCollectionName = "NAME.LIST/NAME", ClassType = typeof(string) });
            Mapping.Add(new CollectionMapping { PropertyName = "MAILINGNAMES", XmlCollectionName = "MAILINGNAME.LIST/MAILINGNAME", ClassType = typeof(string) });
            Mapping.Add(new CollectionMapping { PropertyName = "ADDRESS", XmlCollectionName = "ADDRESS.LIST/ADDRESS", ClassType = typeof(string) });
            Mapping.Add(new CollectionMapping { PropertyName = "BASICBUYERADDRESS", XmlCollectionName = "BASICBUYERADDRESS.LIST/BASICBUYERADDRESS", ClassType = typeof(string) });
            Mapping.Add(new CollectionMapping { PropertyName = "LEDGERMULTIADDRESS", XmlCollectionName = "LEDMULTIADDRESSLIST.LIST", ClassType = typeof(LedgerMultiAddress) });
            // "BILLALLOCATIONS.LIST" appears here for LedgerBillAllocation and again at the
            // BILLALLOCATIONSLIST row for BillAllocation. A search that takes the first row by XML
            // name returns this one (index 6), so only PropertyName tells the two apart.
            Mapping.Add(new CollectionMapping { PropertyName = "LEDGERBILLALLOCATIONS", XmlCollectionName = "BILLALLOCATIONS.LIST", ClassType = typeof(LedgerBillAllocation) });
            Mapping.Add(new CollectionMapping { PropertyName = "LEDGERPAYMENTDETAILS", XmlCollectionName = "PAYMENTDETAILS.LIST", ClassType = typeof(LedgerPaymentDetail) });
            Mapping.Add(new CollectionMapping { PropertyName = "BOM", XmlCollectionName = "MULTICOMPONENTLIST.LIST", ClassType = typeof(StockItemBoM) });
            Mapping.Add(new CollectionMapping { PropertyName = "BOMITEMS", XmlCollectionName = "MULTICOMPONENTITEMLIST.LIST", ClassType = typeof(StockItemBoMItem) });
            // OLDBOM and BOMITEMS share the StockItemBoMItem type but come from different XML
            // collections.
            Mapping.Add(new CollectionMapping { PropertyName = "OLDBOM", XmlCollectionName = "COMPONENTLIST.LIST", ClassType = typeof(StockItemBoMItem) });
            Mapping.Add(new CollectionMapping { PropertyName = "PRICELIST", XmlCollectionName = "FULLPRICELIST.LIST", ClassType = typeof(StockItemPriceList) });
            Mapping.Add(new CollectionMapping { PropertyName = "PRICELISTDETAILS", XmlCollectionName = "PRICELEVELLIST.LIST", ClassType = typeof(StockItemPriceListDetail) });
            // "BATCHALLOCATIONS.LIST" also appears in the BATCHALLOCATIONSLIST row with
            // BatchAllocation. This row comes first, so a lookup by XML name alone returns
            // StockItemBatchAllocation.
            Mapping.Add(new CollectionMapping { PropertyName = "BATCHALLOCATIONS", XmlCollectionName = "BATCHALLOCATIONS.LIST", ClassType = typeof(StockItemBatchAllocation) });
            // STANDARDCOSTLIST and STANDARDPRICELIST both map to StockItemRate and differ only by
            // name and XML path.
            Mapping.Add(new CollectionMapping { PropertyName = "STANDARDCOSTLIST", XmlCollectionName = "STANDARDCOSTLIST.LIST", ClassType = typeof(StockItemRate) });
            Mapping.Add(new CollectionMapping { PropertyName = "STANDARDPRICELIST", XmlCollectionName = "STANDARDPRICELIST.LIST", ClassType = typeof(StockItemRate) });
            Mapping.Add(new CollectionMapping { PropertyName = "INVOICEDELNOTESLIST", XmlCollectionName = "INVOICEDELNOTES.LIST", ClassType = typeof(BeltaTix.Transactions.InvoiceDelNotes) });
            Mapping.Add(new CollectionMapping { PropertyName = "INVOICEORDERLISTLIST", XmlCollectionName = "INVOICEORDERLIST.LIST", ClassType = typeof(BeltaTix.Transactions.InvoiceOrderList) });
            // LedgerEntry is the element type of three rows (LEDGERENTRIES, ALLLEDGERENTRIES and
            // ACCOUNTINGALLOCATIONS). The type alone cannot identify which collection an item came
            // from.
            Mapping.Add(new CollectionMapping { PropertyName = "LEDGERENTRIESLIST", XmlCollectionName = "LEDGERENTRIES.LIST", ClassType = typeof(BeltaTix.Transactions.LedgerEntry) });
            Mapping.Add(new CollectionMapping { PropertyName = "ALLLEDGERENTRIESLIST", XmlCollectionName = "ALLLEDGERENTRIES.LIST", ClassType = typeof(BeltaTix.Transactions.LedgerEntry) });
            Mapping.Add(new CollectionMapping { PropertyName = "ALLINVENTORYENTRIESLIST", XmlCollectionName = "ALLINVENTORYENTRIES.LIST", ClassType = typeof(BeltaTix.Transactions.InventoryEntry) });
            Mapping.Add(new CollectionMapping { PropertyName = "CATEGORYENTRYLIST", XmlCollectionName = "CATEGORYENTRY.LIST", ClassType = typeof(BeltaTix.Transactions.CategoryEntry) });
            Mapping.Add(new CollectionMapping { PropertyName = "EMPLOYEEENTRIESLIST", XmlCollectionName = "EMPLOYEEENTRIES.LIST", ClassType = typeof(BeltaTix.Transactions.EmployeeEntry) });
            Mapping.Add(new CollectionMapping { PropertyName = "PAYHEADALLOCATIONSLIST", XmlCollectionName = "PAYHEADALLOCATIONS.LIST", ClassType = typeof(BeltaTix.Transactions.PayheadAllocation) });
            Mapping.Add(new CollectionMapping { PropertyName = "EWAYBILLDETAILSLIST", XmlCollectionName = "EWAYBILLDETAILS.LIST", ClassType = typeof(BeltaTix.Transactions.EwayBillDetail) });
            Mapping.Add(new CollectionMapping { PropertyName = "TRANSPORTDETAILSLIST", XmlCollectionName = "TRANSPORTDETAILS.LIST", ClassType = typeof(BeltaTix.Transactions.TransportDetail) });
            // The XML names here keep the "UDF:" prefix as literal text in both path segments; the
            // row pairs with LedgerEntry.UDFUSERDESCRIPTIONLIST.
            Mapping.Add(new CollectionMapping { PropertyName = "UDFUSERDESCRIPTIONLIST", XmlCollectionName = "UDF:USERDESCRIPTION.LIST/UDF:USERDESCRIPTION", ClassType = typeof(string) });
            Mapping.Add(new CollectionMapping { PropertyName = "BANKALLOCATIONSLIST", XmlCollectionName = "BANKALLOCATIONS.LIST", ClassType = typeof(BeltaTix.Transactions.BankAllocation) });
            Mapping.Add(new CollectionMapping { PropertyName = "BILLALLOCATIONSLIST", XmlCollectionName = "BILLALLOCATIONS.LIST", ClassType = typeof(BeltaTix.Transactions.BillAllocation) });
            Mapping.Add(new CollectionMapping { PropertyName = "CATEGORYALLOCATIONSLIST", XmlCollectionName = "CATEGORYALLOCATIONS.LIST", ClassType = typeof(BeltaTix.Transactions.CategoryAllocation) });
            Mapping.Add(new CollectionMapping { PropertyName = "COSTCENTREALLOCATIONSLIST", XmlCollectionName = "COSTCENTREALLOCATIONS.LIST", ClassType = typeof(BeltaTix.Transactions.CostCentreAllocation) });
            Mapping.Add(new CollectionMapping { PropertyName = "BASICUSERDESCRIPTIONLIST", XmlCollectionName = "BASICUSERDESCRIPTION.LIST/BASICUSERDESCRIPTION", ClassType = typeof(string) });
            Mapping.Add(new CollectionMapping { PropertyName = "ACCOUNTINGALLOCATIONSLIST", XmlCollectionName = "ACCOUNTINGALLOCATIONS.LIST", ClassType = typeof(BeltaTix.Transactions.LedgerEntry) });
            Mapping.Add(new CollectionMapping { PropertyName = "BATCHALLOCATIONSLIST", XmlCollectionName = "BATCHALLOCATIONS.LIST", ClassType = typeof(BeltaTix.Transactions.BatchAllocation) });
            // INVENTORYENTRIESIN and INVENTORYENTRIESOUT also use InventoryEntry, matching the
            // three InventoryEntry lists on Voucher.
            Mapping.Add(new CollectionMapping { PropertyName = "INVENTORYENTRIESINLIST", XmlCollectionName = "INVENTORYENTRIESIN.LIST", ClassType = typeof(BeltaTix.Transactions.InventoryEntry) });
            Mapping.Add(new CollectionMapping { PropertyName = "INVENTORYENTRIESOUTLIST", XmlCollectionName = "INVENTORYENTRIESOUT.LIST", ClassType = typeof(BeltaTix.Transactions.InventoryEntry) });
            // The last three rows use fully qualified Masters types, which are stock-item tax
            // classes.
            Mapping.Add(new CollectionMapping { PropertyName = "GSTDETAILSLIST", XmlCollectionName = "GSTDETAILS.LIST", ClassType = typeof(BeltaTix.Masters.StockItemGstDetails) });
            Mapping.Add(new CollectionMapping { PropertyName = "STATEWISEDETAILSLIST", XmlCollectionName = "STATEWISEDETAILS.LIST", ClassType = typeof(BeltaTix.Masters.StockItemTaxRate) });
            Mapping.Add(new CollectionMapping { PropertyName = "RATEDETAILSLIST", XmlCollectionName = "RATEDETAILS.LIST", ClassType = typeof(BeltaTix.Masters.StockItemTaxDetails) });
        }
    }
}
