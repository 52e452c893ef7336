// Stand-in for the analyzer host's data objects: the data dictionary, parameters, actions and the
// host's enums, written from what the WCDMA mode calls. Not the host's own code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xsa.Measurement.Core;

namespace Agilent.SA.Types
{
    public enum RadioDevice { BASE, MOBile }
    public enum ExtGain { BTS, MS }
    public enum DataSourceSoapp { INTernal, CAPTure }
    public enum WCDMAType { HSDPA, HSPA_PLUS, FCMA }
    public enum ProductFamilyEnum { CXA_X, MXA_X, UXA_X, PXA_X }
    public enum XFamilyMarket { PXA }
    public enum SaveRecallTypeEnum { None, MeasSystem }
    public enum PowRfRangeOptCommandType { MechanicalAttenuation }
    public enum PreampBand { LOW, FULL }

    /// <summary>A named value the host keeps, presets, steps from a soft key and sets by SCPI.</summary>
    public interface IParameter
    {
        string Key { get; set; }
        bool Enabled { get; set; }
        string DisabledErrorMessage { get; set; }
        SaveRecallTypeEnum SaveRecallType { get; set; }
        event EventHandler ValueChanged;
        void Preset();
        void Step();
        void Parse(string text);
        string Format();
    }

    public interface IParameter<T> : IParameter
    {
        T Value { get; set; }
        T DefaultValue { get; set; }
        bool WrapAround { get; set; }
        bool AllowReentrantCalls { get; set; }
        bool CustomerVisible { get; set; }
        IFormatProvider FormatProvider { get; set; }
    }

    public interface IBooleanParameter : IParameter<bool> { }
    public interface IOnOffParameter : IParameter<bool> { }
    public interface IRelativeAmplitudeParameter : IParameter<double> { }
    public interface IEnumParameter<T> : IParameter<T> { }
    public interface IEnumParameter : IParameter
    {
        object Value { get; set; }
    }

    public class Parameter<T> : IParameter<T>
    {
        private T m_value;

        public string Key { get; set; }
        public bool Enabled { get; set; } = true;
        public string DisabledErrorMessage { get; set; }
        public SaveRecallTypeEnum SaveRecallType { get; set; }
        public T DefaultValue { get; set; }
        public bool WrapAround { get; set; }
        public bool AllowReentrantCalls { get; set; }
        public bool CustomerVisible { get; set; }
        public IFormatProvider FormatProvider { get; set; }
        public event EventHandler ValueChanged;

        /// <summary>A value written while the parameter is disabled is ignored.</summary>
        public T Value
        {
            get { return m_value; }
            set
            {
                if (!Enabled || EqualityComparer<T>.Default.Equals(m_value, value))
                {
                    return;
                }
                m_value = value;
                ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Preset()
        {
            Value = DefaultValue;
        }

        /// <summary>A soft key press: a boolean toggles, an enum moves to its next value.</summary>
        public void Step()
        {
            if (Value is bool on)
            {
                Value = (T)(object)!on;
                return;
            }
            T[] values = (T[])Enum.GetValues(typeof(T));
            int next = Array.IndexOf(values, Value) + 1;
            Value = next < values.Length ? values[next] : WrapAround ? values[0] : Value;
        }

        public void Parse(string text)
        {
            text = (text ?? "").Trim();
            if (typeof(T) == typeof(bool))
            {
                bool on = ScpiExtender.Matches(text, "ON") || text == "1";
                if (!on && !ScpiExtender.Matches(text, "OFF") && text != "0")
                {
                    throw new ArgumentException("Illegal parameter value: " + text);
                }
                Value = (T)(object)on;
            }
            else if (typeof(T).IsEnum)
            {
                string name = Enum.GetNames(typeof(T)).FirstOrDefault(n => ScpiExtender.Matches(text, n));
                Value = (T)Enum.Parse(typeof(T), name ?? throw new ArgumentException("Illegal parameter value: " + text));
            }
            else
            {
                Value = (T)(object)double.Parse(text, CultureInfo.InvariantCulture);
            }
        }

        public string Format()
        {
            object value = Value;
            if (value is bool on)
            {
                return on ? "1" : "0";
            }
            return value is Enum ? ScpiExtender.ShortForm(value.ToString()) : Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }

    public class BooleanParameter : Parameter<bool>, IBooleanParameter, IOnOffParameter { }

    public class RelativeAmplitudeParameter : Parameter<double>, IRelativeAmplitudeParameter { }

    public class EnumParameter<T> : Parameter<T>, IEnumParameter<T>, IEnumParameter
    {
        public EnumParameter(bool customerVisible)
        {
            CustomerVisible = customerVisible;
        }

        object IEnumParameter.Value
        {
            get { return Value; }
            set { Value = (T)value; }
        }
    }

    public static class ParameterWrites
    {
        /// <summary>The parameter, when it takes a user's write: a disabled one refuses with its message.</summary>
        public static T Writable<T>(this T target) where T : IParameter
        {
            if (!target.Enabled)
            {
                throw new InvalidOperationException(target.DisabledErrorMessage ?? "Settings conflict");
            }
            return target;
        }
    }

    /// <summary>An action that runs whatever is joined to it when it is executed.</summary>
    public class ImmediateAction
    {
        public event EventHandler Executed;

        public void Execute()
        {
            Executed?.Invoke(this, EventArgs.Empty);
        }
    }

    public interface IDataDictionary
    {
        object this[string key] { get; set; }
        void Add(string key, object value);
        T SafeGet<T>(string key);
        void Preset();
        event EventHandler Presetted;
    }

    public class DataObjectDictionary : IDataDictionary
    {
        private readonly Dictionary<string, object> m_items = new Dictionary<string, object>();

        public event EventHandler Presetted;

        public object this[string key]
        {
            get { return key != null && m_items.TryGetValue(key, out object value) ? value : null; }
            set { m_items[key] = value; }
        }

        public void Add(string key, object value)
        {
            m_items[key] = value;
        }

        public T SafeGet<T>(string key)
        {
            return this[key] is T value ? value : default(T);
        }

        /// <summary>Every parameter back to its default, then the Presetted event.</summary>
        public void Preset()
        {
            foreach (IParameter item in m_items.Values.OfType<IParameter>().ToList())
            {
                item.Preset();
            }
            Presetted?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace Agilent.SA.Common.DR
{
    using Agilent.SA.Types;

    /// <summary>A dependency on one data object, adjusted when a superior's object changes.</summary>
    public class DataObjDepInfo
    {
        protected IDataDictionary _data;
        protected object _externalObj;

        public DataObjDepInfo(object externalObj, IDataDictionary data, Type[] superiors)
        {
            _externalObj = externalObj;
            _data = data;
            Superiors = superiors ?? Type.EmptyTypes;
        }

        public Type[] Superiors { get; }

        public object DataObject
        {
            get { return _externalObj; }
        }

        public virtual void Adjust()
        {
        }
    }

    public class PureSuperiorDepInfo : DataObjDepInfo
    {
        public PureSuperiorDepInfo(IDataDictionary data, string key, bool flag)
            : base(data[key], data, null)
        {
        }
    }
}
