namespace Velnerio.returns
{
    partial class AddEditServiceOrderItemForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(800, 450);
            Name = "AddEditServiceOrderItemForm";
            Text = "AddEditServiceOrderItemForm";
            Load += AddEditServiceOrderItemForm_Load;
            ResumeLayout(false);
        }
    }
}
