/*
 * Wraps the outcome of a clip upload as an IAsyncResult so it can be handed to an AsyncCallback.
 * It carries a Success flag and the server response object, which AsyncState also returns.
 * dropClipAsync builds it only after the response arrives, and it reports itself as completed,
 * synchronously.
 */
using System;
using System.Threading;

namespace NorvaVan.Utilities
{
    public class ClipCallbackResult : IAsyncResult
    {
        bool m_sucess { get; set; }
        object m_resultObject { get; set; }

        public object ResultObj { get { return m_resultObject; } set { m_resultObject = value; } }
        public bool Success { get { return m_sucess; } set { m_sucess = value; } }

        public ClipCallbackResult(bool status, object stateObject)
        {
            this.m_sucess = status;
            this.m_resultObject = stateObject;
        }
        public object AsyncState
        {
            get
            {
                return m_resultObject;
            }
        }

        public WaitHandle AsyncWaitHandle
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public bool CompletedSynchronously
        {
            get
            {
                return true;
            }
        }

        public bool IsCompleted
        {
            get
            {
                return true;
            }
        }
    }
}
