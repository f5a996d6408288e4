using System.Data.SQLite;
using System.Windows.Forms;
using static Velnerio.data.models;
using Velnerio.data;

namespace Velnerio.Purchase
{
    public partial class BatchDetailsControl : UserControl
    {
    }
}
