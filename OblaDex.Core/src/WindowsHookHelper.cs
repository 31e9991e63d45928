using System;
using System.Runtime.InteropServices;

/// <summary>
/// 挂钩操作的函数共享类
/// </summary>
public class WindowsHookHelper
{
    /// <summary>
    /// 设置钩子
    /// </summary>
    /// <param name="idHook">钩子代号</param>
    /// <param name="lpfn">钩子函数入口指针</param>
    /// <param name="hmod">应用程序实例句柄</param>
    /// <param name="dwThreadId">绑定线程Id</param>
    /// <returns>成功为钩子的句柄，否则为0</returns>
    [DllImport("User32.dll")]
    public static extern IntPtr SetWindowsHookEx(int idHook, HookDelegate lpfn, IntPtr hmod, int dwThreadId);

    /// <summary>
    /// 卸载钩子
    /// </summary>
    /// <param name="hHook">SetWindowsHookEx返回的钩子句柄</param>
    [DllImport("User32.dll")]
    public static extern IntPtr UnhookWindowsHookEx(IntPtr hHook);

    /// <summary>
    /// 传递钩子信息
    /// </summary>
    [DllImport("User32.dll")]
    public static extern IntPtr CallNextHookEx(IntPtr hHook, int nCode, IntPtr wParam, IntPtr lParam);
    /// <summary>
    /// 钩子SetWindowsHookEx的钩子函数 
    /// </summary>
    public delegate IntPtr HookDelegate(int Code, IntPtr wParam, IntPtr lParam);
}
