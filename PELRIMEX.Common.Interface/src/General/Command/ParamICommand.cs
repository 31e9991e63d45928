/*
 * Runs Function with the command parameter and ignores its bool result; the command is enabled
 * whenever Function is set.
 */
using System;
using System.Windows.Input;

namespace PELRIMEX.Common.Interface.General.Command
{
    /// <summary>
    /// Command that hands its parameter to Function.
    /// </summary>
    public class ParamICommand : ICommand
    {
        public Func<object, bool> Function { get; set; }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// CanExecute is false while Function is unset, so bound controls stay disabled until it is
        /// assigned.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return Function != null;
        }

        public void Execute(object parameter)
        {
            Function(parameter);
        }
    }
}
