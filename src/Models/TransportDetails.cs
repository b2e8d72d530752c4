/*
 * String-only transport row; the transport request deserializes a list of these from the service's
 * JSON reply.
 */
namespace maui_welletia.Models
{
    public class TransportDetails
    {
        public string PickUp { get; set; }
        public string Route { get; set; }
        public string VehicleNo { get; set; }
        public string DriveName { get; set; }
        public string DriverContact { get; set; }
    }
}
