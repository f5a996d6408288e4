namespace Velnerio.gst
{
    // A bank statement line's reconciliation state (bankstatements.Reconciled).
    public enum State
    {
        None = 0,
        Reconciled = 1,
    }
}
