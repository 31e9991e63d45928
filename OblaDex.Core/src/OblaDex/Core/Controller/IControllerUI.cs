/*
 * Lets a caller ask whether a controller's UI currently has focus.
 */
using System.Windows;

namespace OblaDex.Core.Controller
{
    public interface IControllerUI
    {
        bool IsFocused();
    }
}
