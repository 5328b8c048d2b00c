/*
 * Lets a WPF element block until its dispatcher has run queued work at Render priority or higher.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace LandeVik
{
    public static class ExtensionMethods
    {
        public static void Refresh(this UIElement uiElement)
        {
            // The delegate does nothing; waiting for Invoke to return is the whole effect.
            uiElement.Dispatcher.Invoke(DispatcherPriority.Render, EmptyDelegate);
        }

        private static Action EmptyDelegate = delegate() { };
    }
}
