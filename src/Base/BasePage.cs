using Xamarin.Forms;

namespace IXVOFEN.Base
{
    /// <summary>
    /// The page that the app's own content pages derive from.
    /// </summary>
    public class BasePage : ContentPage
    {
    }
}
