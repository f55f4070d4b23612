/*
 * Three-level directory of assistance centers: the model holds a list of cities, and each city
 * lists its centers. Each center carries its location, address, phone, email and reference, plus a
 * Position given as latitude and longitude doubles.
 */
using System.Collections.Generic;

namespace Core.Model
{
    public class AssistanceCenterModel
    {
        public IList<AssistanceCity> AssistanceCitys { get; set; }
    }

    public class AssistanceCity
    {
        public string City { get; set; }
        public IList<AssistanceCenter> AssistanceCenters { get; set; }
    }

    public class AssistanceCenter
    {
        public string Location { get; set; }
        public string Address { get; set; }
        public string Phone { get; set; }
        public Position Position { get; set; }
        public string Email { get; set; }
        public string Reference { get; set; }
    }

    public class Position
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
