/*
 * Wraps a delegate as a WPF command whose enabled state is checked again whenever WPF's
 * CommandManager suggests a requery.
 */
using System;
using System.Windows.Input;

namespace MelmeZo.Helpers;
public class DelegateCommand<T> : ICommand
{
    public event EventHandler? CanExecuteChanged
    {
        add => CommandManager.RequerySuggested += value;
        remove => CommandManager.RequerySuggested -= value;
    }

    public Action<T> CommandAction { get; set; } = _ => { };
    public Func<bool> CanExecuteFunc { get; set; } = () => true;

    public void Execute(object? parameter)
    {
        // The parameter is cast to T, so a non-null parameter of another type throws here.
        CommandAction((T)parameter!);
    }

    public bool CanExecute(object? parameter)
    {
        return CanExecuteFunc == null || CanExecuteFunc();
    }
}
