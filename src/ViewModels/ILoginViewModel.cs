/*
 * Callers set Login and Password first, then call DoLogin.
 */
namespace MelmeZo.ViewModels;

public interface ILoginViewModel
{
    string Login { get; set; }
    string Password { get; set; }
    void DoLogin();
}
