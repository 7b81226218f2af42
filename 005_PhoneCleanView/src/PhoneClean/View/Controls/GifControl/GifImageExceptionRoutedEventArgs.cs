/*
 * Routed event arguments that also carry an Exception, in the public ErrorException field, next to
 * the event and source.
 */
using System;
using System.Windows;

using System.Windows.Controls;
using System.Windows.Controls.Primitives;


namespace PhoneClean.View.Controls.GifControl
{
    public class GifImageExceptionRoutedEventArgs : RoutedEventArgs
    {
        public Exception ErrorException;
        public GifImageExceptionRoutedEventArgs(RoutedEvent routedEvent, Object obj) : base(routedEvent, obj)
        {
        }
    }
}
