using System.Data.SQLite;
using System.Windows.Forms;
using Velnerio.dbconnect;
using static Velnerio.data.query;
using static Velnerio.data.models;
using Velnerio.data;

namespace Velnerio.Purchase
{
    public partial class BatchDetailsControl : UserControl
    {
    }
}
