/*
 * Wraps a list of BQAgenda that is created empty at construction; Add appends in insertion order
 * and keeps duplicates.
 */
using System.Collections.Generic;
using System.Net.Http;

namespace MultiEventsApp
{
    public class BQAgendaList
    {
        public List<BQAgenda> agendaList;

        public BQAgendaList()
        {
            agendaList = new List<BQAgenda>();
        }

        public void Add(BQAgenda agenda)
        {
            agendaList.Add(agenda);
        }
    }
}
