/*
 * Pairs a single ContactName and ContactEmail with a Contact property that returns a fixed set of
 * identical ContactList entries. The two are unrelated, because the list never reads the outer
 * properties.
 */
using System.Collections.Generic;
using System.Net.Http;

namespace MultiEventsApp
{
    public class BQSearchResult
    {
        /// <summary>
        /// A nested entry type with the same property names as the outer class, so code that reads
        /// ContactName must use the intended type.
        /// </summary>
        public class ContactList
        {
            public string ContactName { get; set; }

            public string ContactEmail { get; set; }    
        }

        /// <summary>
        /// The constructor does nothing, so the outer ContactName and ContactEmail start as null.
        /// </summary>
        public BQSearchResult()
        {

        }

        public string ContactName { get; set; }

        public string ContactEmail { get; set; }

        /// <summary>
        /// Every get builds a new list from the same literal values. Changes to a returned list or
        /// its entries are therefore lost on the next read, and two reads never share an instance.
        /// </summary>
        public List<ContactList> Contact
        {
            get
            {
                // Every entry has the same name and email, so only the number of entries varies.
                return new List<ContactList>()
                {
                    new ContactList(){ContactName="Full Name", ContactEmail="contact@mail.example"},
                    new ContactList(){ContactName="Full Name", ContactEmail="contact@mail.example"},
                    new ContactList(){ContactName="Full Name", ContactEmail="contact@mail.example"},
                    new ContactList(){ContactName="Full Name", ContactEmail="contact@mail.example"},
                    new ContactList(){ContactName="Full Name", ContactEmail="contact@mail.example"},
                    new ContactList(){ContactName="Full Name", ContactEmail="contact@mail.example"},
                    new ContactList(){ContactName="Full Name", ContactEmail="contact@mail.example"},
                    new ContactList(){ContactName="Full Name", ContactEmail="contact@mail.example"},
                    new ContactList(){ContactName="Full Name", ContactEmail="contact@mail.example"},
                    new ContactList(){ContactName="Full Name", ContactEmail="contact@mail.example"},
                    new ContactList(){ContactName="Full Name", ContactEmail="contact@mail.example"},
                    new ContactList(){ContactName="Full Name", ContactEmail="contact@mail.example"},
                    new ContactList(){ContactName="Full Name", ContactEmail="contact@mail.example"},
                    new ContactList(){ContactName="Full Name", ContactEmail="contact@mail.example"},
                    new ContactList(){ContactName="Full Name", ContactEmail="contact@mail.example"},
                    new ContactList(){ContactName="Full Name", ContactEmail="contact@mail.example"},
                    new ContactList(){ContactName="Full Name", ContactEmail="contact@mail.example"},
                    new ContactList(){ContactName="Full Name", ContactEmail="contact@mail.example"},
                    new ContactList(){ContactName="Full Name", ContactEmail="contact@mail.example"},
                    new ContactList(){ContactName="Full Name", ContactEmail="contact@mail.example"},
                    new ContactList(){ContactName="Full Name", ContactEmail="contact@mail.example"}
                };
            }
            
        }
    }
}
