/*
 * Declares a delegate for closing notifications that carry only plain EventArgs, with no extra
 * data.
 */
namespace JaldeFen.NET.Client.Controls
{
    using System;

    public delegate void ClosingEventHandler(object sender, EventArgs e);
}
