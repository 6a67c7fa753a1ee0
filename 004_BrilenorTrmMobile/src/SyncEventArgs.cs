/*
 * Carries one read-only count to handlers of the sync and count events.
 */
using System;

namespace Brilenor.Trm.Mobile
{
	public class SyncEventArgs
	{
		private Int32 _Count;

		public Int32 Count
		{
			get
			{
				return _Count;
			}
		}

		public SyncEventArgs(Int32 count)
		{
			_Count = count;
		}
	}
}
