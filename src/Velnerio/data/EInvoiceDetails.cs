/*
 * Records the outcome of one e-invoice request for the record named by related_id and type: the
 * IRN, AckNo and AckDate, the signed invoice and QR payload, a status and error text, the
 * EInvoiceJson text, and cancellation details.
 */
using System;

namespace Velnerio.data
{
    public class EInvoiceDetails
    {
        public int Id { get; set; }
        public int related_id { get; set; }
        public string type { get; set; }
        public string IRN { get; set; }
        public string AckNo { get; set; }
        public DateTime? AckDate { get; set; }
        public string SignedInvoice { get; set; }
        public string SignedQRCode { get; set; }
        public string QRCodeImagePath { get; set; }
        public string Status { get; set; }
        public string ErrorMessage { get; set; }
        public string EInvoiceJson { get; set; }
        public bool IsCancelled { get; set; }
        public string CancelReason { get; set; }
        public DateTime? CancelDate { get; set; }
        /// <summary>
        /// CreatedDate is not nullable, so an unset value is DateTime.MinValue; UpdatedDate,
        /// AckDate and CancelDate stay null until set.
        /// </summary>
        public DateTime CreatedDate { get; set; }
        public DateTime? UpdatedDate { get; set; }
        public int companyid { get; set; }
        public int loginid { get; set; }
    }
}
