using System;
using System.Threading;

namespace OblaDex.Core.Utils
{
	/// <summary>
	/// Named mutex shared by everyone using the same id: WaitInfinite takes it, Dispose gives it back.
	/// </summary>
	public class SingleGlobalInstance : IDisposable
	{
		private readonly Mutex _objMutex;
		private bool _bHasHandle;

		public SingleGlobalInstance(string sId)
		{
			_objMutex = new Mutex(false, sId);
		}

		public void WaitInfinite()
		{
			try
			{
				_bHasHandle = _objMutex.WaitOne(Timeout.Infinite, false);
			}
			catch (AbandonedMutexException)
			{
				_bHasHandle = true;
			}
		}

		public void Dispose()
		{
			if (_bHasHandle)
			{
				_objMutex.ReleaseMutex();
			}
			_objMutex.Close();
		}
	}
}
