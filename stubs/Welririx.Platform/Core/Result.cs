// Stand-in for the Welririx platform (not the real product): Result, Converter, NullDefault.
using System;
using System.Globalization;

namespace Welririx.Core
{
    public enum ResultSeverity { Success, Warning, Error, Critical }

    /// <summary>Outcome of an operation; combining keeps the worst severity.</summary>
    public class Result
    {
        public Result(long code, ResultSeverity sev, string msg)
        {
            Code = code;
            Severity = sev;
            Description = msg ?? "";
        }

        public Result(long code, ResultSeverity sev, string msg, Exception ex) : this(code, sev, msg)
        {
            if (ex != null && Description.IndexOf(ex.Message, StringComparison.Ordinal) < 0)
            {
                Description = Description.Length == 0 ? ex.Message : Description + ": " + ex.Message;
            }
        }

        /// <summary>A fresh success result on every get.</summary>
        public static Result Success { get { return new Result(0, ResultSeverity.Success, ""); } }

        /// <summary>Success that found no row.</summary>
        public static Result NoDataFound()
        {
            Result result = new Result(0, ResultSeverity.Success, "No data found.");
            result.IsNoDataFound = true;
            return result;
        }

        public static Result Error(string msg)
        {
            return new Result(-1, ResultSeverity.Error, msg);
        }

        public static Result Error(string msg, Exception ex)
        {
            return new Result(-1, ResultSeverity.Error, msg, ex);
        }

        public long Code { get; private set; }
        public ResultSeverity Severity { get; private set; }
        public string Description { get; private set; }
        public bool IsNoDataFound { get; internal set; }
        public bool IsSuccess { get { return Severity < ResultSeverity.Error; } }

        /// <summary>Merges other into this one: the worse severity (and its code) wins, descriptions are joined.</summary>
        public void Add(Result other)
        {
            if (other == null)
            {
                return;
            }
            if (other.Severity > Severity)
            {
                Severity = other.Severity;
                Code = other.Code;
            }
            if (other.IsNoDataFound)
            {
                IsNoDataFound = true;
            }
            if (!string.IsNullOrEmpty(other.Description) && other.Description != Description)
            {
                Description = Description.Length == 0 ? other.Description : Description + "; " + other.Description;
            }
        }

        public static Result operator +(Result a, Result b)
        {
            Result result = Success;
            result.Add(a);
            result.Add(b);
            if (a != null && a.Severity >= (b == null ? ResultSeverity.Success : b.Severity))
            {
                result.Code = a.Code;
            }
            return result;
        }

        public override string ToString()
        {
            return Severity + (Description.Length > 0 ? ": " + Description : "");
        }
    }

    public static class Converter
    {
        public static int CastToInt(object value)
        {
            if (value == null || value is DBNull)
            {
                return 0;
            }
            if (value is int)
            {
                return (int)value;
            }
            if (value is bool)
            {
                return (bool)value ? 1 : 0;
            }
            if (value is Enum || value is long || value is short || value is byte || value is decimal || value is double || value is float)
            {
                return Convert.ToInt32(value, CultureInfo.InvariantCulture);
            }
            string text = value.ToString().Trim();
            int i;
            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
            {
                return i;
            }
            double d;
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            {
                return (int)d;
            }
            return 0;
        }

        public static string CastToString(object value)
        {
            if (value == null || value is DBNull)
            {
                return "";
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }

    public static class NullDefault
    {
        public static readonly DateTime DateTimeDefault = DateTime.MinValue;
        public static readonly string StringDefault = "";
    }
}
