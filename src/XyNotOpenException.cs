/*
 * Defines an exception that carries only a message, which it passes to the base Exception.
 */
using System;

namespace ObteRix
{
    /// <summary>
    /// 图件未打开异常
    /// </summary>
    public class XyNotOpenException : Exception
    {
        public XyNotOpenException(string message) : base(message)
        {
        }
    }
}
