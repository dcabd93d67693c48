/*
 * Exposes garbage collection to COM clients through IManagedMemoryMgr, either as forced
 * collections alone or as collections followed by a wait for finalizers.
 */
using System;
using System.Runtime.InteropServices;

namespace ElleLix.HistClient.Util
{
	[ProgId("ElleLix.HistClient.Util.ManagedMemoryManager"),
	Guid("3E4B11E5-B38A-11DA-8473-0007E978B186"),
	ClassInterface(ClassInterfaceType.None),ComVisible(true),
	ComDefaultInterface(typeof(IManagedMemoryMgr))]
	public class ManagedMemory : IManagedMemoryMgr
	{
		#region IManagedMemoryMgr Members

		// collect the garbage in the heap.
		public void CollectAll()
		{
			GC.Collect();
			GC.Collect();
			GC.Collect();
		}
		
		public void CollectAndWaitForFinalize()
		{
			CollectAll();
			// Blocks until the finalizers queued by the collections above have run, so they have
			// finished before the call returns.
			GC.WaitForPendingFinalizers();
		}
		
		#endregion

		public ManagedMemory()
		{
			
		}
	}
}
