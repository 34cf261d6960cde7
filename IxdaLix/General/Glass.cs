/*
 * Glass tells whether Windows desktop composition (the Aero glass look) is on, and raises the
 * attached routed event IsSupportedChanged on every window when that changes. Each window's
 * message hook is added once it is loaded; the first use of Glass, such as XAML attaching a
 * handler, registers the class handler that adds it. A window with a transparent background (and
 * no layered transparency) gets the glass frame extended over its whole client area while
 * composition is on, so what it leaves uncovered shows as glass. Where dwmapi.dll is missing,
 * composition is not supported.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace IxdaLix.General
{
    /// <summary>
    /// Reports whether glass (desktop composition) is supported and when that changes.
    /// </summary>
    public static class Glass
    {
        private const int WM_DWMCOMPOSITIONCHANGED = 0x031E;

        public static readonly RoutedEvent IsSupportedChangedEvent =
            EventManager.RegisterRoutedEvent("IsSupportedChanged", RoutingStrategy.Direct,
            typeof(RoutedEventHandler), typeof(Glass));

        /// <summary>
        /// Windows whose message hook has been added.
        /// </summary>
        private static readonly DependencyProperty IsHookedProperty =
            DependencyProperty.RegisterAttached("IsHooked", typeof(bool), typeof(Glass),
            new PropertyMetadata(false));

        static Glass()
        {
            EventManager.RegisterClassHandler(typeof(Window), FrameworkElement.LoadedEvent,
                new RoutedEventHandler(window_Loaded));
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct Margins
        {
            public int Left, Right, Top, Bottom;
        }

        [DllImport("dwmapi.dll")]
        private static extern int DwmIsCompositionEnabled(out bool enabled);

        [DllImport("dwmapi.dll")]
        private static extern int DwmExtendFrameIntoClientArea(IntPtr hwnd, ref Margins margins);

        /// <summary>
        /// True when desktop composition is enabled.
        /// </summary>
        public static bool IsSupported
        {
            get
            {
                if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                    return false;
                try
                {
                    bool enabled;
                    return DwmIsCompositionEnabled(out enabled) == 0 && enabled;
                }
                catch (DllNotFoundException)
                {
                    return false;
                }
            }
        }

        public static void AddIsSupportedChangedHandler(DependencyObject d, RoutedEventHandler handler)
        {
            ((UIElement)d).AddHandler(IsSupportedChangedEvent, handler);
        }

        public static void RemoveIsSupportedChangedHandler(DependencyObject d, RoutedEventHandler handler)
        {
            ((UIElement)d).RemoveHandler(IsSupportedChangedEvent, handler);
        }

        private static void window_Loaded(object sender, RoutedEventArgs e)
        {
            Window window = (Window)sender;
            if ((bool)window.GetValue(IsHookedProperty))
                return;
            HwndSource source = (HwndSource)PresentationSource.FromVisual(window);
            if (source == null)
                return;
            window.SetValue(IsHookedProperty, true);
            ExtendGlass(window, source);
            source.AddHook(delegate(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
            {
                if (msg == WM_DWMCOMPOSITIONCHANGED)
                {
                    ExtendGlass(window, source);
                    window.RaiseEvent(new RoutedEventArgs(IsSupportedChangedEvent, window));
                }
                return IntPtr.Zero;
            });
        }

        /// <summary>
        /// Extends the glass frame over the client area of a window whose background is transparent.
        /// </summary>
        private static void ExtendGlass(Window window, HwndSource source)
        {
            SolidColorBrush background = window.Background as SolidColorBrush;
            if (window.AllowsTransparency || background == null || background.Color.A != 0 || !IsSupported)
                return;
            source.CompositionTarget.BackgroundColor = Colors.Transparent;
            Margins margins = new Margins() { Left = -1, Right = -1, Top = -1, Bottom = -1 };
            DwmExtendFrameIntoClientArea(source.Handle, ref margins);
        }
    }
}
