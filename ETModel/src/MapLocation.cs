/*
 * Location record with address, coordinates, name and thumb; ToString joins all five with commas.
 */
namespace ETModel
{
    public class MapLocation
    {
        public string address;
        public double lat;
        public double lng;
        public string name;
        public string thumb;

        public override string ToString()
        {
            return $"{this.address}, {this.lat}, {this.lng}, {this.name}, {this.thumb}";
        }
    }
}
