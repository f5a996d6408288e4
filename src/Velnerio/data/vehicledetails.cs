/*
 * Transport details linked to a sale by sales_id, with the same members as VehicleDetail; being
 * spelled differently, the two are separate types.
 */
namespace Velnerio.data
{
    public class vehicledetails

    {
        public int VehicleId { get; set; }
        public int sales_id { get; set; }
        public string? VehicleNo { get; set; }  // Vehicle Number
        public string? DriverName { get; set; } // Driver's Name
        public string? Route { get; set; }
        public string? BiltyNo { get; set; }   // Bilty Number
        public int companyid { get; set; }
        public int loginid { get; set; }
        public string? ewaybill { get; set; }
        public string? Mobileno { get; set; }

    }
}
