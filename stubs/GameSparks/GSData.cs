// Stand-in for the GameSparks SDK's GSData, GSRequestData and GSEnumerable: JSON values with lenient typed getters.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace GameSparks.Core
{
    public class GSData
    {
        readonly IDictionary<string, object> data;

        public GSData() : this(new Dictionary<string, object>())
        {
        }

        public GSData(IDictionary<string, object> data)
        {
            this.data = data ?? new Dictionary<string, object>();
        }

        public IDictionary<string, object> BaseData { get { return data; } }

        public string JSON { get { return GSJson.Write(data); } }

        public bool ContainsKey(string key)
        {
            return data.ContainsKey(key);
        }

        object Get(string name)
        {
            object value;
            return data.TryGetValue(name, out value) ? value : null;
        }

        static bool IsNumber(object v)
        {
            return v is double || v is int || v is long || v is float || v is decimal || v is short || v is byte;
        }

        static double ToDouble(object v)
        {
            return Convert.ToDouble(v, CultureInfo.InvariantCulture);
        }

        public string GetString(string name)
        {
            return Get(name) as string;
        }

        public int? GetInt(string name)
        {
            var v = Get(name);
            return IsNumber(v) ? (int?)(int)ToDouble(v) : null;
        }

        public long? GetNumber(string name)
        {
            var v = Get(name);
            return IsNumber(v) ? (long?)(long)ToDouble(v) : null;
        }

        public double? GetDouble(string name)
        {
            var v = Get(name);
            return IsNumber(v) ? (double?)ToDouble(v) : null;
        }

        public float? GetFloat(string name)
        {
            var v = Get(name);
            return IsNumber(v) ? (float?)(float)ToDouble(v) : null;
        }

        public bool? GetBoolean(string name)
        {
            var v = Get(name);
            return v is bool ? (bool?)(bool)v : null;
        }

        public DateTime? GetDate(string name)
        {
            var v = Get(name);
            if (v is DateTime)
            {
                return (DateTime)v;
            }
            var s = v as string;
            return s == null ? null : (DateTime?)DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
        }

        public GSData GetGSData(string name)
        {
            return AsGSData(Get(name));
        }

        static GSData AsGSData(object v)
        {
            var g = v as GSData;
            if (g != null)
            {
                return g;
            }
            var dict = v as IDictionary<string, object>;
            return dict == null ? null : new GSData(dict);
        }

        IEnumerable<object> Items(string name)
        {
            var v = Get(name);
            if (v == null || v is string || !(v is IEnumerable))
            {
                return null;
            }
            return ((IEnumerable)v).Cast<object>();
        }

        public List<GSData> GetGSDataList(string name)
        {
            var items = Items(name);
            return items == null ? null : items.Select(AsGSData).Where(x => x != null).ToList();
        }

        public List<string> GetStringList(string name)
        {
            var items = Items(name);
            return items == null ? null : items.OfType<string>().ToList();
        }

        public List<bool> GetBooleanList(string name)
        {
            var items = Items(name);
            return items == null ? null : items.OfType<bool>().ToList();
        }

        public List<double> GetDoubleList(string name)
        {
            var items = Items(name);
            return items == null ? null : items.Where(IsNumber).Select(ToDouble).ToList();
        }

        public List<int> GetIntList(string name)
        {
            var items = Items(name);
            return items == null ? null : items.Where(IsNumber).Select(x => (int)ToDouble(x)).ToList();
        }

        public List<float> GetFloatList(string name)
        {
            var items = Items(name);
            return items == null ? null : items.Where(IsNumber).Select(x => (float)ToDouble(x)).ToList();
        }
    }

    public class GSRequestData : GSData
    {
        public GSRequestData()
        {
        }

        GSRequestData Add(string paramName, object value)
        {
            BaseData[paramName] = value;
            return this;
        }

        public GSRequestData AddString(string paramName, string value) { return Add(paramName, value); }

        public GSRequestData AddBoolean(string paramName, bool value) { return Add(paramName, value); }

        public GSRequestData AddNumber(string paramName, int value) { return Add(paramName, (double)value); }

        public GSRequestData AddNumber(string paramName, double value) { return Add(paramName, value); }

        public GSRequestData AddDate(string paramName, DateTime date)
        {
            return Add(paramName, date.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm'Z'", CultureInfo.InvariantCulture));
        }

        public GSRequestData AddStringList(string paramName, List<string> child) { return Add(paramName, child.Cast<object>().ToList()); }

        public GSRequestData AddNumberList(string paramName, List<int> child) { return Add(paramName, child.Select(x => (object)(double)x).ToList()); }

        public GSRequestData AddNumberList(string paramName, List<float> child) { return Add(paramName, child.Select(x => (object)(double)x).ToList()); }

        public GSRequestData AddObject(string paramName, GSData child) { return Add(paramName, child.BaseData); }

        public GSRequestData AddObjectList(string paramName, List<GSData> child) { return Add(paramName, child.Select(x => (object)x.BaseData).ToList()); }
    }

    public class GSEnumerable<T> : IEnumerable<T>
    {
        readonly List<T> items;

        public GSEnumerable(IEnumerable<T> items)
        {
            this.items = items.ToList();
        }

        public IEnumerator<T> GetEnumerator() { return items.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }
}
