using System;
using System.Collections;
using System.Data;
using System.Runtime.Serialization;
using Sage.Diagnostics;

namespace Sage.Data.CRE
{
   /// <summary>
   /// Generic base exception used to handle all thrown exceptions.
   /// </summary>
   [Serializable]
   [System.Runtime.InteropServices.ComVisible(false)]
   public class DataBridgeBaseException : System.Data.DataException
   {
      /// <summary>
      /// Serialization constructor.
      /// </summary>
      /// <param name="si"></param>
      /// <param name="sc"></param>
      protected DataBridgeBaseException(SerializationInfo si, StreamingContext sc)
         : base(si, sc)
      {
      }

      /// <summary>
      /// Base exception.
      /// </summary>
      public DataBridgeBaseException()
      {
      }

      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="errMsg">Exception message.</param>
      public DataBridgeBaseException(string errMsg)
         : base(errMsg)
      {
         try
         {
            EventLogger.LogException(this);
         }
         catch { }
      }

      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="errMsg">Exception message.</param>
      /// <param name="inner">Inner exception.</param>
      public DataBridgeBaseException(string errMsg, Exception inner)
         : base(errMsg, inner)
      {
         try
         {
            EventLogger.LogException(this);
         }
         catch { }
      }
   }

   /// <summary>
   /// Base exception telling that there is a conflict with a data object.
   /// Inherits from the base exception and stores an object attached to it.
   /// </summary>
   public class DataConflictWithObjectException : DataBridgeBaseException
   {
      private object _data;

      /// <summary>
      /// Used to create an exception for a data object that is oh-so-wrong.
      /// </summary>
      /// <param name="errMsg">The message describing the exception.</param>
      /// <param name="data">Object causing the exception.</param>
      public DataConflictWithObjectException(string errMsg, object data)
         : base(errMsg)
      {
         _data = data;
      }

      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="errMsg">Exception message.</param>
      /// <param name="inner">Inner exception.</param>
      /// <param name="data">Object causing exception.</param>
      public DataConflictWithObjectException(string errMsg, Exception inner, object data)
         : base(errMsg, inner)
      {
         _data = data;
      }
      /// <summary>
      /// The object received as a parameter to the exception.
      /// </summary>
      public object Data
      {
         get { return _data; }
      }
   }

   /// <summary>
   /// Thrown when an udpate to a record is attempted, but the current values
   /// of that record do not match the values from which the intended values
   /// have been culled.
   /// </summary>
   public class DataConflictException : DataBridgeBaseException
   {
      private Hashtable _currentValues = new Hashtable();
      private Hashtable _newValues = new Hashtable();
      private Hashtable _primaryKeyValues = new Hashtable();
      private string _message = "";

      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="currentValues">The current values in the record.</param>
      /// <param name="newValues">The new values intended for the record.</param>
      /// <param name="primaryKeys">Primary key names and values.</param>
      public DataConflictException(Hashtable currentValues, Hashtable newValues, Hashtable primaryKeys)
         : base("DataConflict")
      {
         // validate our arguments for null
         ArgumentValidator.ValidateNonNullReference(currentValues, "currentValues", "DataConflictException");
         ArgumentValidator.ValidateNonNullReference(primaryKeys, "primaryKeys", "DataConflictException");

         // set up our fields
         _currentValues = currentValues;
         _primaryKeyValues = primaryKeys;

         if (newValues != null)
            _newValues = newValues;

         var primaryKeyList = new System.Collections.Generic.List<string>();
         foreach (string key in _primaryKeyValues.Keys)
         {
            primaryKeyList.Add(string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}={1}", key, _primaryKeyValues[key].ToString()));
         }

         var fieldList = new System.Collections.Generic.List<string>();
         foreach (string key in _currentValues.Keys)
         {
            string newValue = string.Empty;
            if (_newValues.Count > 0 && _newValues[key] != null)
               newValue = _newValues[key].ToString();

            fieldList.Add(string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}\t\t{1}\t\t{2}", key, _currentValues[key].ToString(), newValue));
         }
         _message = string.Format(System.Globalization.CultureInfo.CurrentCulture, InterfaceResources.BadKeysMessage,
            string.Join("\r\n", primaryKeyList.ToArray()), string.Join("\r\n", fieldList.ToArray()));
         try
         {
            EventLogger.LogException(this);
         }
         catch { }
      }

      /// <summary>
      /// Message to accompany the exception.
      /// </summary>
      public override string Message
      {
         get { return _message; }
      }

      /// <summary>
      /// The current values.
      /// </summary>
      public Hashtable CurrentValues
      {
         get { return _currentValues; }
      }

      /// <summary>
      /// The new values.
      /// </summary>
      public Hashtable NewValues
      {
         get { return _newValues; }
      }

      /// <summary>
      /// The primary key values.
      /// </summary>
      public Hashtable PrimaryKeyValues
      {
         get { return _primaryKeyValues; }
      }
   }

    /// <summary>
    /// This exception relates to the tsDataReader
    /// </summary>
    [Serializable]
    public class tsDataReaderException : DataBridgeBaseException
    {
        /// <summary>
        /// Serialization Constructor required to make this class serializable
        /// </summary>
        /// <param name="info">Streaminginfo</param>
        /// <param name="context">Context</param>
        protected tsDataReaderException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public tsDataReaderException()
            : base()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="errMsg">Exception message</param>
        public tsDataReaderException(string errMsg)
            : base(errMsg)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="errMsg">Exception message</param>
        /// <param name="inner">Inner exception</param>
        public tsDataReaderException(string errMsg, Exception inner)
            : base(errMsg, inner)
        {
        }
    }

    /// <summary>
    /// This exception relates to tsDbCommand
    /// </summary>
    [Serializable]
    public class tsDbCommandException : DataBridgeBaseException
    {
        /// <summary>
        /// Serialization Constructor required to make this class serializable
        /// </summary>
        /// <param name="info">Streaminginfo</param>
        /// <param name="context">Context</param>
        protected tsDbCommandException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public tsDbCommandException()
            : base()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="errMsg">Exception message</param>
        public tsDbCommandException(string errMsg)
            : base(errMsg)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="errMsg">Exception message</param>
        /// <param name="inner">Inner exception</param>
        public tsDbCommandException(string errMsg, Exception inner)
            : base(errMsg, inner)
        {
        }
    }

    /// <summary>
    /// This exception relates to tsDbConnection
    /// </summary>
    [Serializable]
    public class tsDbConnectionException : DataBridgeBaseException
    {
        /// <summary>
        /// Serialization Constructor required to make this class serializable
        /// </summary>
        /// <param name="info">Streaminginfo</param>
        /// <param name="context">Context</param>
        protected tsDbConnectionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public tsDbConnectionException()
            : base()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="errMsg">Exception message</param>
        public tsDbConnectionException(string errMsg)
            : base(errMsg)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="errMsg">Exception message</param>
        /// <param name="inner">Inner exception</param>
        public tsDbConnectionException(string errMsg, Exception inner)
            : base(errMsg, inner)
        {
        }
    }

    /// <summary>
    /// This exception relates to the usage of xSQL
    /// </summary>
    [Serializable]
    public class xSQLParserException : DataBridgeBaseException
    {
        /// <summary>
        /// Serialization Constructor required to make this class serializable
        /// </summary>
        /// <param name="info">Streaminginfo</param>
        /// <param name="context">Context</param>
        protected xSQLParserException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public xSQLParserException()
            : base()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="errMsg">Exception message</param>
        public xSQLParserException(string errMsg)
            : base(errMsg)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="errMsg">Exception message</param>
        /// <param name="inner">Inner exception</param>
        public xSQLParserException(string errMsg, Exception inner)
            : base(errMsg, inner)
        {
        }
    }

    /// <summary>
    /// This exception relates to Database data parameters
    /// </summary>
    [Serializable]
    public class tsDbDataParameterException : DataBridgeBaseException
    {
        /// <summary>
        /// Serialization Constructor required to make this class serializable
        /// </summary>
        /// <param name="info">Streaminginfo</param>
        /// <param name="context">Context</param>
        protected tsDbDataParameterException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public tsDbDataParameterException()
            : base()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="errMsg">Exception message</param>
        public tsDbDataParameterException(string errMsg)
            : base(errMsg)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="errMsg">Exception message</param>
        /// <param name="inner">Inner exception</param>
        public tsDbDataParameterException(string errMsg, Exception inner)
            : base(errMsg, inner)
        {
        }
    }

    /// <summary>
    /// This exception relates to the FilterBuilder
    /// </summary>
    [Serializable]
    public class FilterBuilderException : DataBridgeBaseException
    {
        /// <summary>
        /// Serialization Constructor required to make this class serializable
        /// </summary>
        /// <param name="info">Streaminginfo</param>
        /// <param name="context">Context</param>
        protected FilterBuilderException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public FilterBuilderException()
            : base()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="errMsg">Exception message</param>
        public FilterBuilderException(string errMsg)
            : base(errMsg)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="errMsg">Exception message</param>
        /// <param name="inner">Inner exception</param>
        public FilterBuilderException(string errMsg, Exception inner)
            : base(errMsg, inner)
        {
        }
    }

    /// <summary>
    /// This exception relates to the StoredProcedureHelper methods
    /// </summary>
    [Serializable]
    public class StoredProcedureException : DataBridgeBaseException
    {
        /// <summary>
        /// Serialization Constructor required to make this class serializable
        /// </summary>
        /// <param name="info">Streaminginfo</param>
        /// <param name="context">Context</param>
        protected StoredProcedureException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public StoredProcedureException()
            : base()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="errMsg">Exception message</param>
        public StoredProcedureException(string errMsg)
            : base(errMsg)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="errMsg">Exception message</param>
        /// <param name="inner">Inner exception</param>
        public StoredProcedureException(string errMsg, Exception inner)
            : base(errMsg, inner)
        {
        }
    }

    /// <summary>
    /// This exception relates to the xSQLCodeGenerator
    /// </summary>
    [Serializable]
    public class xSQLCodeGeneratorException : DataBridgeBaseException
    {
        /// <summary>
        /// Serialization Constructor required to make this class serializable
        /// </summary>
        /// <param name="info">Streaminginfo</param>
        /// <param name="context">Context</param>
        protected xSQLCodeGeneratorException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public xSQLCodeGeneratorException()
            : base()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="errMsg">Exception message</param>
        public xSQLCodeGeneratorException(string errMsg)
            : base(errMsg)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="errMsg">Exception message</param>
        /// <param name="inner">Inner exception</param>
        public xSQLCodeGeneratorException(string errMsg, Exception inner)
            : base(errMsg, inner)
        {
        }
    }

    /// <summary>
    /// This exception relates to the xSQLCompiler
    /// </summary>
    [Serializable]
    public class xSQLCompilerException : DataBridgeBaseException
    {
        /// <summary>
        /// Serialization Constructor required to make this class serializable
        /// </summary>
        /// <param name="info">Streaminginfo</param>
        /// <param name="context">Context</param>
        protected xSQLCompilerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public xSQLCompilerException()
            : base()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="errMsg">Exception message</param>
        public xSQLCompilerException(string errMsg)
            : base(errMsg)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="errMsg">Exception message</param>
        /// <param name="inner">Inner exception</param>
        public xSQLCompilerException(string errMsg, Exception inner)
            : base(errMsg, inner)
        {
        }
    }

    /// <summary>
    /// This exception relates to the SystemStoredProceduress
    /// </summary>
    [Serializable]
    public class SystemStoredProcedureException : DataBridgeBaseException
    {
        /// <summary>
        /// Serialization Constructor required to make this class serializable
        /// </summary>
        /// <param name="info">Streaminginfo</param>
        /// <param name="context">Context</param>
        protected SystemStoredProcedureException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public SystemStoredProcedureException()
            : base()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="errMsg">Exception message</param>
        public SystemStoredProcedureException(string errMsg)
            : base(errMsg)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="errMsg">Exception message</param>
        /// <param name="inner">Inner exception</param>
        public SystemStoredProcedureException(string errMsg, Exception inner)
            : base(errMsg, inner)
        {
        }
    }
}
