/*
 * Defines the library's exception hierarchy, all rooted at IbexException so callers can catch one
 * type. IbexException can wrap a child exception, exposing it through getException and getChild
 * and folding its type name and message into its own message. Subclasses mostly pass a message up:
 * ImageFormatException adds a file name to getMessage, BadPropertyAccessException builds Message
 * on each read, and NoSuchTableException carries a table name.
 */
using System;
using System.Text;
namespace ibex4.exceptions
{
    [Serializable()]
    public class IbexException : Exception
    {
        /// <summary>
        /// Set only by the single-argument wrapping constructor; every other constructor leaves it
        /// null, so hasChild is false for them.
        /// </summary>
        private Exception _child = null;

        /// <summary>
        /// child must not be null, since its type is read while building the base message; for
        /// example, a wrapped IOException with message "x" gives "IOException x".
        /// </summary>
        public IbexException(Exception child)
            : base(child.GetType().Name + " " + child.Message)
        {
            this._child = child;
        }
        public IbexException(string s)
            : base(s)
        {
        }
        public IbexException()
            : base()
        {
        }
        /// <summary>
        /// Uses the standard InnerException rather than _child, so getException and getChild return
        /// null here.
        /// </summary>
        public IbexException(string message, Exception inner_exception)
            : base(message, inner_exception)
        {
        }

        public virtual Exception getException()
        {
            return this._child;
        }
        public bool hasChild()
        {
            return this._child != null;
        }
        public Exception getChild()
        {
            return _child;
        }

        /// <summary>
        /// Reads Exception.Message directly, so an override of Message in a subclass is not picked
        /// up by this method.
        /// </summary>
        public virtual string getMessage()
        {
            return base.Message;
        }
    }

    [Serializable()]
    public class EvaluationExpiredException : IbexException
    {
        public EvaluationExpiredException()
            : base()
        {
        }
    }
    [Serializable()]
    public class UpgradeRequiredException : IbexException
    {
        public UpgradeRequiredException(string msg)
            : base(msg)
        {
        }
    }
    [Serializable()]
    public class ArabicShapingException : IbexException
    {
        public ArabicShapingException(string msg)
            : base(msg)
        {
        }
    }
    [Serializable()]
    public class IncorrectEditionKeyException : IbexException
    {
        public IncorrectEditionKeyException(string msg)
            : base(msg)
        {
        }
    }

    [Serializable()]
    public class ParseFailedException : IbexException
    {
        public ParseFailedException(string s)
            : base(s)
        {
        }
    }
    [Serializable()]
    public class ImageFormatException : IbexException
    {
        private string _fileName = null;
        public ImageFormatException(string fileName, string s)
            : base(s)
        {
            _fileName = fileName;
        }
        /// <summary>
        /// With a file name "a.png" and message "bad header" this returns "File:a.png bad header";
        /// without a file name the message is returned unchanged.
        /// </summary>
        public override string getMessage()
        {
            if (_fileName != null)
            {
                return "File:" + _fileName + " " + base.getMessage();
            }
            else
            {
                return base.getMessage();
            }
        }
    }
    [Serializable()]
    public class PNGFormatException : ImageFormatException
    {
        public PNGFormatException(string fileName, string s)
            : base(fileName, s)
        {
        }
    }
    [Serializable()]
    public class BadPropertyAccessException : IbexException
    {
        private Type _calledOn;
        public BadPropertyAccessException(Type calledOn)
            : base("")
        {
            _calledOn = calledOn;
        }
        /// <summary>
        /// The base gets an empty message, and the text is built at each read, quoting the type
        /// name only when one was given.
        /// </summary>
        public override string Message
        {
            get
            {
                StringBuilder builder = new StringBuilder();
                builder.Append("attempted to access sub-property of non-compound type ");
                if (_calledOn != null)
                {
                    builder.Append("\"").Append(_calledOn.Name).Append("\"");
                }
                return builder.ToString();
            }
        }
    }
    [Serializable()]
    class NoSuchTableException : IbexException
    {
        private string _tableName;
        /// <summary>
        /// Uses the default exception message; the table name is available only through
        /// getTableName.
        /// </summary>
        public NoSuchTableException(string tname)
            : base()
        {
            _tableName = tname;
        }
        public string getTableName()
        {
            return this._tableName;
        }
    }

    [Serializable()]
    class IbexSvgException : IbexException
    {
        public IbexSvgException(string s)
            : base(s) { }
        public IbexSvgException(string s, Exception ex)
            : base(ex) { }
        public IbexSvgException()
            : base() { }
    }
    [Serializable()]
    class IbexEmptyPageCountExceededException : IbexException
    {
        public IbexEmptyPageCountExceededException(string s)
            : base(s) { }
    }

    [Serializable()]
    class IbexTableFormatException : IbexException
    {
        public IbexTableFormatException(string s)
            : base(s) { }
    }
}
