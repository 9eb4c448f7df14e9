using Xamarin.Forms;

namespace IXVOFEN.Controls
{
    /// <summary>
    /// The navigation page that RootPage puts around each detail page.
    /// </summary>
    public class MyNavigationPage : NavigationPage
    {
        public MyNavigationPage(Page root) : base(root)
        {
        }
    }
}
