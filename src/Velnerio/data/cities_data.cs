/*
 * Maps a cities_id to a city name and its state name, both as text.
 */
namespace Velnerio.data;
 
    public class cities_data
    {
        public int cities_id { get; set; }
        public string Cities_name { get; set; }
        public string State_name { get; set; }
    }
