/*
 * Holds one event handle created through Win, and offers waiting, setting and resetting on it.
 * Dispose closes the handle, so call it last.
 */
namespace Dorlalix.P5.WinDefs
{
    using System;
    public class WinEvent : IDisposable
    {
        public WinEvent(bool manualReset, bool signaled)
        {
            handle = Win.CreateEvent(IntPtr.Zero, manualReset, signaled, "");
        }
        
        public void WaitOne(uint dwMilliseconds)
        {
            Win.WaitForSingleObject(handle, dwMilliseconds);
        }
        
        public void WaitOne()
        {
            // uint.MaxValue is passed as the timeout, the largest possible limit.
            Win.WaitForSingleObject(handle, uint.MaxValue);
        }
        
        public void Set()
        {
            Win.SetEvent(handle);
        }
        
        public void Reset()
        {
            Win.ResetEvent(handle);
        }
        
        public void Dispose()
        {
            Win.CloseHandle(handle);
        }
        
        IntPtr handle = IntPtr.Zero;
    }
}
