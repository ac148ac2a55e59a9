/*
 * Copies an exception chain into plain string properties that can be stored and later rebuilt. The
 * type comes from the outer exception only, while each inner exception's message and stack trace
 * are appended after a "---" separator line. ToException wraps the gathered text in a plain
 * Exception.
 */
using System;

namespace Backup
{
    public class MyException
    {
        public MyException(){}
        public MyException(Exception e)
        {
            this.Type = e.GetType().ToString();
            this.Message = e.Message;
            this.StackTrace = e.StackTrace;
            // The outer exception was captured above, so the loop starts at the first inner
            // exception.
            e = e.InnerException;
            while (e != null)
            {
                this.Message += string.Format("\r\n---\r\n{0}", e.Message);
                this.StackTrace += string.Format("\r\n---\r\n{0}", e.StackTrace);
                e = e.InnerException;
            }
                
        }
        public String Message { get; set; }
        public String StackTrace { get; set; }
        public String Type { get; set; }        

        public Exception ToException()
        {
            // The result is always a base Exception, so the original exception type survives only
            // as text in its message.
            return new Exception(string.Format("{0}: {1}\r\n\r\n\r\nStackTrace:\r\n{2}", Type, Message, StackTrace));
        }
    }
}
