// Part of the stand-in for the phone (host/): the UI thread and the services that Xamarin.Forms
// asks of a platform, in place of Forms.Init.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace IXVOFEN.Host
{
    /// <summary>
    /// The one UI thread: it runs, in order, the work posted to it (BeginInvokeOnMainThread and
    /// await continuations), as the phone's main thread does.
    /// </summary>
    public class FiloUI : SynchronizationContext
    {
        /// <summary>
        /// Work waits here in posting order. The single loop on filo takes one item at a time, so
        /// posted items never run at once.
        /// </summary>
        readonly BlockingCollection<(SendOrPostCallback azione, object stato)> coda = new();
        readonly Thread filo;
        /// <summary>
        /// Items posted but not yet finished. Post raises it before the add, and the loop lowers it
        /// only after the item has run, so Fermo also sees the item in progress.
        /// </summary>
        int inCoda;
        /// <summary>
        /// Tick count when the last item finished, which Fermo measures quiet from. It starts at 0,
        /// so at first only inCoda holds Fermo back.
        /// </summary>
        long ultimoLavoro;

        public FiloUI()
        {
            filo = new Thread(() =>
            {
                // The context is set on the thread itself, so awaits started here post their
                // continuations back through Post.
                SetSynchronizationContext(this);
                // GetConsumingEnumerable blocks while the queue is empty. The queue is never
                // marked complete here, so the loop runs for the life of the process; IsBackground
                // lets the process exit anyway.
                foreach (var (azione, stato) in coda.GetConsumingEnumerable())
                {
                    // An exception is printed and the loop goes on, so one failing item does not
                    // stop the UI thread.
                    try { azione(stato); }
                    catch (Exception ex) { Console.WriteLine("ERRORE: " + ex.Message); }
                    ultimoLavoro = Environment.TickCount64;
                    // Lowered only after the time is stored, so a Fermo that sees zero also sees
                    // the new time.
                    Interlocked.Decrement(ref inCoda);
                }
            }) { IsBackground = true };
            filo.Start();
        }

        public bool SuQuestoFilo => Thread.CurrentThread == filo;

        public override void Post(SendOrPostCallback d, object state)
        {
            Interlocked.Increment(ref inCoda);
            coda.Add((d, state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            // On the UI thread it runs inline, because waiting on the queue from its own consumer
            // would never return.
            if (SuQuestoFilo) { d(state); return; }
            using var fatto = new ManualResetEventSlim();
            // finally releases the caller even when d throws. The exception goes on to the loop,
            // which prints it, and does not reach the caller.
            Post(s => { try { d(s); } finally { fatto.Set(); } }, state);
            fatto.Wait();
        }

        /// <summary>
        /// Blocks the caller until azione has run on the UI thread.
        /// </summary>
        public void Esegui(Action azione) => Send(_ => azione(), null);

        /// <summary>
        /// True when nothing is queued and nothing has run for the given time.
        /// </summary>
        public bool Fermo(int quieteMs) => inCoda == 0 && Environment.TickCount64 - ultimoLavoro >= quieteMs;
    }

    class ServiziPiattaforma : IPlatformServices
    {
        readonly FiloUI ui;
        public ServiziPiattaforma(FiloUI ui) { this.ui = ui; }

        /// <summary>
        /// Any thread other than filo must go through BeginInvokeOnMainThread, which posts to the
        /// queue.
        /// </summary>
        public bool IsInvokeRequired => !ui.SuQuestoFilo;
        public string RuntimePlatform => Device.Android;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => ui.Post(_ => action(), null);
        public Ticker CreateTicker() => new TickerSenzaAnimazioni();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));
        /// <summary>
        /// Every named font size is 14.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;
        public Color GetNamedColor(string name) => Color.Default;
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        public void OpenUriAction(Uri uri) => Console.WriteLine("URI aperto: " + uri);
        public void QuitApplication() => Environment.Exit(0);
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();

        /// <summary>
        /// Each round is a new delay, after which the callback runs on the UI thread. Returning
        /// true schedules the next round and false stops it. Time spent waiting in the queue adds
        /// to the period.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback) =>
            Task.Delay(interval).ContinueWith(_ => BeginInvokeOnMainThread(() => { if (callback()) StartTimer(interval, callback); }));
    }

    /// <summary>
    /// The text screen draws no animation, so every animation ends at once.
    /// </summary>
    class TickerSenzaAnimazioni : Ticker
    {
        public override bool SystemEnabled => false;
        /// <summary>
        /// With no system timer there is nothing to start or stop.
        /// </summary>
        protected override void EnableTimer() { }
        protected override void DisableTimer() { }
    }

    class InfoSchermo : DeviceInfo
    {
        /// <summary>
        /// 1080×1920 pixels at ScalingFactor 3 gives the 360×640 scaled size.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }
}
