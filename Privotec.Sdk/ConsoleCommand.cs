using System.Windows;
using System.Windows.Input;

namespace Privotec.Sdk
{
    /// <summary>
    /// A command sent inside one window: widgets of the window handle it through the window's
    /// command binding (GetCommandBinding(window).Executed), and ExecuteCommand raises it there with
    /// its argument as the parameter.
    /// </summary>
    public class ConsoleCommand
    {
        public ConsoleCommand(string name)
        {
            Command = new RoutedCommand(name, typeof(ConsoleCommand));
        }

        public RoutedCommand Command { get; }

        /// <summary>
        /// The window's binding of this command, added to the window on first use.
        /// </summary>
        public CommandBinding GetCommandBinding(Window window)
        {
            foreach (CommandBinding binding in window.CommandBindings)
            {
                if (binding.Command == Command)
                {
                    return binding;
                }
            }
            var created = new CommandBinding(Command);
            window.CommandBindings.Add(created);
            return created;
        }

        public void ExecuteCommand(object parameter, Window window)
        {
            Command.Execute(parameter, window);
        }
    }
}
