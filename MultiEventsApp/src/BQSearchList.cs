/*
 * Wraps a list of BQSearch that is created empty at construction, and Add appends in order. The
 * search page also adds to the public field directly.
 */
using System.Collections.Generic;
using System.Net.Http;

namespace MultiEventsApp
{
    public class BQSearchList
    {
        public List<BQSearch> searchList;

        public BQSearchList()
        {
            searchList = new List<BQSearch>();
        }

        public void Add(BQSearch search)
        {
            searchList.Add(search);
        }
    }
}
