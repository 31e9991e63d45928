/*
 * Shows a LoadingForm modally on its own background thread so the calling thread can keep working,
 * then closes it from the caller. StartThread lazily builds that thread, whose start routine
 * OpenDialog lazily builds the form and blocks in ShowDialog. KillThread waits until the form has
 * a window handle, then uses Invoke to run CloseDialog on the form's own thread. The form and
 * thread fields are shared by both threads, and any name must be stored before the thread starts.
 */
using System;
using System.Threading;

namespace JaldeFen.NET.Client.Interface
{
    public class WaitThread
    {
        #region Intern delegates
        private delegate void FinalizeDialog();
        #endregion

        #region Member Variables
        private LoadingForm _frmLoadForm;

        private Thread _objThread;
        private ThreadStart _objThreadFunction;
        
        private string _sName;
        #endregion

        #region Constructors
        public WaitThread()
        {
        }
        #endregion

        #region Public functions
        public void StartThread()
        {
            // LoadingThread creates a new thread when the field is null; the IsAlive check keeps a
            // running thread from being started a second time.
            Thread objThread = LoadingThread;
            if (!objThread.IsAlive)
            {
                objThread.Start();
            }
        }
        public void StartThread(string sName)
        {
            // The name is read only when the form is first built on the new thread, so it has to
            // be stored before the thread starts.
            _sName = sName;
            StartThread();
        }
        public void KillThread()
        {
            Thread objThread = LoadingThread;
            if ((objThread == null) || (!objThread.IsAlive))
            {
                return;
            }

            // Invoke needs a created handle, so this spins in 1 ms steps until the form exists and
            // has one; if the thread has already ended, there is no dialog to close.
            while ((_frmLoadForm == null) || (!_frmLoadForm.IsHandleCreated))
            {
                if (!objThread.IsAlive)
                {
                    return;
                }
                Thread.Sleep(1);
            }

            FinalizeDialog objFinalizeDialog = new FinalizeDialog(CloseDialog);
            // Invoke blocks until CloseDialog has run on the thread that owns the form, which ends
            // that thread's ShowDialog.
            LoadingForm.Invoke(objFinalizeDialog);
            try
            {
                if (!_objThread.IsAlive || _objThread.IsBackground)
                {
                    // Dropping the reference lets the next StartThread create a fresh Thread,
                    // since an ended Thread cannot be started again.
                    _objThread = null;
                }
            }
            catch (ThreadStateException)
            { }
            catch (ThreadAbortException)
            { }
        }
        #endregion

        #region Private functions
        private void OpenDialog()
        {
            // ShowDialog runs the form's message loop on this thread until CloseDialog closes it;
            // the thread then ends.
            LoadingForm.ShowDialog();
        }
        private void CloseDialog()
        {
            LoadingForm.Close();
            LoadingForm.Dispose();
            // Clearing the field makes the next use build a new form.
            LoadingForm = null;
        }
        #endregion

        #region Private properties
        private LoadingForm LoadingForm
        {
            get
            {
                if (_frmLoadForm == null)
                {
                    // Names that are null, empty or whitespace only use the default form;
                    // otherwise the trimmed text is used, e.g. "  Saving " becomes "Saving".
                    if ((_sName != null) && (_sName.Trim().Length > 0))
                    {
                        _frmLoadForm = new LoadingForm(_sName.Trim());
                    }
                    else
                    {
                        _frmLoadForm = new LoadingForm();
                    }
                }
                return _frmLoadForm;
            }
            set { _frmLoadForm = value; }
        }
        private Thread LoadingThread
        {
            get
            {
                if (_objThread == null)
                {
                    _objThread = new Thread(ThreadFunction);
                    // As a background thread, an open dialog does not keep the process alive on
                    // exit.
                    _objThread.IsBackground = true;
                }
                return _objThread;
            }
            set { _objThread = value; }
        }
        private ThreadStart ThreadFunction
        {
            get
            {
                if (_objThreadFunction == null)
                {
                    _objThreadFunction = new ThreadStart(OpenDialog);
                }
                return _objThreadFunction;
            }
            set { _objThreadFunction = value; }
        }
        #endregion
    }
}
