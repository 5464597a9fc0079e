/*
 * Fetches a report through TallyConnector, parses it with Parser into a static list, and reads the
 * result from that list, so each result reflects only the latest call.
 */
using System;
using System.Collections.Generic;
using BeltaTix.Reports;

namespace BraraTra
{
    internal class ReportLoader
    {
        /// <summary>
        /// Category 1 and cost centre 1 must match exactly and case-sensitively; an empty category2
        /// or costCentre2 matches any value. A failed request returns XML with no AMOUNT elements,
        /// so the sum is 0.
        /// </summary>
        static internal decimal GetCostAllocatorBalance(string companyName, string ledgerName, string category1, string costCentre1, string category2, string costCentre2, DateTime dateFrom, DateTime dateTo)
        {
            Parser.ParseCostAllocatorReport(TallyConnector.GetCostAllocatorReport(companyName, ledgerName, dateFrom, dateTo, category1, costCentre1, category2, costCentre2));

            decimal result = 0;

            foreach (CostAllocatorReport row in CostAllocatorReport.ReportCostAllocator)
            {
                if (row.CATEGORY1 == category1 && row.COSTCENTRE1 == costCentre1)
                {
                    if (String.IsNullOrEmpty(category2) || row.CATEGORY2 == category2)
                    {
                        if (String.IsNullOrEmpty(costCentre2) || row.COSTCENTRE2 == costCentre2)
                        {
                            result += row.AMOUNT;
                        }
                    }
                }
            }

            return result;
        }

        static internal List<TrialBalance> GetTrialBalance(string companyName, DateTime dateFrom, DateTime dateTo)
        {
            Parser.ParseTrialBalance(TallyConnector.GetTrialBalance(companyName, dateFrom, dateTo));
            // The parser assigns a new list on each call, so a list returned earlier is not
            // altered by later calls.
            return TrialBalance.ReportTrialBalance;

        }

    }
}
