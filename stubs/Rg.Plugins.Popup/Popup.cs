// Stand-in for Rg.Plugins.Popup, the popup library of the phone app, which no registry here serves:
// a popup page, its animation settings and the stack of open popups, which the platform (host/)
// shows on top of the app's page. Written from what IXVOFEN calls.
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Animations
{
    public enum MoveAnimationOptions
    {
        Center
    }

    /// <summary>
    /// The settings of a popup's scale animation; the text screen of host/ draws no animation.
    /// </summary>
    public class ScaleAnimation
    {
        public MoveAnimationOptions PositionIn { get; set; }
        public MoveAnimationOptions PositionOut { get; set; }
        public double ScaleIn { get; set; }
        public double ScaleOut { get; set; }
        public uint DurationIn { get; set; }
        public uint DurationOut { get; set; }
        public Easing EasingIn { get; set; }
        public Easing EasingOut { get; set; }
        public bool HasBackgroundAnimation { get; set; }
    }
}

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public Animations.ScaleAnimation Animation { get; set; }

        protected virtual void OnAppearingAnimationEnd()
        {
        }

        protected virtual void OnDisappearingAnimationBegin()
        {
        }

        /// <summary>
        /// True closes the popup when the user taps outside it.
        /// </summary>
        protected virtual bool OnBackgroundClicked()
        {
            return true;
        }

        internal void SendAppearingAnimationEnd() => OnAppearingAnimationEnd();

        internal void SendDisappearingAnimationBegin() => OnDisappearingAnimationBegin();
    }
}

namespace Rg.Plugins.Popup.Services
{
    using Pages;

    public class PopupNavigation
    {
        public static PopupNavigation Instance { get; } = new PopupNavigation();

        private readonly List<PopupPage> stack = new List<PopupPage>();

        /// <summary>
        /// The open popups, the top one last.
        /// </summary>
        public IReadOnlyList<PopupPage> PopupStack => stack;

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            stack.Add(page);
            if (animate)
                page.SendAppearingAnimationEnd();
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            var page = stack[stack.Count - 1];
            if (animate)
                page.SendDisappearingAnimationBegin();
            stack.Remove(page);
            return Task.CompletedTask;
        }
    }
}
