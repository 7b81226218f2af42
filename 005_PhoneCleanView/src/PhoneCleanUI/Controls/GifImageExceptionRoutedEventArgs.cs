/*
 * Routed event arguments carrying an Exception in a public field, which callers set after
 * construction.
 */
using System;
using System.Windows;

namespace PhoneCleanUI.Controls
{
    public class GifImageExceptionRoutedEventArgs : RoutedEventArgs
    {
        public Exception ErrorException;

        public GifImageExceptionRoutedEventArgs(RoutedEvent routedEvent, object obj)
            : base(routedEvent, obj)
        {
        }
    }
}
