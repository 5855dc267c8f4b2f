namespace MultiEventsApp
{
    /// <summary>
    /// The conference venue. Latitude and Longitude are kept as text; RoomName is a comma-separated
    /// list of rooms.
    /// </summary>
    public class BQVenue
    {
        public string VenueName { get; set; }

        public string Latitude { get; set; }

        public string Longitude { get; set; }

        public string Address { get; set; }

        public string RoomName { get; set; }

        public string Telephone { get; set; }
    }
}
