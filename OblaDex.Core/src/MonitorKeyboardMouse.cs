using System;
using System.Drawing;
using System.Windows.Forms;
using OblaDex.Core.Controller;
/// <summary>
/// Tracks the time of the user's last keyboard or mouse activity in static state shared by all
/// instances. Keys come from a low-level hook, and the mouse is sampled only when MouseMonitor is
/// called.
/// </summary>
public class MonitorKeyboardMouse
{
    //rastrea ultima iteraçao do usuario   
    private static DateTime _timeLastIterationUser;
    static Point _ptMousePosition = Point.Empty;
    //indica o tipo de hook a se usar
    private const int WH_KEYBOARD_LL = 13;
    



    //delegate do teclado
    static WindowsHookHelper.HookDelegate keyboardDelegate;
    

    //handle para controlar o uso do teclado
    static IntPtr keyBoardHandle;

    //instancias que usam o hook compartilhado
    static readonly object _hookLock = new object();
    static int _hookUsers;
    

    public MonitorKeyboardMouse()
    {
        _timeLastIterationUser = DateTime.Now;
        //habilita o monitoramento do teclado
        lock (_hookLock)
        {
            _hookUsers++;
            if (keyBoardHandle == IntPtr.Zero)
            {
                keyboardDelegate = new WindowsHookHelper.HookDelegate(KeyboardHookDelegate);

                // A global low-level keyboard hook (thread id 0). The delegate is held in a static field
                // so the garbage collector cannot collect it while Windows still calls it.
                keyBoardHandle = WindowsHookHelper.SetWindowsHookEx(WH_KEYBOARD_LL, keyboardDelegate, IntPtr.Zero, 0);
            }
        }


    }
    ~MonitorKeyboardMouse()
    {
        //remove o uso do teclado
        lock (_hookLock)
        {
            _hookUsers--;
            if (_hookUsers == 0 && keyBoardHandle != IntPtr.Zero)
            {
                WindowsHookHelper.UnhookWindowsHookEx(keyBoardHandle);
                keyBoardHandle = IntPtr.Zero;
            }
        }
    }
    
    /// <summary>
    /// The mouse is polled rather than hooked, so movement between two calls that ends at the
    /// starting position goes unnoticed.
    /// </summary>
    public static void MouseMonitor()
    {
        //verificacao do atributo ultimo tempo de iteracao, observa se mouse teve alteraçao
        //captura posicao do mouse
        Point currentPoint = System.Windows.Forms.Cursor.Position;
        //observa acao do mouse
        if (_ptMousePosition != currentPoint)
        {
            //anota o tempo da última iteraçao
            _timeLastIterationUser = DateTime.Now;
            //atualiza valor da posicao atual
            _ptMousePosition = currentPoint;
        }
    }
    /// <summary>
    /// Returns 0 while no interaction has been recorded yet. Otherwise it returns the elapsed
    /// fractional minutes, for example 90 seconds gives 1.5.
    /// </summary>
    public static double GetLastIterationInMinutes()
    {
        if (DateTime.Compare(_timeLastIterationUser, DateTime.MinValue) != 0)
        {

            if (_timeLastIterationUser != null)
            {

                return (DateTime.Now - _timeLastIterationUser).TotalMinutes;
            }
        }
        return 0;
    }
    /// Hook函数中对键盘事件的处理
    private static IntPtr KeyboardHookDelegate(int code, IntPtr wParam, IntPtr lParam)
    {
        // A negative code must be passed on without processing. Every code is forwarded so other
        // hooks keep receiving the keys.
        if (code >= 0)
        {
            _timeLastIterationUser = DateTime.Now;
        }
        return WindowsHookHelper.CallNextHookEx(keyBoardHandle, code, wParam, lParam);
    }
    
    
}
