/*
 * Groups two enumerations inside a class named Enum; within DraroTra.Utils, the unqualified name
 * Enum resolves to this class rather than System.Enum.
 */
using System;

namespace DraroTra.Utils
{
    public class Enum
    {
        /// <summary>
        /// Members have no explicit values, so they number from zero in declaration order: login is
        /// 0 and tallyStatus is 16. Inserting or reordering members shifts every later number.
        /// </summary>
        public enum ApiType
        {
            login,
            setting,
            items,
            customerOrder,
            tally,
            salesInvoice,
            customerOutstanding,
            customers,
            stock,
            customerPayment,
            customerPaymentPostingConfirmation,
            customerPostedPayment,
            getCustomerOrder,
            getCustomerPayment,
            logs,
            postOrderStatus,
            tallyStatus
        }

        /// <summary>
        /// Entity kinds share this enum with the HTTP verbs GET, POST, PUT and DELETE, which take
        /// values 20 to 23.
        /// </summary>
        public enum RequestType
        {
            Company,
            Payment,
            Invoice,
            Ageing,
            Group,
            Vendor,
            Bank,
            GetSettings,
            PostSettings,
            Item,
            Customer,
            SalesInvoice,
            CustomerOutstanding,
            Stock,
            CustomerPaymentPostingConfirmation,
            CustomerPostedPayment,
            CustomerPayment,
            CustomerOrder,
            GetCustomerOrder,
            GetCustomerPayment,
            GET,
            POST,
            PUT,
            DELETE,
            Logs,
            PostOrderStatus,
            TallyStatus
        }
    }
}
