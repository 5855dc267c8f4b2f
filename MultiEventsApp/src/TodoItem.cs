using System;
using System.Net.Http;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using Microsoft.WindowsAzure.MobileServices;

namespace MultiEventsApp
{
    /// <summary>
    /// Name is serialized as "text" and Done as "complete", so the JSON names differ from the
    /// property names. Version holds the server ETag that the mobile client uses to detect
    /// conflicting updates.
    /// </summary>
    public class TodoItem
    {
        /// <summary>
        /// The string model ID of the TodoItem
        /// </summary>
        private string id;

        /// <summary>
        /// The string model id of the TodoItem
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string Id {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// The string Text of the TodoItem
        /// </summary>
        private string name;

        /// <summary>
        /// The string text of the todoItem
        /// </summary>
        [JsonProperty(PropertyName = "text")]
        public string Name {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// The bool Completion status of the TodoItem
        /// </summary>
        private bool done;

        /// <summary>
        /// The bool indicating if the item is completed
        /// </summary>
        [JsonProperty(PropertyName = "complete")]
        public bool Done {
            get { return done; }
            set { done = value; }
        }

        /// <summary>
        /// The string ETag of the TodoItem
        /// </summary>
        [Version]
        public string Version { get; set; }
    }
}
