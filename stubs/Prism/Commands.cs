// Stand-in for Prism 6 (Prism.Commands): ICommand over delegates.
using System;
using System.Windows.Input;

namespace Prism.Commands
{
    public class DelegateCommand : ICommand
    {
        private readonly Action executeMethod;
        private readonly Func<bool> canExecuteMethod;

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod = null)
        {
            this.executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            this.canExecuteMethod = canExecuteMethod;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute() => executeMethod();

        public bool CanExecute() => canExecuteMethod?.Invoke() ?? true;

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

        void ICommand.Execute(object parameter) => Execute();

        bool ICommand.CanExecute(object parameter) => CanExecute();
    }

    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> executeMethod;
        private readonly Func<T, bool> canExecuteMethod;

        /// <summary>
        /// Any T is accepted here; Prism 6 throws for a T that is a non-nullable value type.
        /// </summary>
        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod = null)
        {
            this.executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            this.canExecuteMethod = canExecuteMethod;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(T parameter) => executeMethod(parameter);

        public bool CanExecute(T parameter) => canExecuteMethod?.Invoke(parameter) ?? true;

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

        void ICommand.Execute(object parameter) => Execute(parameter == null ? default(T) : (T)parameter);

        bool ICommand.CanExecute(object parameter) => CanExecute(parameter == null ? default(T) : (T)parameter);
    }
}
