// File: EwayBillDetails.cs
using System;

namespace Velnerio.data
{
    /// <summary>
    /// Keeps one e-way bill per row, linked to an invoice by InvoiceId and Irn, with transport and
    /// route details plus the raw ResponseJson and ErrorMessage text.
    /// </summary>
    public class EwayBillDetails
    {
        public int EwayBillId { get; set; }
        public int CompanyId { get; set; }
        public int InvoiceId { get; set; }
        public string Irn { get; set; }
        public string EwayBillNo { get; set; }
        /// <summary>
        /// EwayBillDate is non-nullable and defaults to DateTime.MinValue, while EwayBillValidTill
        /// may be null when no end time is stored.
        /// </summary>
        public DateTime EwayBillDate { get; set; }
        public DateTime? EwayBillValidTill { get; set; }
        public string TransporterId { get; set; }
        public string TransporterName { get; set; }
        public string VehicleNo { get; set; }
        public string VehicleType { get; set; }
        /// <summary>
        /// DistanceKm is a whole number, so a fractional distance cannot be held here.
        /// </summary>
        public int DistanceKm { get; set; }
        public string ModeOfTransport { get; set; }
        public string PlaceOfDispatch { get; set; }
        public string PlaceOfDelivery { get; set; }
        public string Status { get; set; }
        public string ResponseJson { get; set; }
        public string ErrorMessage { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime? UpdatedAt { get; set; }
    }

}
