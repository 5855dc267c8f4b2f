namespace MultiEventsApp
{
    /// <summary>
    /// One entry of a Mandrill message's "to" list; the property names are the JSON names.
    /// </summary>
    public class BQEmailRecipient
    {
        public string email { get; set; }

        public string name { get; set; }

        public string type { get; set; }
    }
}
