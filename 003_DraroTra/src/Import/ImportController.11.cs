using DraroTra.Companies;
using PriroLio;
using PriroLio.Enums;
using PriroLio.Models;
using PriroLio.NewRelic;
using Newtonsoft.Json;
using NLog;
using OrchidCore.Data;
using BeltaTix;
using SessionC = DraroTra.Common.Session;

namespace DraroTra.Import
{
    public partial class ImportController
    {
        /// <summary>
        /// Numeric values of the stages a day's sync status can take; the enum is private, so only
        /// the shown values are known to be in use.
        /// </summary>
        private enum SyncStatusCondition
        {
            SyncStarting = 0,
            SyncEnded = 1,
            TallyError = 2,
            SyncEndedWithoutData = 3
        }
    }
}
