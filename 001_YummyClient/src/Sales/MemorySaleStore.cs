/*
 * Keeps sales in an in-memory list and looks them up by GrowerSaleId or by the optional SaleGuid.
 * It fills in each sale's customer and delivery-customer names from a separately loaded customer
 * list. Names are applied only in AddOrUpdate, Merge (through AddOrUpdate) and ReplaceAll, so
 * LoadCustomers should be called before them. Reads return array copies, filtered by season or
 * search text where asked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Yummy;
using Yummy.Sales;
using Yummy.List;
using Yummy.Types;

namespace Yummy.Client.Sales
{
    public class MemorySaleStore
    {
        readonly List<Sale> allsales;
        IEnumerable<Customer> customers;

        public MemorySaleStore()
        {
            this.allsales = new List<Sale>();
            this.customers = new List<Customer>();
        }

        public bool GotCustomers => customers.Count() > 0;

        /// <summary>
        /// Keeps a reference to the sequence, which is enumerated again for every name lookup;
        /// sales already stored keep the names they were given.
        /// </summary>
        public void LoadCustomers(IEnumerable<Customer> customers)
        {
            this.customers = customers;
        }

        #region Read

        public IEnumerable<Sale> GetAll()
        {
            return allsales.ToArray();
        }

        public Sale Get(int key)
        {
            return allsales.FirstOrDefault(a => a.GrowerSaleId == key);
        }

        public Sale Get(Guid key)
        {
            return allsales.FirstOrDefault(a => a.SaleGuid.HasValue && (a.SaleGuid.Value == key));
        }

        #endregion

        #region Write

        public void AddOrUpdate(Sale sale)
        {
            // first trim off the old version, if present
            Sale data = null;
            // The Guid match takes priority, and GrowerSaleId is tried only if it finds nothing.
            // For example, a stored sale has id 5 and no Guid, and an incoming sale has a new Guid
            // and id 5: the Guid search misses, the id search removes the stored sale, and the
            // incoming one takes its place.
            if (sale.SaleGuid.HasValue)
            {
                data = allsales.Where(b => b.SaleGuid.HasValue).FirstOrDefault(a => (a.SaleGuid.Value == sale.SaleGuid.Value));
            }
            if (data == null)
                data = allsales.FirstOrDefault(a => a.GrowerSaleId == sale.GrowerSaleId);
            if (data != null)
            {
                allsales.Remove(data);
            }

            // An unknown CustomerId gives a null name, which is still passed to ApplyCustomerName.
            var customername = customers.Where(c => c.CustomerId == sale.CustomerId).Select(c => c.Name).FirstOrDefault();
            sale.ApplyCustomerName(customername);
            var deliveryCustomerName = customers.Where(c => c.CustomerId == sale.DeliverToCustomer).Select(c => c.Name).FirstOrDefault();
            sale.ApplyDeliveryCustomerName(deliveryCustomerName);

            allsales.Add(sale);
        }

        public void Delete(Guid guid)
        {
            // A stored sale without a SaleGuid never equals guid, so this overload can only remove
            // sales that have a Guid.
            var cc = allsales.FirstOrDefault(a => a.SaleGuid == guid);
            if (cc == null) throw new Exception("Can't find the memory sale to delete");
            Console.Write("removing memory sale {0}, {1}", cc.GrowerSaleId, guid);
            allsales.Remove(cc);
        }

        public void Delete(int saleId)
        {
            var cc = allsales.FirstOrDefault(a => a.GrowerSaleId == saleId);
            if (cc == null) throw new Exception("Can't find the memory sale to delete");
            Console.Write("removing memory sale {0}, {1}", cc.GrowerSaleId, cc.SaleGuid);
            allsales.Remove(cc);
        }


        public void ReplaceAll(IEnumerable<Sale> newSales)
        {
            allsales.Clear();
            allsales.AddRange(newSales);
            foreach (var s in allsales)
            {
                var customername = customers.Where(c => c.CustomerId == s.CustomerId).Select(c => c.Name).FirstOrDefault();
                s.ApplyCustomerName(customername);
                var deliveryCustomerName = customers.Where(c => c.CustomerId == s.DeliverToCustomer).Select(c => c.Name).FirstOrDefault();
                s.ApplyDeliveryCustomerName(deliveryCustomerName);
            }
        }
        #endregion

        #region Merge

        public void Merge(IEnumerable<Sale> incoming)
        {
            // ToArray enumerates incoming once, before any AddOrUpdate changes the store.
            foreach (var p in incoming.ToArray())
            {
                AddOrUpdate(p);
            }
        }
        #endregion

        #region Season

        public IEnumerable<Sale> GetSeason(YummySeason season)
        {
            var nextSeasonDate = season.GetNextSeason().SeasonStartDate;
            // The range is half-open, so a sale dated exactly on the next season's start belongs
            // to that next season.
            return allsales.Where(s => s.SaleDate >= season.SeasonStartDate && s.SaleDate < nextSeasonDate).ToArray();
        }
        #endregion

        #region Search

        public IEnumerable<Sale> Search(string searchString)
        {

            int searchNumber;
            if (string.IsNullOrWhiteSpace(searchString))
                return new List<Sale>();
            // A numeric string is first tried as an exact GrowerSaleId. For "42", sale 42 alone is
            // returned if it exists; otherwise the search falls through to any sale whose
            // PurchaseOrder or Comment contains "42".
            if (Int32.TryParse(searchString, out searchNumber))
            {
                var match = allsales.FirstOrDefault(a => a.GrowerSaleId == searchNumber);
                if (match != null)
                    return new List<Sale>() { match };
            }
            // string.Contains compares case-sensitively, so letter case must match.
            return allsales.Where(s => ((s.PurchaseOrder != null && s.PurchaseOrder.Contains(searchString)) || (s.Comment != null && s.Comment.Contains(searchString)))).ToArray();

        }

        #endregion
    }


}
