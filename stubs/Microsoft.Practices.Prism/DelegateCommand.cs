// Stand-in for Microsoft.Practices.Prism.Commands.DelegateCommand (Prism 4): an ICommand that runs
// a delegate. Built from an Action alone, it can always execute.
using System;
using System.Windows.Input;

namespace Microsoft.Practices.Prism.Commands
{
    public class DelegateCommand : ICommand
    {
        private readonly Action executeMethod;

        public DelegateCommand(Action executeMethod)
        {
            this.executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => executeMethod();
    }
}
