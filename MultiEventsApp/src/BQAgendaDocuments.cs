/*
 * Holds the documents attached to an agenda session, as returned by the API manager and read by
 * BQAgendaDetails. The JSON names match the server's fields exactly.
 */
using System.Collections.Generic;

using Xamarin.Forms;
using Newtonsoft.Json;

namespace MultiEventsApp
{
    public class BQAgendaDocumentList
    {
        public List<BQAgendaDocuments> documentList;

        public BQAgendaDocumentList()
        {
            // Starts empty so callers can read Count without a null check.
            documentList = new List<BQAgendaDocuments>();
        }

        public void Add(BQAgendaDocuments document)
        {
            documentList.Add(document);
        }
    }
    public class BQAgendaDocuments
    {
        [JsonProperty(PropertyName = "document_description")]
        public string document_description { get; set; }
        [JsonProperty(PropertyName = "document_name")]
        public string document_name { get; set; }
        [JsonProperty(PropertyName = "document_url")]
        public string document_url { get; set; }
    }
}
