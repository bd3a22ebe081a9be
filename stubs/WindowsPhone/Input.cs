// Stand-in for the phone platform: input event arguments and input scopes of Silverlight for phone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Markup;

namespace System.Windows.Input
{
    public enum Key { None = 0, Back = 1, Tab = 2, Enter = 3, Escape = 8, Space = 9, Up = 15, Down = 17 }

    public enum InputScopeNameValue { Default = 0, Url = 1, Number = 29, TelephoneNumber = 32, EmailNameOrAddress = 45, Text = 49 }

    public delegate void KeyEventHandler(object sender, KeyEventArgs e);
    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);

    public class KeyEventArgs : RoutedEventArgs, IHandled
    {
        public KeyEventArgs(Key key)
        {
            Key = key;
        }

        public Key Key { get; private set; }
        public bool Handled { get; set; }
    }

    /// <summary>
    /// Unlike Silverlight, these argument classes carry no position or manipulation data: there is
    /// no GetPosition, only Handled.
    /// </summary>
    public class MouseButtonEventArgs : RoutedEventArgs, IHandled
    {
        public bool Handled { get; set; }
    }

    public class GestureEventArgs : RoutedEventArgs, IHandled
    {
        public bool Handled { get; set; }
    }

    public sealed class ManipulationStartedEventArgs : RoutedEventArgs, IHandled
    {
        public bool Handled { get; set; }
    }

    public sealed class ManipulationCompletedEventArgs : RoutedEventArgs, IHandled
    {
        public bool Handled { get; set; }
    }

    [ContentProperty("Names")]
    public sealed class InputScope : DependencyObject
    {
        public InputScope()
        {
            Names = new List<InputScopeName>();
        }

        public IList Names { get; private set; }
    }

    public sealed class InputScopeName : DependencyObject
    {
        public InputScopeNameValue NameValue { get; set; }
    }
}
