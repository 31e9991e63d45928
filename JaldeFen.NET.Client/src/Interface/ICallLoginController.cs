/*
 * Declares an internal interface whose single parameterless method starts a login and returns
 * nothing.
 */
using JaldeFen.NET.Client.Controls;

namespace JaldeFen.NET.Client.Interface
{
    interface ICallLoginController
    {
        void DoLogin();
    }
}
