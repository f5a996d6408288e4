namespace Velnerio.reports
{
    partial class AccountReportControl
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel _parentpanel;
        private System.Windows.Forms.Label lblStartDate;
        private System.Windows.Forms.Label lblEndDate;
        private System.Windows.Forms.Label lblAccount;
        private System.Windows.Forms.DateTimePicker dtpStartDate;
        private System.Windows.Forms.DateTimePicker dtpEndDate;
        private System.Windows.Forms.ComboBox cmbAccount;
        private System.Windows.Forms.Button btnFilter;
        private System.Windows.Forms.Button btnExportPDF;
        private System.Windows.Forms.Button btnExportExcel;
        private System.Windows.Forms.Label lblReportTitle;
        private System.Windows.Forms.Label lblDateRange;
        private System.Windows.Forms.Label lblAccountSummary;
        private System.Windows.Forms.DataGridView dgvTransactions;
        private int? CompanyID;
        private int? LoginID;
        private int? YearID;
        private DateOnly StartDate1;
        private DateOnly EndDate1;
    }
}
