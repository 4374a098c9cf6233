// Stand-in for the cloud-connector host's report contracts (Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts):
// the report descriptors and prompt kinds the report list builder makes, the list and run responses, and the
// parameter and filter values the host hands in, with the constructors and members the plug-in uses.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts
{
    public class ReportListResponse : HashedResponse
    {
        public ReportListResponse(IEnumerable<string> traces, string hashedToken, bool noChangesDetected, ReportDescriptor[] reports) : base(traces, hashedToken, noChangesDetected) { Reports = reports; }
        public ReportListResponse(IEnumerable<ErrorInformation> errors, TimeSpan? retryAfter, IEnumerable<string> traces) : base(errors, retryAfter, traces) { }
        public ReportDescriptor[] Reports { get; private set; }
    }

    /// <summary>A report the host may offer: its identifier, names, menu path and prompts, or why it cannot run.</summary>
    public class ReportDescriptor
    {
        public ReportDescriptor(string id, string displayName, ErrorInformation errorInformation)
        {
            Id = id; DisplayName = displayName; ErrorInformation = errorInformation;
        }
        public ReportDescriptor(string id, string displayName, string uniqueIdentifier, string subMenu, string applicationName, string menuPath,
            string reportPath, IEnumerable<ReportParam> reportParams, IEnumerable<SystemFilterParam> systemFilterParams)
        {
            Id = id; DisplayName = displayName; UniqueIdentifier = uniqueIdentifier; SubMenu = subMenu; ApplicationName = applicationName;
            MenuPath = menuPath; ReportPath = reportPath;
            ReportParams = reportParams == null ? null : reportParams.ToArray();
            SystemFilterParams = systemFilterParams == null ? null : systemFilterParams.ToArray();
        }
        public string Id { get; private set; }
        public string DisplayName { get; private set; }
        public string UniqueIdentifier { get; private set; }
        public string SubMenu { get; private set; }
        public string ApplicationName { get; private set; }
        public string MenuPath { get; private set; }
        public string ReportPath { get; private set; }
        public ReportParam[] ReportParams { get; private set; }
        public SystemFilterParam[] SystemFilterParams { get; private set; }
        public ErrorInformation ErrorInformation { get; private set; }
    }

    public class KeyName
    {
        public KeyName(string key, string name) { Key = key; Name = name; }
        public string Key { get; private set; }
        public string Name { get; private set; }
        public override string ToString() { return Key; }
    }

    public abstract class EntityTypeTag { }
    public class JobEntityTypeTag : EntityTypeTag { }
    public class VendorEntityTypeTag : EntityTypeTag { }

    public enum ReportParameterIntegerTypes { Normal, AbsOnly, NegOnly }

    /// <summary>A prompt of a report; ToString gives its kind, group and settings (defaults, limits, choices).</summary>
    public abstract class ReportParam
    {
        readonly object[] _settings;
        protected ReportParam(string name, string displayText, bool isRequired, string group, EntityTypeTag entityType, params object[] settings)
        {
            Name = name; DisplayText = displayText; IsRequired = isRequired; Group = group; EntityType = entityType; _settings = settings;
        }
        public string Name { get; private set; }
        public string DisplayText { get; private set; }
        public bool IsRequired { get; private set; }
        public string Group { get; private set; }
        public EntityTypeTag EntityType { get; private set; }
        public override string ToString()
        {
            return GetType().Name + " " + Name + " \"" + DisplayText + "\" " + Group + (IsRequired ? " required" : "") + ": "
                + string.Join(", ", _settings.Select(s => s is System.Collections.IEnumerable && !(s is string) ? "[" + string.Join("|", ((System.Collections.IEnumerable)s).Cast<object>()) + "]" : Convert.ToString(s)));
        }
    }

    public class StringReportParam : ReportParam
    {
        public StringReportParam(string name, string displayText, bool isRequired, string group, EntityTypeTag tag, string defaultValue, int maxLength) : base(name, displayText, isRequired, group, tag, defaultValue, maxLength) { }
        public StringReportParam(string name, string displayText, bool isRequired, string group, string defaultValue, int maxLength) : base(name, displayText, isRequired, group, null, defaultValue, maxLength) { }
    }

    public class SingleSelectReportParam : ReportParam
    {
        public SingleSelectReportParam(string name, string displayText, bool isRequired, string group, string defaultValue, IEnumerable<KeyName> validValues, bool allowCustomValue)
            : base(name, displayText, isRequired, group, null, defaultValue, validValues == null ? null : validValues.ToList(), allowCustomValue) { }
    }

    public class MultiSelectReportParam : ReportParam
    {
        public MultiSelectReportParam(string name, string displayText, string group, List<string> initialValues, List<KeyName> validValues, ushort minSelected, ushort maxSelected, bool allowCustomValue)
            : base(name, displayText, minSelected > 0, group, null, initialValues, validValues, minSelected, maxSelected, allowCustomValue) { }
    }

    public class BooleanReportParam : ReportParam
    {
        public BooleanReportParam(string name, string displayText, bool isRequired, string group, bool defaultValue) : base(name, displayText, isRequired, group, null, defaultValue) { }
    }

    public class DecimalReportParam : ReportParam
    {
        public DecimalReportParam(string name, string displayText, bool isRequired, string group, decimal? defaultValue, int integerDigits, int totalDigits,
            decimal minValue, decimal maxValue, ReportParameterIntegerTypes integerType, bool commas, bool disallowZero, bool leaveBlank)
            : base(name, displayText, isRequired, group, null, defaultValue, integerDigits, totalDigits, minValue, maxValue, integerType, commas, disallowZero, leaveBlank) { }
    }

    public class CurrencyReportParam : DecimalReportParam
    {
        public CurrencyReportParam(string name, string displayText, bool isRequired, string group, decimal? defaultValue, int integerDigits, int totalDigits,
            decimal minValue, decimal maxValue, ReportParameterIntegerTypes integerType, bool commas, bool disallowZero, bool leaveBlank)
            : base(name, displayText, isRequired, group, defaultValue, integerDigits, totalDigits, minValue, maxValue, integerType, commas, disallowZero, leaveBlank) { }
    }

    public class DateReportParam : ReportParam
    {
        public DateReportParam(string name, string displayText, bool isRequired, string group, DateTime? defaultValue, DateTime minValue, DateTime maxValue, bool useCurrent)
            : base(name, displayText, isRequired, group, null, defaultValue, minValue, maxValue, useCurrent) { }
    }

    public class DateTimeReportParam : DateReportParam
    {
        public DateTimeReportParam(string name, string displayText, bool isRequired, string group, DateTime? defaultValue, DateTime minValue, DateTime maxValue, bool useCurrent)
            : base(name, displayText, isRequired, group, defaultValue, minValue, maxValue, useCurrent) { }
    }

    public class DateMonthDayReportParam : DateReportParam
    {
        public DateMonthDayReportParam(string name, string displayText, bool isRequired, string group, DateTime? defaultValue, DateTime minValue, DateTime maxValue, bool useCurrent)
            : base(name, displayText, isRequired, group, defaultValue, minValue, maxValue, useCurrent) { }
    }

    public class DateMonthYearReportParam : DateReportParam
    {
        public DateMonthYearReportParam(string name, string displayText, bool isRequired, string group, DateTime? defaultValue, DateTime minValue, DateTime maxValue, bool useCurrent)
            : base(name, displayText, isRequired, group, defaultValue, minValue, maxValue, useCurrent) { }
    }

    public class TimeOfDayReportParam : ReportParam
    {
        public TimeOfDayReportParam(string name, string displayText, bool isRequired, string group, TimeSpan? defaultValue, bool useCurrent, TimeSpan minValue, TimeSpan maxValue)
            : base(name, displayText, isRequired, group, null, defaultValue, useCurrent, minValue, maxValue) { }
    }

    public class TimeElapsedReportParam : ReportParam
    {
        public TimeElapsedReportParam(string name, string displayText, bool isRequired, string group, TimeSpan? defaultValue, TimeSpan minValue, TimeSpan maxValue)
            : base(name, displayText, isRequired, group, null, defaultValue, minValue, maxValue) { }
    }

    public class PhoneNumberReportParam : ReportParam
    {
        public PhoneNumberReportParam(string name, string displayText, bool isRequired, string group, string defaultValue) : base(name, displayText, isRequired, group, null, defaultValue) { }
    }

    public class SocialSecurityNumberReportParam : ReportParam
    {
        public SocialSecurityNumberReportParam(string name, string displayText, bool isRequired, string group, int defaultValue) : base(name, displayText, isRequired, group, null, defaultValue) { }
    }

    public class InformationalTextReportParam : ReportParam
    {
        public InformationalTextReportParam(string name, string displayText, string group) : base(name, displayText, false, group, null) { }
    }

    public abstract class SystemFilterParam { }

    public class SingleValueSystemFilterParam : SystemFilterParam
    {
        public SingleValueSystemFilterParam(ReportParam singleFilterParam) { SingleFilterParam = singleFilterParam; }
        public ReportParam SingleFilterParam { get; private set; }
        public override string ToString() { return SingleFilterParam.ToString(); }
    }

    /// <summary>A value the host gives for a report prompt, by the prompt's name.</summary>
    public class ReportParamValue
    {
        public ReportParamValue(string name, string value) { Name = name; Value = value; }
        public string Name { get; private set; }
        public string Value { get; private set; }
    }

    /// <summary>A value the host gives for a system filter (JC_Job, AP_Vendor), by the filter's name.</summary>
    public class SystemFilterParamValue
    {
        public SystemFilterParamValue(string name, string value) { Name = name; Value = value; }
        public string Name { get; private set; }
        public string Value { get; private set; }
    }
}
