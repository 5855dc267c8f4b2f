/*
 * Wraps a list of BQSpeaker that is created empty at construction; Add appends in insertion order
 * and keeps duplicates.
 */
using System.Collections.Generic;
using System.Net.Http;

namespace MultiEventsApp
{
    public class BQSpeakerList
    {
        public List<BQSpeaker> speakerList;

        public BQSpeakerList()
        {
            speakerList = new List<BQSpeaker>();
        }

        public void Add(BQSpeaker speaker)
        {
            speakerList.Add(speaker);
        }
    }
}
