// Stand-in for the Guna.UI2.WinForms control library, which no package registry here serves.
// Each control is the plain Windows Forms control it styles, so the screens that use it take input as usual.
namespace Guna.UI2.WinForms
{
    public class Guna2TextBox : TextBox { }

    public class Guna2ComboBox : ComboBox { }

    public class Guna2Panel : Panel { }
}

// Namespaces that some files import without using a type from them.
namespace Guna.UI2.WinForms.Suite { internal static class SuiteNamespace { } }

namespace Guna.UI2.WinForms.Enums { internal static class EnumsNamespace { } }

namespace Guna.UI2.WinForms.Helpers { public static class DataGridViewPrint { } }
