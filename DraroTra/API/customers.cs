/*
 * Customer master record for one company: contact details, address, state and pin code, tax
 * identifiers and a credit limit.
 */
namespace DraroTra.API
{
    public class customers
    {
        public string customerId { get; set; }

        public string companyId { get; set; }

        public string customerName { get; set; }

        public string keyContactPerson { get; set; }

        public string email { get; set; }

        public string mobile { get; set; }

        public string address1 { get; set; }

        public string address2 { get; set; }

        public string address3 {get; set;}

        public string state { get; set; }

        public string pinCode { get; set; }

        /// <summary>
        /// This is the only numeric field here; every other field, pin code included, is a string.
        /// </summary>
        public decimal creditLimit { get; set; }

        public string pan { get; set; }

        public string gstNo { get; set; }

        public string gstRegistrationType { get; set; }
    }
}
