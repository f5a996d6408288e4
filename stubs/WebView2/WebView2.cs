// Stand-in for Microsoft.Web.WebView2: a browser is a host that needs the Edge runtime, which no Linux machine has.
// The control accepts the page the dashboard builds and keeps it (HtmlContent), so the dashboard's own code runs to its end.
namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2Environment
    {
        public string UserDataFolder { get; private set; }

        public static Task<CoreWebView2Environment> CreateAsync(string browserExecutableFolder = null, string userDataFolder = null) =>
            Task.FromResult(new CoreWebView2Environment { UserDataFolder = userDataFolder });
    }

    public class CoreWebView2
    {
        public string HtmlContent { get; private set; }
        public void NavigateToString(string htmlContent) => HtmlContent = htmlContent;
    }
}

namespace Microsoft.Web.WebView2.WinForms
{
    public class WebView2 : Control
    {
        public Core.CoreWebView2 CoreWebView2 { get; private set; }

        public Task EnsureCoreWebView2Async(Core.CoreWebView2Environment environment = null)
        {
            CoreWebView2 ??= new Core.CoreWebView2();
            return Task.CompletedTask;
        }
    }
}
