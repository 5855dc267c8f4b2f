/*
 * Holds a BQSearchList, created empty, and the search page filters its entries through
 * App.coreContext.
 */
using System.Net.Http;

namespace MultiEventsApp
{
    public class BQCoreSystemContext
    {
        public BQSearchList searchList { get; set; }

        public BQCoreSystemContext()
        {
            searchList = new BQSearchList();
        }
    }
}
