/*
 * Exception types derived from standard .NET exceptions that record the stack frames at
 * construction and return those frames, rendered as text, from StackTrace instead of the runtime's
 * trace. Each constructor passes skipFrames + 1 to ModuleInfo.GetStackFrames so its own frame is
 * left out. Checker's helpers add one per layer, so the trace starts at the code that called the
 * check. The classes have no access modifier, so outside code can catch them only as their public
 * base types. TraceAssertionException also carries the dialog result that TestSuiteInvoker reads
 * to decide whether to rerun a test.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime;
using System.Windows.Forms;

using PelsaVan.Reflection;


namespace PelsaVan
{
    /// <summary>
    ///  __呼び出し元のスタック情報と、Assert の結果(DialogResult)を保持する例外。__
    /// </summary>
    class TraceAssertionException : Exception
    {
        readonly StackFrame[] _stack;
        readonly DialogResult _result;


        internal TraceAssertionException(int skipFrames, string message, DialogResult result)
            : base(message)
        {
            // Frames are captured when the exception is created, not when it is thrown, so
            // StackTrace stays the same even if the exception is rethrown elsewhere.
            _stack  = ModuleInfo.GetStackFrames(skipFrames + 1);
            _result = result;

            // Stored in Data under the same text as TestSuiteInvoker.TestResultKey, so code that
            // sees only a plain Exception can still read the result.
            Data["TestResult"] = result;
        }


        /// <summary>
        /// inner must not be null, because inner.Message is read in the base constructor call
        /// before this body runs.
        /// </summary>
        internal TraceAssertionException(int skipFrames, Exception inner, DialogResult result)
            : base(inner.Message, inner)
        {
            _stack = ModuleInfo.GetStackFrames(skipFrames + 1);
            _result = result;

            Data["TestResult"] = result;
        }


        public DialogResult Result
        {
            get { return _result; }
        }

        public override string StackTrace
        {
            get
            {
                // Renders the frames captured at construction. A rethrow does not affect this
                // text, unlike the base implementation.
                return _stack.ToInformationLines().ToSingleStringLines();
            }
        }
    }


    class TraceArgumentException : ArgumentException
    {
        readonly StackFrame[] _stack;

        internal TraceArgumentException(int skipFrames)
        {
            _stack = ModuleInfo.GetStackFrames(skipFrames + 1);
        }

        internal TraceArgumentException(int skipFrames, string message)
            : base(message)
        {
            _stack = ModuleInfo.GetStackFrames(skipFrames + 1);
        }


        public override string StackTrace
        {
            get
            {
                return _stack.ToInformationLines().ToSingleStringLines();
            }
        }
    }


    class TraceArgumentOutOfRangeException : ArgumentOutOfRangeException
    {
        readonly StackFrame[] _stack;


        internal TraceArgumentOutOfRangeException(int skipFrames)
        {
            _stack = ModuleInfo.GetStackFrames(skipFrames + 1);
        }

        internal TraceArgumentOutOfRangeException(int skipFrames, string message)
            : base(null, message)
        {
            _stack = ModuleInfo.GetStackFrames(skipFrames + 1);
        }


        public override string StackTrace
        {
            get
            {
                return _stack.ToInformationLines().ToSingleStringLines();
            }
        }
    }

    class TraceArgumentNullException : ArgumentNullException
    {
        readonly StackFrame[] _stack;


        internal TraceArgumentNullException(int skipFrames)
        {
            _stack = ModuleInfo.GetStackFrames(skipFrames + 1);
        }

        internal TraceArgumentNullException(int skipFrames, string message)
            : base(null, message)
        {
            _stack = ModuleInfo.GetStackFrames(skipFrames + 1);
        }


        public override string StackTrace
        {
            get
            {
                return _stack.ToInformationLines().ToSingleStringLines();
            }
        }
    }

    class TraceNullReferenceException : NullReferenceException
    {
        readonly StackFrame[] _stack;


        internal TraceNullReferenceException(int skipFrames)
        {
            _stack = ModuleInfo.GetStackFrames(skipFrames + 1);
        }

        internal TraceNullReferenceException(int skipFrames, string message)
            : base(message)
        {
            _stack = ModuleInfo.GetStackFrames(skipFrames + 1);
        }


        public override string StackTrace
        {
            get
            {
                return _stack.ToInformationLines().ToSingleStringLines();
            }
        }
    }




    class TraceNotSupportedException : NotSupportedException
    {
        readonly StackFrame[] _stack;


        internal TraceNotSupportedException(int skipFrames)
        {
            _stack = ModuleInfo.GetStackFrames(skipFrames + 1);
        }

        internal TraceNotSupportedException(int skipFrames, string message)
            : base(message)
        {
            _stack = ModuleInfo.GetStackFrames(skipFrames + 1);
        }


        public override string StackTrace
        {
            get
            {
                return _stack.ToInformationLines().ToSingleStringLines();
            }
        }
    }


    class TraceInvalidOperationException : InvalidOperationException
    {
        readonly StackFrame[] _stack;


        internal TraceInvalidOperationException(int skipFrames)
        {
            _stack = ModuleInfo.GetStackFrames(skipFrames + 1);
        }

        internal TraceInvalidOperationException(int skipFrames, string message)
            : base(message)
        {
            _stack =ModuleInfo.GetStackFrames(skipFrames + 1);
        }


        public override string StackTrace
        {
            get
            {
                return _stack.ToInformationLines().ToSingleStringLines();
            }
        }
    }
}
