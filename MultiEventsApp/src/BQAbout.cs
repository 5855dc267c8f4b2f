namespace MultiEventsApp
{
    /// <summary>
    /// One entry of the About screen: a floor plan (name, image, description) or the conference text.
    /// </summary>
    public class BQAbout
    {
        public string floor_name { get; set; }

        public string floor_img { get; set; }

        public string floor_description { get; set; }

        public string about_content { get; set; }
    }
}
